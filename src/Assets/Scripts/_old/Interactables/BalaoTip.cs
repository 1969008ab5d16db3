using UnityEngine;

//Balao de fala/pensamento: enabled = aparecendo com img; Finish() esconde
public class BalaoTip : MonoBehaviour
{
    public Sprite img;
    public bool forPlayer;
    public bool dontActiveAnim;
    //desenho do balao (filho deste objeto), ativo so enquanto o balao aparece
    public GameObject balao;
    public SpriteRenderer spriteImg;
    //some sozinho depois desse tempo (0: so com Finish)
    public float tempo = 3f;

    private float timer;

    void OnEnable()
    {
        timer = 0;
        if (balao)
        {
            balao.SetActive(true);
            Animator anim = balao.GetComponent<Animator>();
            if (anim && !dontActiveAnim)
                anim.SetTrigger("ativa");
        }
        if (spriteImg)
            spriteImg.sprite = img;

        GameMaster.Instance.Resume += Resume;
    }

    void OnDisable()
    {
        if (balao)
            balao.SetActive(false);
        if (GameMaster.Instance)
            GameMaster.Instance.Resume -= Resume;
    }

    void Resume()
    {
        if (spriteImg)
            spriteImg.sprite = img;

        timer += Time.deltaTime;
        if (tempo > 0 && timer >= tempo)
            Finish();
    }

    public void Finish()
    {
        enabled = false;
    }
}
