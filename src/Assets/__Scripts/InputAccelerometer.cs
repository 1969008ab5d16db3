using UnityEngine;

//Objeto que rola de lado conforme a inclinacao do aparelho (acelerometro)
public class InputAccelerometer : MonoBehaviour
{
    public Vector2 limit = new Vector2(-10, 10);/*posicao local (x) minima e maxima: x o limite da esquerda, y o da direita*/
    public Vector3 tilt;/*inclinacao lida do aparelho*/
    public float maxRotation = 0.15f, minRotation = -0.15f;/*inclinacao em x que o aparelho precisa passar para o objeto se mexer*/
    public float speed = 4f;
    public bool rotationCadeado;/*gira 90 graus ao encaixar no cadeado (CadeadoClass)*/

    void OnEnable()
    {
        GameMaster.Instance.Resume += Resume;
    }

    public void OnDisable()
    {
        tilt = Vector3.zero;
        if (GameMaster.Instance)
        {
            GameMaster.Instance.Resume -= Resume;
        }
    }

    void Resume()
    {
        tilt = Input.acceleration;

        if (tilt.x > maxRotation || tilt.x < minRotation)
        {
            Vector3 pos = transform.localPosition;
            pos.x = Mathf.Clamp(pos.x + tilt.x * speed * Time.deltaTime, limit.x, limit.y);
            transform.localPosition = pos;
        }
    }

    //O objeto e os jogadores passam um pelo outro (so a inclinacao move o objeto)
    public void IgnoreCollider()
    {
        Collider2D col = GetComponent<Collider2D>();
        GameMaster gm = GameMaster.Instance;
        if (col && gm)
        {
            if (gm.playerTimo && gm.playerTimo.GetComponent<Collider2D>())
            {
                Physics2D.IgnoreCollision(col, gm.playerTimo.GetComponent<Collider2D>());
            }
            if (gm.playerClarice && gm.playerClarice.GetComponent<Collider2D>())
            {
                Physics2D.IgnoreCollision(col, gm.playerClarice.GetComponent<Collider2D>());
            }
        }
    }
}
