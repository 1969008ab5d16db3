/*
 * A cannonball that tweens toward a target position and reports back to its BossPirata. A ball
 * that has not been returned (rebateu false) and finishes its flight counts as a hit on the
 * player. A returned ball that touches the boss damages it. Either ending hides the ball and
 * clears the boss's bolaCanhao so the boss can fire again.
 */
using UnityEngine;

public class BolaTiro : MonoBehaviour
{
    public BossPirata bossPirata;
    public bool rebateu;
   
    public NightTween.EaseType ease;
    private GameObject nightTween;
    public float speed;

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    public void MoveDirection(GameObject posGo)
    {
        // Destroying the old tween first keeps an earlier flight from still moving the ball.
        if (nightTween != null)
        {
            Destroy(nightTween.gameObject);
        }
        NightTweenParams paramsQReves = new NightTweenParams().Property(NTPropType.transformPosition,posGo.transform.position).Ease(ease);
        if (!rebateu)
        {
            paramsQReves.OnFinish(() => { bossPirata.acertouTiro = true; gameObject.SetActive(false); bossPirata.bolaCanhao = null; });
        }
        nightTween = NightTween.Create(gameObject, speed, paramsQReves);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "boss" && rebateu)
        { 
            gameObject.SetActive(false);
            bossPirata.Hit();
            bossPirata.acertouTiro = false;
            bossPirata.bolaCanhao = null;
            rebateu = false;
        }
    }
}
