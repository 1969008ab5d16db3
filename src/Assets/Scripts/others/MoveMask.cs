using System.Collections;
using UnityEngine;

//Mascara que se abre (cresce) quando o cadeado que a guarda e resolvido
public class MoveMask : MonoBehaviour
{
    public Vector3 scaleFinal = Vector3.one;
    public float duration = 1f;

    public IEnumerator ChangeMaskScale()
    {
        WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();
        Vector3 scaleIni = transform.localScale;
        float elapsedTime = 0;

        while (elapsedTime < duration)
        {
            yield return waitFrame;
            elapsedTime += Time.deltaTime;
            transform.localScale = Vector3.Lerp(scaleIni, scaleFinal, Mathf.Clamp01(elapsedTime / duration));
        }
    }
}
