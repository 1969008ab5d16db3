/*
 * Runs the demo's opening and closing fades. StartGame fades imgStart from opaque to clear over
 * fadeTime, then hides the start menu. CheckGameOver, once gm.getChaves reaches 4, stops the
 * player, shows the end menu and fades imgEnd in. ResetGame reloads scene index 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class demoJalvavan : MonoBehaviour
{
    GameMaster gm;
    public GameObject fimMenu;
    public GameObject startMenu;
    public Image imgStart;
    public Image imgEnd;
    public float fadeTime = 2;
    public Color fadeColorIn = new Color(0.01f, 0.01f, 0.01f, 1);
    public Color fadeColorOut = new Color(0.01f, 0.01f, 0.01f, 0);
    /// <summary>
    /// One WaitForEndOfFrame instance is reused by both fade loops.
    /// </summary>
    YieldInstruction fadeInstruction = new WaitForEndOfFrame();

    // Start is called before the first frame update
    void Start()
    {
        gm = GameMaster.Instance;
    }


    public void CheckGameOver()
    {
        if (gm.getChaves >= 4)
        {
            gm.events.CanMovePlayer(false);
            fimMenu.SetActive(true);
            StartCoroutine(FadeOut());
        }
    }

    public void StartGame()
    {
        StartCoroutine(FadeIn());
    }

    IEnumerator FadeIn()
    {
        float elapsedTime = 0;

        imgStart.color = fadeColorIn;
        Color color = fadeColorIn;

        while (elapsedTime < fadeTime)
        {
            yield return fadeInstruction;
            elapsedTime += Time.deltaTime;
            // With fadeTime 2, alpha is 0.75 after 0.5 seconds; Clamp01 makes the last step land
            // on exactly 0.
            color.a = 1.0f - Mathf.Clamp01(elapsedTime / fadeTime);
            imgStart.color = color;
        }
        gm.cameraFade.enabled = true; /*Para a câmera conseguir mostrar os provaveis dialogos ocultos por uma tela preta*/
        startMenu.SetActive(false);


    }

    IEnumerator FadeOut()
    {
        float elapsedTime = 0;

        imgEnd.color = fadeColorOut;
        Color color = fadeColorOut;

        while (elapsedTime < fadeTime)
        {
            yield return fadeInstruction;
            elapsedTime += Time.deltaTime;
            color.a = Mathf.Clamp01(elapsedTime / fadeTime);
            imgEnd.color = color;
        }
        // The end image's button is enabled only once it is fully opaque.
        imgEnd.GetComponent<Button>().enabled = true;

    }

    //Called in Canvas
    public void ResetGame()
    {
        SceneManager.LoadScene(0);
    }
}
