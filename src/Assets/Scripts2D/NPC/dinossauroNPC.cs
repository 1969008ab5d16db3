/*
 * Dinosaur NPC that walks to the atraiNPC object once the A* path to it is short enough. Each
 * Resume checks that the graph connects the two, requests a path, and OnPathComplete stores that
 * path's length in distObj. If the length is under minDist, Resume starts AILerp_Modify toward the
 * target. StartMove turns movement off again when the end of the path is reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class dinossauroNPC : MonoBehaviour
{
    [SerializeField] GameObject atraiNPC;
    /// <summary>
    /// Starts at infinity, so nothing moves until a path search has completed.
    /// </summary>
    [SerializeField] float distObj = Mathf.Infinity;
    [SerializeField] float minDist;

    Seeker seeker;
    AIDestinationSetter destinationSetter;
    AILerp_Modify lerp_Modify;
    void Start()
    {
        seeker = GetComponent<Seeker>();
        if (ReachablePlayer())
        {
            StartCoroutine(FindPathPlayer());
            
        }
        destinationSetter = GetComponent<AIDestinationSetter>();
        lerp_Modify = GetComponent<AILerp_Modify>();

    }

    IEnumerator FindPathPlayer()
    {
        Path path = seeker.StartPath(transform.position, atraiNPC.transform.position, OnPathComplete);
        yield return StartCoroutine(path.WaitForPath());

        
    }

    void OnPathComplete(Path p)
    {
        if (p.error)
        {
            Debug.Log("erro" + name);
        }
        else
        {
            distObj = p.GetTotalLength();
        }
    }

    bool ReachablePlayer()
    {
        GraphNode startNode = AstarPath.active.GetNearest(transform.position, NNConstraint.Default).node;

        GraphNode endPartyPoint = AstarPath.active.GetNearest(atraiNPC.transform.position, NNConstraint.Default).node;
        
        return PathUtilities.IsPathPossible(startNode, endPartyPoint);
    }

    private void OnDisable()
    {
        GameMaster.Instance.Resume -= Resume;
    }

    private void OnEnable()
    {
        GameMaster.Instance.Resume += Resume;
    }

    void Resume()
    {
        if (ReachablePlayer())
        {
            // The search runs asynchronously, so the check below uses the length from the most
            // recent completed search, possibly one from an earlier call.
            StartCoroutine(FindPathPlayer());

            // The enabled check keeps a second StartMove from starting while one is running.
            if(distObj < minDist && !lerp_Modify.enabled)
            {
                destinationSetter.target = atraiNPC.transform;
                lerp_Modify.enabled = true;
                StartCoroutine(StartMove());
            }
        }
    }

    IEnumerator StartMove()
    {
        WaitForSeconds waitSecond = new WaitForSeconds(1);
        WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();

        yield return waitSecond;

        lerp_Modify.SearchPath();

        while (destinationSetter.ai.reachedEndOfPath == false)
        {
            yield return waitFrame;
            Debug.Log("waiting");
        }

        lerp_Modify.enabled = false;
    }

}
