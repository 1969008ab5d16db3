using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

//Referencias da cena final (Events.StartEndGameCG)
public class EndGameRefs : MonoBehaviour
{
    #region Variables
    public GameObject posTimo;
    public GameObject posClarice;
    public GameObject canvasWorldHUB;
    public GameObject cameraFocus;
    public SplashScreenScript splashScreenScript;
    public GameObject logoPraia;
    public GameObject txtIniciaGame;

    public CanvasGroup pnEndGame;
    //imagens da conversa: img0 mostra a atual, img1 (por cima) recebe a proxima
    public Image timoImg0;
    public Image timoImg1;
    public Image clariceImg0;
    public Image clariceImg1;
    public List<Sprite> timoEndSprite;
    public List<Sprite> clariceEndSprite;
    public Animator cenaTalk;

    public CanvasGroup cenaCredito;
    public CanvasGroup livroCred0;
    public CanvasGroup livroCred1;
    public CanvasGroup livroCred2;
    //paginas de creditos mostradas uma a uma no livroCred1
    public List<CanvasGroup> creditos;
    public float tempoCredito = 2f;
    public CanvasGroup cenaFim;
    public List<GameObject> objsFim;

    //false enquanto uma das rotinas abaixo roda
    public bool endRoutine = true;
    #endregion

    #region Methods
    //Troca as imagens: as img1 aparecem por cima das img0, que passam a mostrar o mesmo sprite
    public IEnumerator ChangeAlphaImgs()
    {
        endRoutine = false;

        Color color = timoImg1.color;
        color.a = 0;
        while (color.a < 1)
        {
            color.a = Mathf.MoveTowards(color.a, 1, Time.deltaTime * 2);
            timoImg1.color = color;
            clariceImg1.color = color;
            yield return new WaitForEndOfFrame();
        }

        timoImg0.sprite = timoImg1.sprite;
        clariceImg0.sprite = clariceImg1.sprite;
        color.a = 0;
        timoImg1.color = color;
        clariceImg1.color = color;

        endRoutine = true;
    }

    public IEnumerator ShowCredits()
    {
        endRoutine = false;

        for (int i = 0; i < creditos.Count; i++)
        {
            creditos[i].gameObject.SetActive(true);
            creditos[i].alpha = 0;
            while (creditos[i].alpha < 1)
            {
                creditos[i].alpha = Mathf.MoveTowards(creditos[i].alpha, 1, Time.deltaTime * 2);
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(tempoCredito);

            while (creditos[i].alpha > 0)
            {
                creditos[i].alpha = Mathf.MoveTowards(creditos[i].alpha, 0, Time.deltaTime * 2);
                yield return new WaitForEndOfFrame();
            }
            creditos[i].gameObject.SetActive(false);
        }

        endRoutine = true;
    }
    #endregion
}
