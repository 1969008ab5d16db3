/*
 * Makes the active player stagger during the pirate fight, with more chance the more hits qntHit
 * holds. Each time GameMaster raises Resume, the handler adds Time.deltaTime toward timeToRoll.
 * When the interval is reached, RollChance decides whether Cambalear locks the player. rollChance
 * blocks new rolls while a stagger is running. TestDesequilibrio and TestEquilibrio lock and
 * unlock the player by hand in the same way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DesequilibraPlayerPirata : MonoBehaviour
{
    public int qntHit;
    public int qntHitLimit;

    private GameMaster gm;

    [SerializeField] private float timeToShake;
    [SerializeField] private float timeToRoll;
    [SerializeField] private int chance;
    float time;
    bool rollChance;

    /// <summary>
    /// Chance added per hit, plus a base of the same amount.
    /// </summary>
    [SerializeField] private int increceChance = 4;
    // Start is called before the first frame update
    void Start()
    {
        gm = GameMaster.Instance;
        gm.Resume += Resume;
        gm.Pause += Pause;
    }

    void OnDisable()
    {
        if (gm)
        {
            gm.Resume -= Resume;
            gm.Pause -= Pause;
        }
        
    }
    private void Resume()
    {
        // Under 3 hits the roll interval is 2, and at 4 or more it is 1. At exactly 3 hits
        // timeToRoll keeps its previous value.
        if (qntHit < 3)
        {
            timeToRoll = 2;
        }
        else if (qntHit >= 4)
        {
            timeToRoll = 1;
        }
        
        if (time < timeToRoll && !rollChance)
        {
            time += Time.deltaTime;
        }
        else if (!rollChance)
        {
            if (RollChance())
            {
                print("deu a chance");
                // timeToShake was just updated inside RollChance, so the stagger length matches
                // the current hit count.
                StartCoroutine(Cambalear(timeToShake));
            }

            time = 0;
        }
    }

    bool RollChance()
    {
        
        if (qntHit > 0)
        {
            // Caps qntHit at qntHitLimit before it scales the chance.
            if (qntHit > qntHitLimit)
            {
                qntHit = qntHitLimit;
            }
            // For example, with increceChance 4 and 2 hits, chance is 12. The roll is 0 to 99 and
            // succeeds on 12 or less, so 13 of 100 values succeed.
            chance = increceChance * qntHit + increceChance;

            // Stagger length is 2 for up to 2 hits, 3 for 3 hits and 4 seconds above that.
            if (qntHit <= 2)
            {
                timeToShake = 2;
            }
            else if (qntHit == 3)
            {
                timeToShake = 3;
            }
            else
            {
                timeToShake = 4;
            }
            int rand = Random.Range(0, 100);
            print(rand);
            if (rand <= chance)
            {
                return true;
            }
        }
        // Zero hits or a failed roll reset the timer, so the next roll waits a full interval.
        rollChance = false;
        time = 0;
        print("falhou chance");
        return false;
    }

    public IEnumerator Cambalear(float timer)
    {
        // Locks movement, hides the target, sets the player's stagger animation and disables UI
        // raycasts. rollChance stops further rolls meanwhile.
        gm.activatedPlayer.GetComponent<Pathfinding.AILerp_Modify>().canMove = false;
        gm.targetPlayer.SetActive(false);
        gm.activatedPlayer.GetComponent<PlayerController>().anim.SetBool("moving", false);
        gm.activatedPlayer.GetComponent<PlayerController>().anim.SetBool("cantMove", true);
        gm.activatedPlayer.GetComponent<PlayerController>().anim.SetBool("accelerometer", true);
        gm.mainCanvasGraphicRaycast.enabled = false;
        rollChance = true;
        // The player is unlocked only while BossPirata.start is true. Otherwise the coroutine ends
        // with the player locked and rollChance still set.
        if (GetComponent<BossPirata>().start)
        {
            yield return new WaitForSeconds(timer);
            gm.evntClick.blockClick = false;
            gm.activatedPlayer.GetComponent<Pathfinding.AILerp_Modify>().canMove = true;
            gm.targetPlayer.SetActive(true);
            gm.activatedPlayer.GetComponent<PlayerController>().anim.SetBool("cantMove", false);
            gm.activatedPlayer.GetComponent<PlayerController>().anim.SetBool("accelerometer", false);
            gm.mainCanvasGraphicRaycast.enabled = true;
            time = 0;
            rollChance = false;
            print("cabou chance");
        }
    }

    private void Pause()
    {
    }

    public void TestDesequilibrio()
    {
        gm.evntClick.blockClick = true;
        gm.activatedPlayer.GetComponent<Pathfinding.AILerp_Modify>().canMove = false;
        gm.targetPlayer.SetActive(false);
        gm.activatedPlayer.GetComponent<PlayerController>().anim.SetBool("moving", false);
        gm.activatedPlayer.GetComponent<PlayerController>().anim.SetBool("cantMove", true);
        gm.activatedPlayer.GetComponent<PlayerController>().anim.SetBool("accelerometer", true);
        gm.mainCanvasGraphicRaycast.enabled = false;
    }
    public void TestEquilibrio()
    {
        gm.evntClick.blockClick = false;
        gm.activatedPlayer.GetComponent<Pathfinding.AILerp_Modify>().canMove = true;
        gm.targetPlayer.SetActive(true);
        gm.activatedPlayer.GetComponent<PlayerController>().anim.SetBool("cantMove", false);
        gm.activatedPlayer.GetComponent<PlayerController>().anim.SetBool("accelerometer", false);
        gm.mainCanvasGraphicRaycast.enabled = true;
    }
}
