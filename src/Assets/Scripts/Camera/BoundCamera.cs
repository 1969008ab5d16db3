/*
 * Moves the camera toward a lead point ahead of the active player each time GameMaster raises
 * Resume. It uses per-axis smoothing, a dead zone and optional clamping to bounds, or eases toward
 * focusPos while focusing is set. MoveSide derives the lead point from the player's animator
 * direction, and FocusPlayer snaps to it at once. ChangeZoom and CalcRatioZoom animate the
 * orthographic size so that the visible width follows the canvas reference aspect.
 */
using UnityEngine;
using System.Collections;

public class BoundCamera : MonoBehaviour
{
    [SerializeField]
    private Vector2 velocity;
    [SerializeField]
    private float smoothTimeX;
    [SerializeField]
    private float smoothTimeY;
    [SerializeField]
    private bool bounds;

    private float direction;
    private Vector3 camPos;

    [SerializeField]
    private float smoothFocus;

    public Animator animPlayer;
    public GameObject player;
    public Vector3 minCameraPos;
    public Vector3 maxCameraPos;
    public Vector3 focusPos;

    public float modValueCamera;

    public bool focusing;

    private float xDifference;
    private float yDifference;

    private float canvasRatio;

    [SerializeField]
    private float movementThreshold;
    [SerializeField]
    private bool actvMoveCamera;
    [SerializeField]
    private Vector3 tempPos;

    private GameMaster gm;

    void OnDisable()
    {
        if (GameMaster.Instance)
            GameMaster.Instance.Resume -= doResume;
    }
    void OnEnable()
    {
        GameMaster.Instance.Resume += doResume;
    }

    void Awake()
    {
        gm = GameMaster.Instance;

        if (player == null)
            player = gm.activatedPlayer;

        // Reference width over height of the main canvas scaler; for example, 1920x1080 gives
        // about 1.78. CalcRatioZoom compares the screen aspect against it.
        canvasRatio = (gm.mainCanvas.GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution.x / gm.mainCanvas.GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution.y);
        animPlayer = player.GetComponentInChildren<Animator>();
    }

    public void doResume()
    {
        Resume();
    }

    void Resume () {

        if (enabled)
        {
            // Picks up a player switch so that the camera and its animator follow whichever player
            // is active.
            if (player != gm.activatedPlayer)
            {
                player = gm.activatedPlayer;
                animPlayer = player.GetComponentInChildren<Animator>();
            }

            if (focusing)
            {
                focusPos.z = transform.position.z;
                transform.position = Vector3.SlerpUnclamped(transform.position, focusPos, Time.deltaTime * smoothFocus);
            }
            else
            {
                camPos = MoveSide();
                
                float posX = Mathf.SmoothDamp(transform.position.x, camPos.x, ref velocity.x, smoothTimeX);
                float posY = Mathf.SmoothDamp(transform.position.y, camPos.y, ref velocity.y, smoothTimeY);
                tempPos = new Vector3(posX, posY, transform.position.z);

                // Dead zone: distance is measured only while the camera is at rest. For example,
                // with movementThreshold 1 and the player 1.5 units off on x, following starts.
                // While following, the old differences are kept, so the camera tracks until the
                // player's moving flag turns false, and only then is distance checked again.
                if (!actvMoveCamera)
                {
                    if (player.transform.position.x > tempPos.x)
                        xDifference = player.transform.position.x - tempPos.x;
                    else
                        xDifference = tempPos.x - player.transform.position.x;

                    if (player.transform.position.y > tempPos.y)
                        yDifference = player.transform.position.y - tempPos.y;
                    else
                        yDifference = tempPos.y - player.transform.position.y;
                }


                if ( xDifference >= movementThreshold || yDifference >= movementThreshold)
                    actvMoveCamera = true;
                else
                    actvMoveCamera = false;

                if (actvMoveCamera)
                {
                    actvMoveCamera = animPlayer.GetBool("moving");
                    transform.position = tempPos;

                    if (bounds && !focusing)
                    {
                        transform.position = new Vector3(Mathf.Clamp(transform.position.x, minCameraPos.x, maxCameraPos.x),
                                                    Mathf.Clamp(transform.position.y, minCameraPos.y, maxCameraPos.y),
                                                    Mathf.Clamp(transform.position.z, minCameraPos.z, maxCameraPos.z));
                    }
                }
            }
        }
    }

    public void FocusPlayer()
    {
        // Snaps to the lead point with no smoothing and always clamps, whatever bounds is set to.
        camPos = MoveSide();
        transform.position = camPos;

        transform.position = new Vector3(Mathf.Clamp(transform.position.x, minCameraPos.x, maxCameraPos.x),
                                            Mathf.Clamp(transform.position.y, minCameraPos.y, maxCameraPos.y),
                                            Mathf.Clamp(transform.position.z, minCameraPos.z, maxCameraPos.z));
    }

    Vector3 MoveSide()
    {
        // Offsets the player's local position by modValueCamera according to the animator
        // direction: above 0 and below 113 down, 113 to 203 right, 203 to 293 up, 293 and above
        // left. A direction of 0 or less gets no offset. Depth comes from the last tempPos.
        direction = animPlayer.GetFloat("direction");

        Vector3 v = player.transform.localPosition;

        if (direction > 0 && direction < 113)
            v += Vector3.up * (modValueCamera * -1);
        else if (direction >= 113 && direction < 203)
            v += Vector3.right * modValueCamera;
        else if (direction >= 203 && direction < 293)
            v += Vector3.up * modValueCamera;
        else if (direction >= 293)
            v += Vector3.left * modValueCamera;

        v.z = tempPos.z;

        return v;
    }

    public IEnumerator ChangeZoom(float value)
    {
        var waitFrame = new WaitForEndOfFrame();
        float valueRatio = CalcRatioZoom(value);

        Debug.Log(valueRatio);
        // Steps the size toward the target at 0.5 units per second, once per frame; the final
        // assignment lands it exactly.
        while (GetComponent<Camera>().orthographicSize != valueRatio)
        {
            GetComponent<Camera>().orthographicSize = Mathf.MoveTowards(GetComponent<Camera>().orthographicSize, valueRatio, Time.deltaTime * 0.5f);
            yield return waitFrame;
        }

        GetComponent<Camera>().orthographicSize = valueRatio;

    }

    public float CalcRatioZoom(float value)
    {
        // Both branches keep the visible width at 2 × value × canvasRatio. With a 16:9 canvas and
        // value 4, a 4:3 screen gets 4 / 0.75 ≈ 5.33, and a screen with aspect 2.33 gets 4 × 0.76
        // ≈ 3.05.
        float screenRatio = (float)Screen.width / Screen.height;
        float ratio = 0f;

        if (screenRatio < canvasRatio)
        {
            ratio = (screenRatio / canvasRatio);
            return (value / ratio);
        }
        else
        {
            ratio = (canvasRatio / screenRatio);
            return (value * ratio);
        }

    }
}
