/*
 * Re-arms another trigger after the active player's path ends. CallActiveTrigger starts
 * ActveTrigger only when this trigger is idle and actveTrigger's box collider is off. The
 * coroutine polls at each end of frame until the active player's A* agent reaches its path end. It
 * then sets lockCamera on evntClick's current UI object if CameraFade reports a scene change,
 * enables the other trigger's collider and clears that trigger's actv flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class InfosTrigger : MonoBehaviour
{
    public Vector3 minCameraPos;
    public Vector3 maxCameraPos;
    public bool changeScene;
    public bool changePosition;
    public bool noItem;
    public float cameraZoom = 4f;
    public WORLD worldScene;
    public GameObject newPosition;
    public GameObject actveTrigger;
    public GameObject blackArea;
    public GameObject blackAreaMask;
    public List<GameObject> changeLayer;
    public bool actv;

    public void CallActiveTrigger()
    {
        if (!actv && !actveTrigger.GetComponent<BoxCollider2D>().enabled)
        {
            StartCoroutine(ActveTrigger());
            actv = true;
        }
    }

    IEnumerator ActveTrigger()
    {
        while (!GameMaster.Instance.activatedPlayer.GetComponent<Pathfinding.IAstarAI>().reachedEndOfPath)
        {
            yield return new WaitForEndOfFrame();
        }
        if (GameMaster.Instance.cam.GetComponent<CameraFade>().changeScene)
        {
            if (GameMaster.Instance.evntClick.currentObjectUI != null)
            {
                GameMaster.Instance.evntClick.currentObjectUI.lockCamera = true;
            }
        }


        if (actveTrigger != null && actveTrigger.GetComponent<BoxCollider2D>())
        {
            actveTrigger.GetComponent<BoxCollider2D>().enabled = true;
            actveTrigger.GetComponent<InfosTrigger>().actv = false;
        }

        // actv stays true for 3 more seconds, so calls made in that window are ignored.
        yield return new WaitForSeconds(3f);

        actv = false;
    }
}
