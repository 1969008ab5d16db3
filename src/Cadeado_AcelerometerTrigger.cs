/*
 * Ties a lock to the device accelerometer. When a matching key or a "cadeado"-tagged object enters
 * the trigger, the accelerometer limit ramps up, and when it leaves the limit ramps back down. A
 * "cadeado" entry also tweens the key object to newPosChave, then hands it to the Fantasia world
 * and starts its "actv" animation; on exit the key tweens back to its start. Each new ramp or key
 * tween cancels the previous one.
 */
using System;
using System.Collections;
using UnityEngine;

public class Cadeado_AcelerometerTrigger : CadeadoClass
{
    InputAccelerometer inputAccelerometer;
    [SerializeField] Transform newPosChave;
    [SerializeField] GameObject chave;
    Vector3 iniChavPos;

    bool ativAnim;
    Vector2 limitAcel;

    void Awake()
    {
        inputAccelerometer = GetComponent<InputAccelerometer>();
        // Captures the key's starting local position before any tween moves it, for the return
        // tween.
        iniChavPos = chave.transform.localPosition;
        limitAcel = inputAccelerometer.limit;
    }

    bool CheckObj(ChaveClass infItem)
    {
        // When any need flag is set, the four match fields are not recomputed and keep the values
        // they already hold.
        if (!needFire && !needWater && !needCut)
        {
            // An empty list accepts anything. For example, with typeAccepted empty and
            // pesoAccepted holding only the item's weight, both checks pass.
            if (typeAccepted.Count > 0)
            {
                _type = typeAccepted.Contains(infItem.typeObject);
            }
            else
            {
                _type = true;
            }

            if (pesoAccepted.Count > 0)
            {
                _peso = pesoAccepted.Contains(infItem.pesoObject);
            }
            else
            {
                _peso = true;
            }

            if (corAccepted.Count > 0)
            {
                _cor = corAccepted.Contains(infItem.corObject);
            }
            else
            {
                _cor = true;
            }

            if (formatoAccepted.Count > 0)
            {
                _formato = formatoAccepted.Contains(infItem.formatoObject);
            }
            else
            {
                _formato = true;
            }
        }

        if (_type && _peso && _cor && _formato)
        {
            oneTime = false;
            return true;
        }

        return false;
    }

    void MoveChave()
    {
        if (chave != null)
        {
            NightTweenParams tweenPos = new NightTweenParams();
            // Any running key tween is destroyed first so the new direction replaces it.
            if (ativAnim)
            {
                if (nightTween != null)
                    Destroy(nightTween.gameObject);

                // newPosChave's local position is applied as the key's local position.
                tweenPos.Property(NTPropType.transformLocalPosition, newPosChave.localPosition).OnFinish(() =>
                {
                    Debug.Log("Ativa anim");
                    chave.transform.parent = GameMaster.Instance.worlds[(int)WORLD.Fantasia].transform;
                    chave.GetComponent<Animator>().enabled = true;
                    chave.GetComponent<Animator>().SetTrigger("actv");
                    // Clearing chave makes later MoveChave calls do nothing, so the key is not
                    // pulled back once released.
                    chave = null;
                }).Ease(ease);
            }
            else
            {
                if (nightTween != null)
                    Destroy(nightTween.gameObject);

                tweenPos.Property(NTPropType.transformLocalPosition, iniChavPos).OnFinish(() =>
                {
                    Debug.Log("Desativa anim");
                }).Ease(ease);
            }

            nightTween = NightTween.Create(chave, 2f, tweenPos);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log(collision.name);
        // The key branch ramps this object's own accelerometer, while the cadeado branch ramps the
        // one on the entering object. CheckObj runs only when both components are present.
        if (collision.GetComponent<ChaveClass>() && collision.GetComponent<InputAccelerometer>() && CheckObj(collision.GetComponent<ChaveClass>()))
        {
            // Stopping coroutines cancels a ramp still running in the opposite direction.
            StopAllCoroutines();
            StartCoroutine(ChangeLimit(GetComponent<InputAccelerometer>(), true));

        }
        else if (collision.GetComponent<InputAccelerometer>() && collision.tag == "cadeado")
        {
            StopAllCoroutines();
            StartCoroutine(ChangeLimit(collision.GetComponent<InputAccelerometer>(), true));

            ativAnim = true;
            MoveChave();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.GetComponent<ChaveClass>() && collision.GetComponent<InputAccelerometer>() && CheckObj(collision.GetComponent<ChaveClass>()))
        {
            StopAllCoroutines();
            StartCoroutine(ChangeLimit(GetComponent<InputAccelerometer>(), false));

        }
        else if (collision.GetComponent<InputAccelerometer>() && collision.tag == "cadeado")
        {
            StopAllCoroutines();
            StartCoroutine(ChangeLimit(collision.GetComponent<InputAccelerometer>(), false));

            ativAnim = false;
            MoveChave();
        }
    }

    /// <summary>
    /// Adds or removes 0.1 each frame until limit.y reaches 21 or drops to 10. From 10 to 21 takes
    /// about 110 frames, roughly 1.8 s at 60 fps. If the limit already starts past the target, it
    /// stays unchanged.
    /// </summary>
    IEnumerator ChangeLimit(InputAccelerometer acel, bool touch)
    {
        WaitForEndOfFrame waitEndFrame = new WaitForEndOfFrame();
        if (touch)
        {
            while (acel.limit.y < 21)
            {
                yield return waitEndFrame;
                acel.limit.y += 0.1f;
            }
        }
        else
        {
            while (acel.limit.y > 10)
            {
                yield return waitEndFrame;
                acel.limit.y -= 0.1f;
            }
        }
    }
}
