/*
 * DesactvAll deactivates every object in goDesactv and then activates every object in goActive, so
 * an object in both lists ends up active.
 */
using System.Collections.Generic;
using UnityEngine;

public class DesativaObjectsTrigger : MonoBehaviour
{
    public List<GameObject> goDesactv;
    public List<GameObject> goActive;

    public void DesactvAll() 
    {
        for (int a = 0; a < goDesactv.Count; a++)
        {
            goDesactv[a].SetActive(false);
        }

        for (int b = 0; b < goActive.Count; b++)
        {
            goActive[b].SetActive(true);
        }
    }
}
