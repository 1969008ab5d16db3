/*
 * Runs the pirate boss intro. It freezes the active character, hides the book button, key panel
 * and target, reveals the boss, reframes the camera, and then waits for a signal before handing
 * control back. OnEnable caches the GameMaster objects and finds the button and panel among the
 * canvas's direct children. ActiveBossPirata relies on those cached references.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BossPirataTrigger : MonoBehaviour
{
    public GameObject timoPlayer;
    public GameObject claricePlayer;
    public GameObject mouseTarget;
    public GameObject bossPirata;
    public GameObject ponte;
    public Canvas canvas;
    public Button btLivros;
    public GameObject pnChaves;

    public BoundCamera boundCamera;
    public Camera cam;
    public GameMaster gm;

    public Vector3 minCameraPos;
    public Vector3 maxCameraPos;

    public float cameraZoom;
    public float speed;

    public bool startBattle;
    public FocusPoint focusPoint;

    private void OnEnable()
    {
        timoPlayer = GameMaster.Instance.playerTimo;
        mouseTarget = GameMaster.Instance.targetPlayer;
        claricePlayer = GameMaster.Instance.playerClarice;
        boundCamera = GameMaster.Instance.boundCamera;
        canvas = GameMaster.Instance.mainCanvas;
        cam = GameMaster.Instance.cam;
        gm = GameMaster.Instance;

        focusPoint = GetComponent<FocusPoint>();

        foreach (Transform child in canvas.transform)
        {
            if (child.gameObject.tag == "BookUIChangeWorld" && !child.gameObject.GetComponent<UiWorldButton>())
            {
                btLivros = child.gameObject.GetComponent<Button>();
            }
            else if (child.gameObject.GetComponent<ChavesCountUI>())
            {
                pnChaves = child.gameObject;
            }
        }
    }

    public void StartBossPirata()
    {
        StartCoroutine(ActiveBossPirata());
    }

    IEnumerator ActiveBossPirata()
    {
        WaitForSeconds wait = new WaitForSeconds(2f);
        WaitForSeconds waitASec = new WaitForSeconds(1f);

        gm.activatedPlayer.GetComponent<PlayerController>().anim.SetBool("cantMove", true);
        gm.activatedPlayer.GetComponent<PlayerController>().anim.SetTrigger("surpreso");
        btLivros.enabled = false;

        pnChaves.SetActive(false);
        mouseTarget.SetActive(false);

        // Timeline: after 1 s, the camera focuses and clicks are blocked; after 2 s, the boss is
        // shown and the bridge hidden; after 2 s more, the camera bounds and zoom change.
        yield return waitASec;

        focusPoint.StartFocus();
        focusPoint.enabled = false;
        gm.evntClick.blockClick = true;

        yield return wait;

        bossPirata.SetActive(true);
        ponte.SetActive(false);

        yield return wait;

        // The bounds are set before the focus and zoom coroutines start. Those coroutines run on
        // this behaviour and stop if its object is deactivated.
        boundCamera.maxCameraPos = maxCameraPos;
        boundCamera.minCameraPos = minCameraPos;

        StartCoroutine(GameMaster.Instance.events.Focus(2f, maxCameraPos));
        StartCoroutine(boundCamera.ChangeZoom(cameraZoom));
        bossPirata.GetComponent<BossPirata>().shotFire = true;

        // startBattle is a public field checked once a second, so control returns up to a second
        // after it becomes true.
        while (!startBattle)
        {
            yield return waitASec;
        }

        gm.activatedPlayer.GetComponent<PlayerController>().anim.SetBool("cantMove", false);

        mouseTarget.SetActive(true);

        gm.evntClick.blockClick = false;
    }
}
