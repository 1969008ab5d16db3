using UnityEngine;

//A estatua (cadeado com o objeto encaixado preso dentro dele, CadeadoClass) que a bola de canhao encontra: com o objeto, rebate a bola no boss
public class BolaCanhaoTrigger : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        BolaTiro bola = other.GetComponent<BolaTiro>();
        if (bola && !bola.rebateu && GetComponent<CadeadoClass>().hasPlacedObject)
        {
            bola.rebateu = true;
            bola.MoveDirection(bola.bossPirata.gameObject);
        }
    }
}
