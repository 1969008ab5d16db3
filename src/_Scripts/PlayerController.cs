/*
 * Drives the walk animation of Timo or Clarice from how far the transform moved since the last
 * unpaused frame, and turns the sprite to face that movement. It also handles the triggers the
 * active character enters: picking up book keys, scene and position changes, and footstep-sound
 * zones. WaitAutomaticMove waits for a scripted path to end and then gives touch control back.
 */
using UnityEngine;
using System.Collections;
using Pathfinding;

//No Timo e na Clarice: animacao de andar, lado do sprite e os triggers do player
public class PlayerController : MonoBehaviour
{
    #region Variables
    public Animator anim;
    public BalaoTip balaoTip;
    public PlayerAudio audioScript;
    public bool clarice;
    public GameObject passiveGO;
    //preso na grade do BossMedieval (bool "grade" do animator)
    public bool presoGrade { get { return anim.GetBool("grade"); } }

    private GameMaster gm;
    private IAstarAI ai;
    private Vector2 lastPos;
    /// <summary>
    /// Lets Init run once, whichever of Awake, OnEnable or OnTriggerEnter2D gets there first.
    /// </summary>
    private bool init;
    #endregion

    #region Methods
    void Init()
    {
        gm = GameMaster.Instance;
        ai = GetComponent<IAstarAI>();
        // Components set in the inspector are kept; only empty fields are looked up.
        if (!anim) anim = GetComponentInChildren<Animator>();
        if (!balaoTip) balaoTip = GetComponentInChildren<BalaoTip>();
        if (!audioScript) audioScript = GetComponent<PlayerAudio>();
        init = true;
    }

    void Awake()
    {
        if (!init)
            Init();
    }

    void OnEnable()
    {
        if (!init)
            Init();
        // Resetting lastPos keeps a jump made while disabled from counting as a step on the first
        // frame back.
        lastPos = transform.position;
        gm.Resume += Resume;
    }

    void OnDisable()
    {
        if (gm)
            gm.Resume -= Resume;
    }

    //Anda pela posicao que o AILerp_Modify muda: "moving" e "direction" (angulo do movimento + 180)
    void Resume()
    {
        // For example, moving from (0,0) to (0.05,0) gives a sqrMagnitude of 0.0025, which lies
        // inside the walking range.
        Vector2 delta = (Vector2)transform.position - lastPos;
        lastPos = transform.position;

        //teleporte (mais de 1 unidade num frame) nao e andar
        bool moving = delta.sqrMagnitude > 0.000001f && delta.sqrMagnitude < 1f;
        // Set every frame, so the walk animation stops on the first frame without movement.
        anim.SetBool("moving", moving);
        if (moving)
        {
            // Atan2 gives -180 to 180 degrees, so direction runs from 0 to 360: moving right gives
            // 180, moving up gives 270, moving down gives 90, and moving left gives 360 or 0.
            float direction = Mathf.Atan2(delta.y, delta.x) * 180 / Mathf.PI + 180;
            anim.SetFloat("direction", direction);
            CheckSpriteSide(direction);
        }

        if (audioScript)
            audioScript.Passos(moving);
    }

    //direction entre 90 e 270: olhando para a direita; fora disso: esquerda (sprite espelhado)
    public void CheckSpriteSide(float direction)
    {
        Vector3 scale = anim.transform.localScale;
        // Exactly 90 or 270 (straight down or up) matches neither branch, so the sprite keeps the
        // side it had.
        if (direction > 90 && direction < 270)
            scale.x = Mathf.Abs(scale.x);
        else if (direction < 90 || direction > 270)
            scale.x = -Mathf.Abs(scale.x);
        anim.transform.localScale = scale;
    }

    //Events.ChangePosition: devolve o controle quando o caminho automatico termina
    public IEnumerator WaitAutomaticMove()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        float time = 0;

        //espera o caminho novo comecar (meio segundo no maximo, se ja estava no lugar) e terminar
        yield return wait;
        while (ai.reachedEndOfPath && time < 0.5f)
        {
            time += Time.deltaTime;
            yield return wait;
        }
        while (!ai.reachedEndOfPath)
            yield return wait;

        // Gives touch control back: UI raycasts and player movement.
        gm.mainCanvasGraphicRaycast.enabled = true;
        gm.events.CanMovePlayer(true);
    }

    void CatchChave(GameObject chave)
    {
        // When AddChave returns false, the key stays in the world and nothing is saved.
        if (ChavesCountUI.AddChave())
        {
            // Works as a flag rather than a count; GameMaster.Update reads it, sets it back to 0
            // and lets the demo check for its end.
            gm.incrementChaves = 1;
            gm.getChaves++;
            gm.chavesColetadas.Add(chave);
            chave.SetActive(false);
            // GameMaster.Load reads this value on the next run to hide the key and count it again.
            AppPrefs.SetInt(chave.name + "_chaveLivro_", 1);
            gm.events.CatchChave();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!init)
            Init();
        // Only the active character reacts, and this return also skips the footstep-zone check
        // below.
        if (gameObject != gm.activatedPlayer)
            return;

        ChaveLivro chaveLivro = other.GetComponent<ChaveLivro>();
        InfosTrigger infosTrigger = other.GetComponent<InfosTrigger>();
        AudioPassosTrigger passosTrigger = other.GetComponent<AudioPassosTrigger>();

        // A key takes precedence, so a collider that carries both a ChaveLivro and an InfosTrigger
        // only gives the key.
        if (chaveLivro && chaveLivro.enabled)
        {
            CatchChave(chaveLivro.gameObject);
        }
        else if (infosTrigger && !gm.events.changeScene)
        {
            if (infosTrigger.changeScene)
            {
                // Equal minimum and maximum mean the trigger sets no camera bounds, so the current
                // bounds stay.
                if (infosTrigger.minCameraPos != infosTrigger.maxCameraPos)
                {
                    gm.boundCamera.minCameraPos = infosTrigger.minCameraPos;
                    gm.boundCamera.maxCameraPos = infosTrigger.maxCameraPos;
                }
                gm.events.ChangeScene(infosTrigger);
            }
            else if (infosTrigger.changePosition)
            {
                gm.events.ChangePosition(infosTrigger);
            }

            // Runs for scene changes, position changes and plain info triggers alike.
            if (infosTrigger.actveTrigger)
                infosTrigger.CallActiveTrigger();
        }

        if (passosTrigger && audioScript)
            audioScript.passos = passosTrigger.passosAudio;
    }

    void OnTriggerExit2D(Collider2D other)
    {
        AudioPassosTrigger passosTrigger = other.GetComponent<AudioPassosTrigger>();
        // The default sound comes back only if the zone being left still supplies the current
        // sound, so leaving an older overlapping zone keeps the newer zone's sound.
        if (passosTrigger && audioScript && audioScript.passos == passosTrigger.passosAudio)
            audioScript.passos = audioScript.passosPadrao;
    }
    #endregion
}
