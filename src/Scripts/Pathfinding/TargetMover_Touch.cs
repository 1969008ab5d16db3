/*
 * Moves a target transform to the world point under the first touch and asks pathfinding agents to
 * recompute their paths. Control enters through the GameMaster Resume event subscribed in Awake;
 * doResume forwards to Resume only while this object is active. Resume tracks whether the touch
 * began off the UI, follows it while it begins or moves, and fires the animator's "click" trigger
 * on release. Start caches the camera and the agents that UpdateTargetPosition and UpdatePosition
 * repath.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace Pathfinding {
	/** Simple target mover which will set the position of the attached target to the point below the touch position.
	 *
	 * \astarpro */
	[UnityEngine.HelpURL("http://arongranberg.com/astar/docs/class_pathfinding_1_1_target_mover.php")]
	public class TargetMover_Touch : MonoBehaviour {
		public LayerMask mask;
		public Transform target;
		public EventSystem eventSystem;
		/// <summary>
		/// Resume does nothing unless this is true, and UpdateTargetPosition only repaths agents
		/// when it is set.
		/// </summary>
		public bool onlyOnDoubleClick;
		public bool use2D;
		/// <summary>
		/// Set when a touch begins outside the UI and cleared when it ends, so later Moved phases
		/// keep updating the target.
		/// </summary>
		public bool notUI;

		AIPath[] aiPaths;
		private Camera cam; private List<AILerp_Modify> playerLerps = new List<AILerp_Modify>();

        private GameMaster gm;
        private Animator anim;

		private void Awake() {
			// GameMaster.Instance must already exist when this Awake runs.
			GameMaster.Instance.Resume += doResume;
		}

		public void Start () {
			cam = Camera.main;
			// Agents are gathered once here, so agents created after Start are never repathed.
			aiPaths = FindObjectsOfType<AIPath>();
			AILerp_Modify[] ais = FindObjectsOfType<AILerp_Modify>();
			for(int i = 0; i < ais.Length; i++)
			{
				// Only AILerp_Modify agents tagged "Player" are kept.
				if(ais[i].tag == "Player")
					playerLerps.Add(ais[i]);
			}
            useGUILayout = false;
            gm = GameMaster.Instance;
            anim = GetComponent<Animator>();
		}

		public void OnGUI () {
		}

		public void doResume()
		{
			if(gameObject.activeSelf)
				Resume();
		}

		private void Resume()
		{
			if(onlyOnDoubleClick && cam!=null)
			{
				if(Input.touchCount > 0)
				{
					if (Input.GetTouch(0).phase == TouchPhase.Began)
					{
						// Checking by fingerId means a touch that begins over UI leaves notUI
						// false, and the whole gesture is ignored.
						if (!eventSystem.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
							notUI = true;
					}
					if (notUI)
					{
						if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(0).phase == TouchPhase.Moved )
						{
							UpdateTargetPosition();
						}
						else
						{
							if (Input.GetTouch(0).phase == TouchPhase.Ended)
							{
								notUI = false;
								// The trigger fires only on release of a touch that began outside
								// the UI.
								anim.SetTrigger("click");
							}
						}
					}
				}
			}
		}

		/** Updates target position.
		 * This will set the targets position to the point under the mouse (or touch)\n
		 * \see UpdatePosition*/
		public void UpdateTargetPosition () {
			Vector3 pos = Vector3.zero;
			
			bool positionSet = false;

            GameObject poi = null;
            if (use2D == true)
            {
                // The 2D branch ignores taps over UI elements.
                if (eventSystem.IsPointerOverGameObject() == false)
                {                   
                    // A zero direction turns the raycast into a point query at the touched world
                    // position.
                    RaycastHit2D hit = Physics2D.Raycast(cam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, Mathf.Infinity, mask);
                    if (hit && hit.collider != null)
                    {
                        if (hit.collider.tag == "ground")
                        {
                            if (gm.uiController.pnWorldLivros.activeSelf)
                            {
                                gm.uiController.AtivaListaLivros();
                            }
                            pos = cam.ScreenToWorldPoint(Input.mousePosition);
                            // The camera's z is dropped so the target stays on the 2D plane.
                            pos.z = 0;
                            positionSet = true;
                        }

                        if (hit.collider.tag == "cadeado" || hit.collider.tag == "livroWorld")
                        {
                            if (gm.uiController.pnWorldLivros.activeSelf)
                            {
                                gm.uiController.AtivaListaLivros();
                            }
                            pos = cam.ScreenToWorldPoint(Input.mousePosition);
                            pos.z = 0;
                            positionSet = true;
                            // Remembering the hit object lets the distance check below skip moves
                            // to an object the target already stands near.
                            poi = hit.transform.gameObject;
                        }
                    }
                }
            }
            else
            {
                RaycastHit hit;
                if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, mask))
                {
                    pos = hit.point;
                    positionSet = true;
                }
            }

            // Vector2.Distance ignores z; a target at (0,0) and a tap at (0.1,0.1) are about 0.14
            // apart, so the tap is ignored.
            if (positionSet && Vector2.Distance(pos, target.position) > 0.2f) {
                if (poi != null)
                {
                    Debug.Log(Vector2.Distance( target.position, poi.transform.position) + " distancia");
                    // A target within 2 units of the tapped object stays put.
                    if (Vector2.Distance(target.position, poi.transform.position) < 2f)
                    {
                        return;
                    }
                }
				// Update the destination of the AI
				target.position = pos;
				if(onlyOnDoubleClick)
				{
					if(aiPaths != null)
					{
						for (int i = 0; i < aiPaths.Length; i++)
						{
							if (aiPaths[i] != null && aiPaths[i].gameObject.activeSelf) aiPaths[i].SearchPath();
						}
					}
					if(playerLerps != null)
					{
						for (int i = 0; i < playerLerps.Count; i++)
						{
							if (playerLerps[i] != null && playerLerps[i].gameObject.activeSelf)
							{
                                // canMove is enabled before the search so the player agent follows
                                // the new path.
                                playerLerps[i].canMove = true;
								playerLerps[i].SearchPath();
							}
						}
					}
				}

			}
		}

		/** Searches new paths if a collider lies at the given point */
		public void UpdatePosition (Vector3 position) {
			Vector3 pos = Vector3.zero;
			// Unlike UpdateTargetPosition, this never moves the target and repaths every non-null
			// agent, active or not.
			RaycastHit2D hit = Physics2D.Raycast(position, Vector2.zero, Mathf.Infinity, mask);

			if (hit && hit.collider != null) {
				pos = position;
				pos.z = 0;
				if (aiPaths != null) {
					for (int i = 0; i < aiPaths.Length; i++) {
						if (aiPaths[i] != null) aiPaths[i].SearchPath();
					}
				}
				if (playerLerps != null){
					for(int i = 0; i < playerLerps.Count; i++)
					{
						if (playerLerps[i] != null) playerLerps[i].SearchPath();
					}
				}
			}

		}
	}
}
