/*
 * Controls a scene object that starts inactive and becomes usable when GameMaster raises its
 * Resume event while playerTimo is active. When minDistPlayer is positive, activation also
 * requires an A* path from the object to Timo shorter than that limit. Activation makes the
 * collider solid or enabled, turns on InputAccelerometer and fades in an outline, drawn either by
 * a separate contorno renderer or by the _Outline value of a glow material. When Timo is inactive,
 * an activated object's outline pulses instead. Init is lazy, guarded by the init flag, so Start
 * and Load can each call it.
 */
using System.Collections;
using Pathfinding;
using UnityEngine;

public class ChaveClass : MonoBehaviour {

	public WORLD worldNow;
	public bool playerOver;
	public bool perfectPosition;
	public string objID;
	GameObject playerTimo;
	GameObject playerClarice;
	public SpriteRenderer contorno;
	public Material spriteGlow;
	public InfosItem.TypeObj typeObject;
	public InfosItem.Peso pesoObject;
	public InfosItem.Cor corObject;
	public InfosItem.Formato formatoObject;
	public bool fire;
	public bool cut;
	public bool fullWater;
	public bool isPassive;
	public float minDistPlayer;
	/// <summary>
	/// Path length to Timo, written only by OnPathComplete; starting at Infinity means the distance
	/// check in Resume cannot pass until a search has finished.
	/// </summary>
	float distPlayer = Mathf.Infinity;
	[HideInInspector]
	public bool cadeadoIN;
	public bool objAtivo;
	public bool giveTip;
	[HideInInspector]
	public bool resetinPos;
	[HideInInspector]
	public bool seguindoPlayer;
	public Material spriteMaterial;
	public TextMesh nameObjText;
	/// <summary>
	/// Keeps the non-Timo branch of Resume from restarting the outline pulse on every Resume; the
	/// Timo branch clears it again.
	/// </summary>
	bool timoAtivo;
	Seeker seeker;
	BoxCollider2D boxCollider2D;
	SpriteRenderer spriteRenderer;
	InputAccelerometer inputAccelerometer;
	[HideInInspector]
	public GameObject fireObject;
	[HideInInspector]
	public GameObject waterObject;
	[SerializeField]
	float shaderContorno = 0;
	bool init = false;
	GameObject objAtivadoParticle;

	void Init()
	{
		if (!playerTimo)
			playerTimo = GameMaster.Instance.playerTimo;

		if (!playerClarice)
			playerClarice = GameMaster.Instance.playerClarice;

		if (!inputAccelerometer)
			inputAccelerometer = GetComponent<InputAccelerometer>();

		if (!spriteRenderer)
			spriteRenderer = GetComponent<SpriteRenderer>();

		if (!boxCollider2D)
			boxCollider2D = GetComponent<BoxCollider2D>();

		if (!seeker)
			seeker = GetComponent<Seeker>();

		// With an InputAccelerometer present, its input is held off until activation, and the
		// visible sprite is taken from the first child instead of this object.
		if (inputAccelerometer)
		{
			inputAccelerometer.enabled = false;
			spriteRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
		}

		Transform tFire = transform.Find("Fogo");
		if (tFire != null)
		{
			fireObject = tFire.gameObject;
			tFire = null;
		}

		Transform tWater = transform.Find("Agua");
		if (tWater != null)
		{
			waterObject = tWater.gameObject;
			tWater = null;
		}

		// Either the separate outline renderer is hidden, or the glow material is loaded and its
		// _Outline is set from shaderContorno.
		if (contorno)
			contorno.enabled = false;
		else
		{
			spriteGlow = Resources.Load("Materials/Sprite_Glow") as Material;
			spriteRenderer.material = spriteGlow;
			// Reading the material back from the renderer makes SetFloat act on the renderer's own
			// material instance rather than on the loaded asset.
			spriteMaterial = spriteRenderer.material;
			spriteMaterial.SetFloat("_Outline", shaderContorno);
		}

		objAtivadoParticle = Resources.Load("Prefebs/ParticleSystemExplode") as GameObject;
		Debug.Log(objAtivadoParticle);

		init = true;
	}

	void Start()
	{
		if (!init)
			Init();

		// Until Resume activates it, an inactive object either has its collider disabled or, when
		// giveTip is set, acts as a trigger.
		if (!objAtivo)
		{
			if (!giveTip)
				boxCollider2D.enabled = false;
			else
				boxCollider2D.isTrigger = true;

			if (GetComponentInChildren<TextMesh>())
			{
				nameObjText = GetComponentInChildren<TextMesh>();
				nameObjText.text = this.name;
			}

			// Starts an early path search so distPlayer may already be known when Resume first
			// checks it.
			if (minDistPlayer > 0 && ReachablePlayer())
				StartCoroutine(FindPathPlayer());
		}
	}

