/*
 * Tracks where a key object sits across worlds. Init records its starting parent and local
 * position. Load places it at a saved local position under the current world and reapplies stored
 * fire or water effects through its ChaveClass. SavePos writes posLocal and the world index to
 * AppPrefs.
 */
using UnityEngine;

public class ChavePosition : MonoBehaviour
{
    EventClick eventClick;
    ChaveClass chaveClass;
    public NightTween.EaseType ease;
    [SerializeField]
    GameObject nghtTween;
    public bool actvTween;
    public bool changingWorld;
    Vector2 posIni;
    GameObject worldFather;
    [SerializeField]
    Collider2D[] overlap;
    public Vector3 posAtual;
    public Vector3 posLocal;
    bool init = false;

    void Init()
    {
        eventClick = GameMaster.Instance.evntClick;
        posIni = transform.localPosition;
        worldFather = transform.parent.gameObject;
        chaveClass = GetComponent<ChaveClass>();

        init = true;
    }

    void Start()
    {
        if (!init)
            Init();
    }

    public void Load()
    {
        if (!init)
            Init();

        // Vector3.zero means no saved position, so an object saved exactly at its parent's local
        // origin is not moved.
        if (posLocal != Vector3.zero)
        {
            // worldNow is cast to an index into GameMaster's worlds.
            transform.parent = GameMaster.Instance.worlds[(int)GetComponent<ChaveClass>().worldNow].transform;
            transform.localPosition = posLocal;
            chaveClass.Load();
        }

        //carregar effeitos diferentes
        if (AppPrefs.HasKey(this.name + "_fogo_") || AppPrefs.HasKey(this.name + "_agua_"))
        {
            // Fire is checked before water, matching ChaveClass.ActiveObjEffect; chaveClass.Load
            // marks the object active before the effect is applied.
            if (AppPrefs.GetInt(this.name + "_fogo_") == 1)
            {
                chaveClass.Load();
                chaveClass.fire = true;
                chaveClass.isPassive = true;
                chaveClass.fireObject.SetActive(true);
                chaveClass.ActiveObjEffect();
            }
            else if (AppPrefs.GetInt(this.name + "_agua_") == 1)
            {
                chaveClass.Load();
                chaveClass.fullWater = true;
                chaveClass.ActiveObjEffect();
            }
        }
    }

    /// <summary>
    /// Depends on Init having already stored worldFather and posIni.
    /// </summary>
    public void ResetPosIni()
    {
        transform.parent = worldFather.transform;
        transform.localPosition = posIni;
    }

    //RETORNA OBJETO PARA SUA POSIÇÃO ANTERIOR
    public void ResetPosBefore()
    {
        eventClick.SetObjectUI(this.gameObject);
        Debug.Log("Reset Pos " + this.name);
    }

    /// <summary>
    /// Writes whatever posLocal currently holds; this method does not update it.
    /// </summary>
    public void SavePos()
    {
        AppPrefs.SetPosition(this.name, posLocal);
        AppPrefs.SetWorld(this.name, (int)GetComponent<ChaveClass>().worldNow);
    }
}
