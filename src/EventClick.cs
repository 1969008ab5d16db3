/*
 * Turns screen touches into game actions; GameMaster raises its Resume event, and each call either
 * runs touch detection or, while the camera fades or clicks are blocked, resets the held item's UI
 * copy. A touch that starts away from certain UI elements casts a 2D point ray against the mask.
 * Depending on the collider tag, it picks up a "dynamic" item into a floating UI image, fires a
 * tip, timer or lever on a "cadeado", or spends keys on a "livroWorld". While the item UI exists,
 * dragging makes it follow the touch and a quick release makes it follow the player. Its status
 * then decides whether the target mover answers only double clicks.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EventClick : MonoBehaviour
{
    /// <summary>
    /// Read in Resume for isFading, changeScene and noItem, so it must be set in Start before the
    /// first Resume call.
    /// </summary>
    CameraFade camFade;
    
    public AudioClip clickItem;
    public LayerMask mask;

    /// <summary>
    /// Pool of UI images for carried items; SetObjectUI reuses inactive entries and appends any
    /// newly spawned ones.
    /// </summary>
    [SerializeField] public List<Image> uiObjectFollow;
    /// <summary>
    /// objVoa is copied into each new UI copy by SetObjectUI; Resume sets it true while the item
    /// follows the player, and it is cleared on touch-follow and in EndClick.
    /// </summary>
    public bool objVoa, canFollowPlayer, blockClick;
    public Camera cam;
    public GameObject targetPlayer, playerTimo, cadeadoObjTip;
    public GameObject objGO;
    /// <summary>
    /// currentObjectUI is the item UI now shown; moveObjectUITemp is the one the current touch
    /// gesture drives, and it is cleared when that touch ends.
    /// </summary>
    public MoveObjectsUI objUI, currentObjectUI, moveObjectUITemp;
    public Sprite cantCatchItem, onlyTimo;
    GraphicRaycaster graphicRaycaster;
    PointerEventData pointerEventData;
    
    EventSystem eventSystem;
    BalaoTip balaoTipTimo,balaoTipClarice;
    TargetMover_Touch targetMover;
    RaycastHit2D hit;
    /// <summary>
    /// Set while an item UI exists, so EndClick runs once after currentObjectUI becomes null.
    /// </summary>
    bool onEnd;
    /// <summary>
    /// Seconds accumulated only on frames where the first touch is in the Moved phase; reset when a
    /// new touch begins.
    /// </summary>
    float counting;
    private GameMaster gm;

    void Start()
    {
        camFade = GameMaster.Instance.cam.GetComponent<CameraFade>();
        gm = GameMaster.Instance;
        // Resume is only subscribed here, so every field it reads is assigned by the time it can
        // run; the single PointerEventData below is reused for each UI raycast.
        gm.Resume += Resume;
        balaoTipTimo = gm.playerTimo.GetComponentInChildren<BalaoTip>();
        balaoTipClarice = gm.playerClarice.GetComponentInChildren<BalaoTip>();
        targetMover = gm.targetPlayer.GetComponent<TargetMover_Touch>();
        graphicRaycaster = gm.mainCanvas.GetComponent<GraphicRaycaster>();
        eventSystem = gm.mainCanvas.GetComponent<EventSystem>();
        playerTimo = gm.playerTimo;
        cam = gm.cam;
        pointerEventData = new PointerEventData(eventSystem);
    }
   
    void Resume()
    {
        // Touches are only read when no fade is running and clicks are not blocked.
        if (!camFade.isFading&&!blockClick)
        {
            DetectClick();
        }
        else if(!camFade.changeScene || camFade.noItem)
        {
            // During a fade that does not change scene, or one flagged noItem, the held item is
            // sent back with Reset.
            if (currentObjectUI != null)
            {
                currentObjectUI.status = itemStatus.Reset;
            }
        }

        if (currentObjectUI != null)
        {
            onEnd = true;
            // Desligando and SeguindoTouch let single taps move the player again; SeguindoPlayer
            // switches the mover to double-click only, unless a scene change is pending.
            switch (currentObjectUI.status)
            {
                case itemStatus.Desligando:
                    targetMover.onlyOnDoubleClick = false;
                    break;
                case itemStatus.SeguindoTouch:
                    objVoa = false;
                    targetMover.onlyOnDoubleClick = false;
                    break;
                case itemStatus.SeguindoPlayer:
                    objVoa = true;
                    if (!GetComponent<Events>().changeScene)
                    {
                        targetMover.onlyOnDoubleClick = true;
                    }
                    break;
            }
        }
        
        else if (onEnd)
        {
            // Runs once after the item UI is gone, because EndClick clears onEnd.
            EndClick();
        }
    }
    /// <summary>
    /// Returns true only when the current item is following the touch; any other status is switched
    /// to Desligando. With no current item it returns false and changes nothing.
    /// </summary>
    public bool CheckCurrentObjectUi()
    {
        if (currentObjectUI!=null)
        {
            if (currentObjectUI.status==itemStatus.SeguindoTouch)
            {
                return true;
            }
            else
            {
                currentObjectUI.status = itemStatus.Desligando;  
            }
        }
        return false;
    }
    void DetectClick()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                // A zero direction makes this a point test at the touch's world position, limited
                // to the mask layers.
                hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position), Vector2.zero,
                    Mathf.Infinity, mask);


                pointerEventData.position = Input.GetTouch(0).position;
                
                List<RaycastResult> results = new List<RaycastResult>();

                graphicRaycaster.Raycast(pointerEventData, results);

                // If any UI element under the touch is an item copy or tagged BookUIChangeWorld,
                // the touch is ignored so the world behind it is not clicked.
                foreach (RaycastResult result in results)
                {
                    if (result.gameObject.GetComponent<MoveObjectsUI>())
                    {
                        return;
                    }

                    if (result.gameObject.tag == "BookUIChangeWorld")
                    {
                        return;
                    }
                }
                
                
                // The timer and end-of-click state are reset before the hit is handled, so each
                // new touch starts with double-click-only movement.
                counting = 0;
                EndClick();
                if (hit)
                {
                    if (hit.collider != null)
                    {

                        Debug.Log(hit.collider.name);
                        if (playerTimo.activeSelf && hit.collider.tag == "dynamic")
                        {
                            objGO = hit.transform.gameObject;
                            // Only items with an enabled, non-trigger box collider can be picked;
                            // a trigger collider shows the cannot-catch sprite in Timo's tip
                            // balloon.
                            if (objGO.GetComponent<BoxCollider2D>().enabled)
                            {
                                if (!objGO.GetComponent<BoxCollider2D>().isTrigger)
                                {

                                    // The item also needs a ChaveClass whose playerOver is false.
                                    if (objGO.GetComponent<ChaveClass>() &&
                                        !objGO.GetComponent<ChaveClass>().playerOver)
                                    {
                                        gm.soundController.PlayAudio(clickItem);
                                        targetMover.onlyOnDoubleClick = false;
                                        // The previous item is switched off unless it is being
                                        // dragged, then a UI copy is built for the new item.
                                        CheckCurrentObjectUi();
                                        currentObjectUI = SetObjectUI(objGO);

                                        moveObjectUITemp = currentObjectUI;


                                        // touchableGO gets each picked object only once.
                                        if (!GameMaster.Instance.touchableGO.Contains(objGO))
                                        {
                                            GameMaster.Instance.touchableGO.Add(objGO);
                                        }

                                        // Records where the item was when it was picked up.
                                        objGO.GetComponent<ChavePosition>().posAtual =
                                            objGO.transform.position;
                                        if (objGO.GetComponent<ChaveClass>().isPassive)
                                        {
                                            playerTimo.GetComponent<PlayerController>().passiveGO = objGO;
                                        }
                                    }
                                }
                                else
                                {
                                    balaoTipTimo.img = cantCatchItem;
                                    balaoTipTimo.enabled = true;
                                }
                            }
                        }
                        else if (hit.collider.tag == "cadeado")
                        {
                            Tips tips = hit.transform.GetComponentInChildren<Tips>();
                            CadeadoClickerTime cadeadoClickerTime = hit.transform.GetComponentInChildren<CadeadoClickerTime>();
                            Alavanca_BossPirata alavanca = hit.transform.GetComponentInChildren<Alavanca_BossPirata>();
                            // Checked in order: an enabled Tips, then an enabled timer, then a
                            // lever, which is used whether or not it is enabled; only the first
                            // match fires.
                            if (tips && tips.enabled)
                            {
                                tips.TipsClicked();
                            }

                            else if (cadeadoClickerTime && cadeadoClickerTime.enabled)
                            {
                                cadeadoClickerTime.ClickedCadeadoTimer();
                            }

                            else if (alavanca)
                            {
                                alavanca.MoveStatue();
                            }
                            
                            
                        }else if (hit.collider.tag == "livroWorld" && !gm.events.changeScene)
                        {
                            // Only reached when no scene change is pending; keys are used only if
                            // UnlockWorld is present and enabled.
                            UnlockWorld unlockWorld = hit.collider.GetComponent<UnlockWorld>();
                            if (unlockWorld && unlockWorld.enabled)
                            {
                                unlockWorld.UseKeys();
                            }
                        }
                        
                    }
                }

                
            }
        }

        // Drag and release handling runs on every detection call while Timo is active and an item
        // UI exists, including the frame the touch began.
        if (playerTimo.activeSelf && currentObjectUI!=null)
        {
            if (Input.touchCount > 0)
            {
                Touch touchMove = Input.GetTouch(0);
                if (touchMove.phase == TouchPhase.Moved)
                {
                    if (playerTimo.GetComponent<PlayerController>().presoGrade) {
                    playerTimo.GetComponent<PlayerController>().anim.SetBool("gradeDireita",false);
					playerTimo.GetComponent<PlayerController>().anim.SetBool("gradeEsquerda",false);}
                    // At 60 fps, six Moved frames sum to about 0.1 s, which is not above 0.1; the
                    // seventh, about 0.117 s, switches the item to follow the touch.
                    counting += Time.deltaTime;
                    if (counting > 0.1f&&moveObjectUITemp!=null)
                    {
                        moveObjectUITemp.status = itemStatus.SeguindoTouch;
                        objGO.GetComponent<ChaveClass>().seguindoPlayer = false;
                    }
                }
            }


            if (Input.touchCount > 0)
            {
                Touch touchStop = Input.GetTouch(0);
                if (touchStop.phase == TouchPhase.Ended)
                {
                    if (moveObjectUITemp != null)
                    {
                        // Stored in world coordinates, converted from the touch position.
                        moveObjectUITemp.lastTouchPosition =
                            Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                        // Example: a release after 0.05 s of movement with canFollowPlayer set
                        // makes the item follow the player, and 0.12 s does too, replacing
                        // SeguindoTouch; 0.2 s turns it off.
                        if (counting <= 0.15f && canFollowPlayer)
                        {
                            moveObjectUITemp.status = itemStatus.SeguindoPlayer;
                            objGO.GetComponent<ChaveClass>().seguindoPlayer = true;
                            if (playerTimo.GetComponent<PlayerController>().presoGrade)
                            {
                                playerTimo.GetComponent<PlayerController>().anim.SetBool("gradeDireita", true);
                            }
                            // When the book list panel is open, AtivaListaLivros is called.
                            if (gm.uiController.pnWorldLivros.activeSelf)
                            {
                                gm.uiController.AtivaListaLivros();
                            }
                        }
                        else
                        {
                            moveObjectUITemp.status = itemStatus.Desligando;
                                                  
                        }
                    }

                    // Later touches no longer drive this copy until a new item is picked.
                    moveObjectUITemp = null;
                }
            }
        }
    }
    

    /// <summary>
    /// Shows a UI copy of the clicked object and hides the world version. It takes a free pooled
    /// image if there is one, else spawns a prefab, and returns the copy's MoveObjectsUI.
    /// </summary>
    public MoveObjectsUI SetObjectUI(GameObject objectClck)
    {
        List<Image> copyList = new List<Image>();

        // Only non-null images whose object is inactive count as free.
        for (int i = 0; i < uiObjectFollow.Count; i++)
        {
            if (uiObjectFollow[i] != null && !uiObjectFollow[i].gameObject.activeSelf)
            {
                copyList.Add(uiObjectFollow[i]);
            }
        }


        InputAccelerometer inputAccelerometer = objectClck.GetComponent<InputAccelerometer>();
        ChaveClass chaveClass = objectClck.GetComponent<ChaveClass>();
        // The loop returns on its first pass, so only the first free image is used.
        for (int j = 0; j < copyList.Count; j++)
        {
            
            // The world object is hidden by disabling its sprite renderer; for accelerometer
            // objects, the script and first child are turned off instead.
            copyList[j].sprite = objectClck.GetComponent<SpriteRenderer>().sprite;

            if (!inputAccelerometer)
            {
                objectClck.GetComponent<SpriteRenderer>().enabled = false;
            }
            else
            {
                inputAccelerometer.enabled = false;
                objectClck.transform.GetChild(0).gameObject.SetActive(false);
            }

            if (chaveClass.contorno) {
                chaveClass.contorno.enabled = false;
            }
            // Child 0 of the copy is shown for a fire item with a fire object, child 1 for full
            // water with a water object, and neither otherwise; the world effect object is hidden.
            if(chaveClass.fire && chaveClass.fireObject != null) {
				copyList[j].transform.GetChild(0).gameObject.SetActive(true);
				copyList[j].transform.GetChild(1).gameObject.SetActive(false);
				chaveClass.fireObject.SetActive(false);
			}else if(chaveClass.fullWater && chaveClass.waterObject != null) {
				copyList[j].transform.GetChild(1).gameObject.SetActive(true);
				copyList[j].transform.GetChild(0).gameObject.SetActive(false);
                chaveClass.waterObject.SetActive(false);
			}else {
                copyList[j].transform.GetChild(0).gameObject.SetActive(false);
                copyList[j].transform.GetChild(1).gameObject.SetActive(false);
            }
            
            // A collider under the object's first child is also disabled.
            if (objectClck.transform.childCount>0&&objectClck.transform.GetChild(0).GetComponentInChildren<BoxCollider2D>())
            {
                objectClck.transform.GetChild(0).GetComponentInChildren<BoxCollider2D>().enabled =
                    false;
                Debug.Log(objectClck.GetComponentInChildren<BoxCollider2D>().transform.name);
            }

            copyList[j].GetComponent<RectTransform>().localScale = new Vector2(0.7f,0.7f);
            copyList[j].gameObject.GetComponent<MoveObjectsUI>().clickedGO = objectClck;
            // Disabling the item's own collider keeps the point raycast from picking it again
            // while it is carried.
            objectClck.GetComponent<BoxCollider2D>().enabled = false;
            copyList[j].gameObject.GetComponent<MoveObjectsUI>().objVoa = objVoa;
            copyList[j].gameObject.SetActive(true);
            return copyList[j].gameObject.GetComponent<MoveObjectsUI>();
        }

        // No free image: a new copy is spawned under the main canvas.
        GameObject objSpawn =
            Instantiate(Resources.Load("Prefebs/UI_MovingObject"), GameMaster.Instance.mainCanvas.transform) as
                GameObject;
        Image objImage = objSpawn.GetComponent<Image>();
        // A new instance is the last child, so this moves it one place earlier and it draws
        // beneath the previous last sibling.
        objSpawn.transform.SetSiblingIndex(objSpawn.transform.GetSiblingIndex() - 1);

        objImage.sprite = objectClck.GetComponent<SpriteRenderer>().sprite;

        if (!inputAccelerometer)
        {
            objectClck.GetComponent<SpriteRenderer>().enabled = false;
        }
        else
        {
            inputAccelerometer.enabled = false;
            objectClck.transform.GetChild(0).gameObject.SetActive(false);
        }

        if (chaveClass.contorno) {
                chaveClass.contorno.enabled = false;
        }
        // In this path, the else branch hides only child 0.
        if(chaveClass.fire && chaveClass.fireObject != null) {
			objSpawn.transform.GetChild(0).gameObject.SetActive(true);
			chaveClass.fireObject.SetActive(false);
		}else if(chaveClass.fullWater && chaveClass.waterObject != null) {
			objSpawn.transform.GetChild(1).gameObject.SetActive(true);
			chaveClass.waterObject.SetActive(false);
		}else {
			objSpawn.transform.GetChild(0).gameObject.SetActive(false);
		}
        
        if (objectClck.transform.childCount>0&& objectClck.transform.GetChild(0).GetComponentInChildren<BoxCollider2D>())
        {
            objectClck.transform.GetChild(0).GetComponentInChildren<BoxCollider2D>().enabled =
                false;
            Debug.Log(objectClck.GetComponentInChildren<BoxCollider2D>().transform.name);
        }


        objSpawn.GetComponent<RectTransform>().localScale = new Vector2(0.7f,0.7f);
        objSpawn.GetComponent<MoveObjectsUI>().clickedGO = objectClck;
        objectClck.GetComponent<BoxCollider2D>().enabled = false;
        objSpawn.GetComponent<MoveObjectsUI>().objVoa = objVoa;
        objSpawn.SetActive(true);
        // Added to the pool so it can be reused once deactivated.
        uiObjectFollow.Add(objImage);
        return objImage.gameObject.GetComponent<MoveObjectsUI>();
    }

    /// <summary>
    /// Puts obj back with the player as a fresh UI copy with objVoa on. If the previous copy was
    /// being dragged, the new copy gets Reset; otherwise it follows the player, and the old copy is
    /// switched off by CheckCurrentObjectUi.
    /// </summary>
    public void ResetToPlayer(GameObject obj)
    {
        var controled = CheckCurrentObjectUi();
        objGO = obj;
        objVoa = true;
        currentObjectUI = SetObjectUI(obj);

        if (objGO.GetComponent<ChaveClass>().isPassive)
        {
            playerTimo.GetComponent<PlayerController>().passiveGO = objGO;
        }

        if (controled)
        {
            currentObjectUI.status = itemStatus.Reset;
        }

        else
        {
            currentObjectUI.status = itemStatus.SeguindoPlayer; 
        }
        
       
    }


    /// <summary>
    /// Unless a scene change is pending, the player moves only on double clicks; objVoa and onEnd
    /// are cleared.
    /// </summary>
    public void EndClick()
    {
        if (!GetComponent<Events>().changeScene)
        {
            targetMover.onlyOnDoubleClick = true;
        }

       

        objVoa = false;

        onEnd = false;
    }
}