	/// <summary>
	/// Restores the object as already activated; without a contorno renderer, the outline is set
	/// fully on (shaderContorno 1).
	/// </summary>
	public void Load()
	{
		if (!init)
			Init();

		objAtivo = true;
		if (contorno)
			contorno.enabled = false;
		else
		{
			shaderContorno = 1f;
			spriteGlow = Resources.Load("Materials/Sprite_Glow") as Material;
			spriteRenderer.material = spriteGlow;
			spriteMaterial = spriteRenderer.material;
			spriteMaterial.SetFloat("_Outline", shaderContorno);
		}
	}

	/// <summary>
	/// The path result reaches this object only through the OnPathComplete callback.
	/// </summary>
	IEnumerator FindPathPlayer()
	{
		Path path = seeker.StartPath(this.transform.position, GameMaster.Instance.playerTimo.transform.position, OnPathComplete);

		yield return StartCoroutine(path.WaitForPath()); // Wait for the path calculation to complete
	}

	void OnPathComplete(Path p)
	{
		// A failed search leaves distPlayer at its previous value.
		if (p.error)
		{
			Debug.Log("erro" + this.name);
		}
		else
		{
			distPlayer = p.GetTotalLength();
		}
	}

	void Resume()
	{
		if (!perfectPosition)
		{
			if (playerTimo && playerTimo.activeSelf)
			{
				if (!objAtivo)
				{
					timoAtivo = false;
					// With a positive limit, activation needs Timo to be reachable on the graph
					// and the last measured path to be shorter than minDistPlayer.
					if (minDistPlayer > 0)
					{
						if (ReachablePlayer())
						{
							StartCoroutine(FindPathPlayer());
							// The comparison uses whatever length OnPathComplete last stored,
							// which may come from the search started here or from an earlier one.
							if (distPlayer < minDistPlayer)
							{

								// Once the object is active, pathfinding is no longer used, so the
								// claimed path is released and the Seeker disabled.
								seeker.ReleaseClaimedPath();
								GetComponent<Seeker>().enabled = false;

								if (!giveTip)
									boxCollider2D.enabled = true;
								else
									boxCollider2D.isTrigger = false;

								if (inputAccelerometer)
									inputAccelerometer.enabled = true;

								objAtivo = true;
								if (objAtivadoParticle != null)
								{
									
									GameObject obj = Instantiate(objAtivadoParticle, Vector3.zero, Quaternion.identity, this.transform);
									obj.transform.localPosition = Vector3.zero;
								}
								timoAtivo = true;
								if (contorno)
									contorno.enabled = true;
								else
								{
									// Stops any running fade or pulse, and any pending
									// FindPathPlayer wait, before a new fade writes _Outline.
									StopAllCoroutines();
									StartCoroutine(ChangeShaderOutline(true));
								}
							}
						}
					}
					else
					{
						// Without a distance limit, the object activates on the first Resume; its
						// outline fades in only if the sprite is visible and fades out otherwise.
						if (seeker)
						{
							seeker.ReleaseClaimedPath();
							seeker.enabled = false;
						}

						if (!giveTip)
							boxCollider2D.enabled = true;
						else
							boxCollider2D.isTrigger = false;

						if (inputAccelerometer)
							inputAccelerometer.enabled = true;

						if (contorno)
						{
							if (spriteRenderer.enabled)
								contorno.enabled = true;

							else
								contorno.enabled = false;
						}
						else
						{
							if (spriteRenderer.enabled)
							{
								StopAllCoroutines();
								StartCoroutine(ChangeShaderOutline(true));
							}
							else
							{
								StopAllCoroutines();
								StartCoroutine(ChangeShaderOutline(false));
							}
						}

						objAtivo = true;
					}
				}
				else
				{
					// Already active under Timo: the outline is shown again and collisions are
					// reset through IgnoreCollider.
					if (contorno)
						contorno.enabled = true;
					else
					{
						StopAllCoroutines();
						StartCoroutine(ChangeShaderOutline(true));
					}

					if (inputAccelerometer)
						inputAccelerometer.IgnoreCollider();

					timoAtivo = false;
				}
			}
			else
			{
				// Timo inactive: an activated object starts its outline pulse once, guarded by
				// timoAtivo.
				if (!timoAtivo && objAtivo)
				{
					if (inputAccelerometer)
						inputAccelerometer.IgnoreCollider();

					timoAtivo = true;
					StopAllCoroutines();
					StartCoroutine(ChangeShaderOutline(false));
				}
			}
		}
	}

