/*
 * Asks GameMaster's events to focus the camera on focusPos for the given time when StartFocus is
 * called, at most once unless repeat is set.
 */
using UnityEngine;

public class FocusPoint : MonoBehaviour {

    private Camera cam;
    private BoundCamera boundCamera;
    private CameraFade cameraFade;
    private Vector3 minCamPos;
    private Vector3 maxCamPos;

    [SerializeField]
    private bool once;
    public float time;
    public Vector3 focusPos;

    public bool repeat;

    private GameMaster gm;

    public bool returnOnce
    {
        get { return once; }
    }

    void Start()
    {
        cam = GameMaster.Instance.cam;
        boundCamera = cam.gameObject.GetComponent<BoundCamera>();
        cameraFade = cam.gameObject.GetComponent<CameraFade>();

        // Depth is forced to -10 whatever the inspector holds.
        focusPos = new Vector3(focusPos.x, focusPos.y, -10);

        gm = GameMaster.Instance;
    }

    public void StartFocus()
    {
        // With repeat set, once is reset so that every call focuses again; otherwise only the
        // first call does.
        if (repeat && once)
            once = false;

        if (!once)
        {
            StartCoroutine(gm.events.Focus(time, focusPos));
            once = true;
        }
    }

}
