/*
 * Reports whether every lock in cadeadoClasses has had an object placed. Init runs lazily from
 * Start or Check, whichever comes first, and sizes a flag array to match the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class DoubleCadeadoTrigger : MonoBehaviour
{
    public List<CadeadoClass> cadeadoClasses;
    public List<GameObject> unlock;
    public GameObject npc;
    public Transform npcDirection;

    private FocusPoint focusPoint;
    private bool[] cadeadoAberto;
    private bool init;

    void Init()
    {
        cadeadoAberto = new bool[cadeadoClasses.Count];
        focusPoint = GetComponent<FocusPoint>();
        init = true;
        Check();
    }

    void Start()
    {
        if(!init)
        {
            Init();
        }
    }

    public bool Check()
    {
        if(!init)
        {
            Init();
        }
        for (int a = 0; a < cadeadoClasses.Count; a++)
        {
            // Flags are only ever set and never cleared. A lock stays counted as opened once it
            // has been seen with hasPlacedObject, even if that later changes.
            if(cadeadoClasses[a].hasPlacedObject)
            {
                cadeadoAberto[a] = true;
            }
        }

        if(CheckCadeadoAberto())
        {
           return true;
        }
        return false;
    }

    bool CheckCadeadoAberto()
    {
        // An empty list yields true.
        for (int b = 0; b < cadeadoAberto.Length; b++)
        {
            if(!cadeadoAberto[b])
            {
                return false;
            }
        }
        return true;
    }
}
