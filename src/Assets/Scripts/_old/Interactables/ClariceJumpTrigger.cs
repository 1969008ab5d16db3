/*
 * Makes the character Clarice jump across this trigger's box collider. DetermineDirection sorts
 * the offset it is given into one of four directions. DetermineJump turns that direction into a
 * landing point beside the collider and an animator angle. MakeJump then blocks player control,
 * sends the pathfinding target to that point and starts the jump animation. EndJump is the second
 * half: it waits for the path and the landing animation to finish before giving control back.
 */
using Pathfinding;
using System.Collections;
using UnityEngine;

public class ClariceJumpTrigger : MonoBehaviour
{
    /// <summary>
    /// When set, the choice is limited to Front or Back whatever the offset. This flag is checked
    /// before yPos.
    /// </summary>
    public bool xPos;
    public bool yPos;
    public enum Direction
    {
        Front,
        Back,
        Top,
        Bottom
    }
    public Direction direction;
    public Transform destinationPos;

    private Vector3 newDestination;
    private BoxCollider2D boxCollider2D;
    private AIDestinationSetter destinationSetterClarice;
    private AILerp_Modify lerp_ModifyClarice;
    private PlayerController clariceController;
    private GameObject targetPlayer;
    private float directAnim;

    private void Start()
    {
        newDestination = destinationPos.position;
        boxCollider2D = GetComponent<BoxCollider2D>();
        destinationSetterClarice = GameMaster.Instance.playerClarice.GetComponent<AIDestinationSetter>();
        clariceController = GameMaster.Instance.playerClarice.GetComponent<PlayerController>();
        lerp_ModifyClarice = GameMaster.Instance.playerClarice.GetComponent<AILerp_Modify>();
        targetPlayer = GameMaster.Instance.targetPlayer;
    }

    /// <summary>
    /// With neither flag set, the larger axis decides. If abs(x) equals abs(y), no branch runs and
    /// the direction from the previous call is kept. For example, (3, -1) gives Front and (1, -3)
    /// gives Bottom.
    /// </summary>
    public void DetermineDirection(Vector3 toTarget, GameObject clarice)
    {
        Debug.Log(toTarget);
        if (xPos)
        {
            if (toTarget.x > 0)
            {
                direction = Direction.Front;
            }
            else
            {
                direction = Direction.Back;
            }
        }
        else if (yPos)
        {
            if (toTarget.y > 0)
            {
                direction = Direction.Top;
            }
            else
            {
                direction = Direction.Bottom;
            }
        }
        else if (Mathf.Abs(toTarget.x) > Mathf.Abs(toTarget.y))
        {
            if (toTarget.x > 0)
            {
                direction = Direction.Front;
            }
            else
            {
                direction = Direction.Back;
            }
        }
        else if (Mathf.Abs(toTarget.x) < Mathf.Abs(toTarget.y))
        {
            if (toTarget.y > 0)
            {//cima
                direction = Direction.Top;
            }
            else
            {//baixo
                direction = Direction.Bottom;
            }
        }
        DetermineJump(clarice.transform.position);
    }

    public void DetermineJump(Vector3 position)
    {
        switch (direction)
        {
            case Direction.Front:
                Debug.Log("front");
                // Front lands 1 unit left of the collider's left edge, level with its centre, so a
                // bounds.min.x of 4 gives an x of 3. The vertical cases use 0.75 instead.
                newDestination.x = boxCollider2D.bounds.min.x - 1f;
                newDestination.y = boxCollider2D.bounds.center.y;
                // These angles go both to the animator's direction float and to CheckSpriteSide.
                directAnim = 360;
                break;
            case Direction.Back:
                Debug.Log("back");
                newDestination.x = boxCollider2D.bounds.max.x + 1f;
                newDestination.y = boxCollider2D.bounds.center.y;
                directAnim = 180;
                break;
            case Direction.Top:
            Debug.Log("top "+boxCollider2D.bounds.min.y);
                newDestination.y = boxCollider2D.bounds.min.y - 0.75f;
                newDestination.x = boxCollider2D.bounds.center.x;
                directAnim = 90;
                break;
            case Direction.Bottom:
                Debug.Log("bottom " + boxCollider2D.bounds.max.y);
                newDestination.y = boxCollider2D.bounds.max.y + 0.75f;
                newDestination.x = boxCollider2D.bounds.center.x;
                directAnim = 270;
                break;
        }
        // MakeJump reads the landing point from destinationPos, so it must be written before that
        // call.
        destinationPos.position = newDestination;
        Debug.Log(clariceController.anim.GetFloat("direction"));
        MakeJump();
    }

    void MakeJump()
    {
        // Player input stays blocked until WaitingEndOfPath finishes, and that coroutine only
        // starts from EndJump.
        GameMaster.Instance.events.CanMovePlayer(false);
        targetPlayer.transform.position = destinationPos.position;
        targetPlayer.GetComponent<TargetMover_Touch>().UpdatePosition(destinationPos.position);
        // Raises the AI's onSearchPath callback so that a path toward the moved target is
        // requested.
        destinationSetterClarice.ai.onSearchPath.Invoke();
        
        clariceController.CheckSpriteSide(directAnim);
        clariceController.anim.SetFloat("direction", directAnim);
        clariceController.anim.SetTrigger("jump");
        clariceController.audioScript.PlayEffect(4);
        // Lets AILerp_Modify follow the path for the jump. WaitingEndOfPath sets this back to
        // false.
        lerp_ModifyClarice.canMove = true;
    }

    IEnumerator WaitingEndOfPath()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        // Reapplies the sprite side and direction every frame until the AI reports the end of the
        // path. It then also waits out the PousoJump state on animator layer 1.
        while (!destinationSetterClarice.ai.reachedEndOfPath)
        {
            clariceController.CheckSpriteSide(directAnim);
            clariceController.anim.SetFloat("direction", directAnim);
            Debug.Log(clariceController.anim.GetFloat("direction"));
            yield return wait;
        }
        Debug.Log("end");
        while(clariceController.anim.GetCurrentAnimatorStateInfo(1).IsName("PousoJump"))
        {
            yield return wait;
        }
        lerp_ModifyClarice.canMove = false;
        GameMaster.Instance.events.CanMovePlayer(true);
    }

    public void EndJump() 
    {
        clariceController.anim.SetTrigger("endJump");
        StartCoroutine(WaitingEndOfPath());
    }
}
