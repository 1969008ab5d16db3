/*
 * Each time the object is enabled, hides the activeGO objects, shows the beach and fades the logo
 * in over fadeTime seconds. It then shows the objects again, with the buy button only while the
 * game is not bought.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//Tela de abertura: praia, logo aparecendo e depois os botoes (activeGO)
public class SplashScreenScript : MonoBehaviour {

    public List<GameObject> activeGO;
    public Image logoPraia;
    public GameObject praiaGO;
    public GameObject btCompra;
    public float fadeTime = 1f;

    private void OnEnable() {
        StartCoroutine(ShowLogo());
    }

    private IEnumerator ShowLogo() {
        for (int i = 0; i < activeGO.Count; i++) {
            activeGO[i].SetActive(false);
        }
        praiaGO.SetActive(true);

        Color color = logoPraia.color;
        color.a = 0;
        logoPraia.color = color;
        while (color.a < 1) {
            yield return null;
            // Alpha steps by deltaTime/fadeTime and lands exactly on 1, ending the loop; fadeTime
            // 0 gives an infinite step, so the logo appears at once.
            color.a = Mathf.MoveTowards(color.a, 1, Time.deltaTime / fadeTime);
            logoPraia.color = color;
        }

        for (int i = 0; i < activeGO.Count; i++) {
            activeGO[i].SetActive(true);
        }
        //jogo ja comprado: sem botao de compra
        if (btCompra) {
            btCompra.SetActive(!InAppHandler.ReturnCompra());
        }
    }
}