	/// <summary>
	/// Finds the nearest graph nodes to the object and to Timo, then asks IsPathPossible whether
	/// they are connected, without computing a full path.
	/// </summary>
	bool ReachablePlayer()
	{
		GraphNode objNode, playerNode;

		var objStart = AstarPath.active.GetNearest(this.transform.position, NNConstraint.Default);
		objNode = objStart.node;

		var playerStart = AstarPath.active.GetNearest(playerTimo.gameObject.transform.position, NNConstraint.Default);
		playerNode = playerStart.node;

		return PathUtilities.IsPathPossible(objNode, playerNode);
	}

	/// <summary>
	/// Fire takes precedence over water; the effect is recorded under the object's name with a
	/// _fogo_ or _agua_ suffix, which ChavePosition.Load reads back.
	/// </summary>
	public void ActiveObjEffect()
	{
		if (fireObject)
		{
			typeObject = InfosItem.TypeObj.Fogo;
			AppPrefs.SetInt(this.name + "_fogo_", 1);
		}
		else if (waterObject)
		{
			waterObject.SetActive(fullWater);
			AppPrefs.SetInt(this.name + "_agua_", 1);
		}
	}

	/// <summary>
	/// Stops accelerometer input and unsubscribes from Resume, so a disabled object ignores Resume
	/// events.
	/// </summary>
	public void OnDisable()
	{
		if (inputAccelerometer)
		{
			inputAccelerometer.enabled = false;
			inputAccelerometer.IgnoreCollider();
		}

		if (GameMaster.Instance)
			GameMaster.Instance.Resume -= Resume;
	}

	/// <summary>
	/// Subscribes to Resume and restores accelerometer input only for objects that are already
	/// activated.
	/// </summary>
	public void OnEnable()
	{
		if (inputAccelerometer)
		{
			if (objAtivo)
			{
				inputAccelerometer.enabled = true;
				inputAccelerometer.IgnoreCollider();
			}

			else
				inputAccelerometer.enabled = false;
		}

		GameMaster.Instance.Resume += Resume;
	}

	public void DisableAnimator()
	{
		if (GetComponent<Animator>())
			GetComponent<Animator>().enabled = false;

		// Every child must carry a BoxCollider2D, otherwise GetComponent returns null and this
		// line throws.
		foreach (Transform t in transform)
		{
			t.GetComponent<BoxCollider2D>().enabled = true;
		}

		boxCollider2D.enabled = true;
	}

	/// <summary>
	/// Fading in starts from the current shaderContorno, so the outline reaches 1 about one second
	/// after starting from 0, or about 0.6 seconds after starting from 0.4. Fading out hands over
	/// to ClariceAtivada.
	/// </summary>
	IEnumerator ChangeShaderOutline(bool actv)
	{
		WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();
		float elapsedTime = shaderContorno;

		if (actv)
		{
			while (shaderContorno < 1f)
			{
				yield return waitFrame;
				elapsedTime += Time.deltaTime;
				shaderContorno = Mathf.Clamp01(elapsedTime / 1f);
				spriteMaterial.SetFloat("_Outline", shaderContorno);
			}
		}
		else
		{
			StartCoroutine(ClariceAtivada(actv));
		}
	}

	/// <summary>
	/// Runs until StopAllCoroutines ends it, since actv never changes: the outline ramps down to 0,
	/// then back up to 1, and repeats. Dividing by 3 makes each full ramp take about three seconds.
	/// </summary>
	IEnumerator ClariceAtivada(bool actv)
	{
		float elapsedTime = shaderContorno;
		while (!actv)
		{
			if (shaderContorno > 0)
			{
				
				while (shaderContorno > 0)
				{
					yield return new WaitForEndOfFrame();
					elapsedTime -= Time.deltaTime;
					shaderContorno = Mathf.Clamp01(elapsedTime / 3f);
					spriteMaterial.SetFloat("_Outline", shaderContorno);
				}
			}
			else
			{
				while (shaderContorno < 1f)
				{
					yield return new WaitForEndOfFrame();
					elapsedTime += Time.deltaTime;
					shaderContorno = Mathf.Clamp01(elapsedTime / 3f);
					spriteMaterial.SetFloat("_Outline", shaderContorno);
				}
			}
			
		}
	}
}
