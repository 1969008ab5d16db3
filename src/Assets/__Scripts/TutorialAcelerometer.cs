/*
 * Shows an accelerometer hint bubble at intervals until the player tilts past the limits or the
 * hint has repeated enough. Resume is subscribed to GameMaster's Resume event while this component
 * is enabled, so the timer advances on each Resume call.
 */
using UnityEngine;

public class TutorialAcelerometer : MonoBehaviour
{
    BalaoTip balaoTip;
    public float maxTime;
    public int repeat;
    float timer;
    float repeated;

    public Sprite imgAcel;

    public InputAccelerometer inputAccelerometer_obj;

    // Start is called before the first frame update
    void Start()
    {       
        balaoTip = GameMaster.Instance.playerTimo.GetComponentInChildren<PlayerController>().balaoTip;
    }

    void OnEnable()
    {
        timer = 0;//resetando o timer
        // Subscribing in OnEnable and unsubscribing in OnDisable keeps one handler per enabled
        // period.
        GameMaster.Instance.Resume += new GameMaster.OnResume(Resume);
    }

    void OnDisable() {
        if (GameMaster.Instance != null)
        {
            GameMaster.Instance.Resume -= new GameMaster.OnResume(Resume);
        }
    }

    void Resume()
    {
        // repeated starts at 0, so with <= the hint appears repeat + 1 times; a repeat of 2 gives
        // three hints.
        if(repeated <= repeat)/*Repetição do tutorial de movimento de acell*/
        {
            if (timer < maxTime)
            {
                timer += Time.deltaTime;
            }
            else
            {
                balaoTip.dontActiveAnim = true;/*para não dar conflitos com outros balões de outras instruções*/
                ActvPensamento();
                timer = 0;
                repeated++;
            }
        }
        else
        {
            enabled = false;
        }
        
        // Tilting outside minRotation to maxRotation disables the component, which unsubscribes it
        // in OnDisable.
        if(inputAccelerometer_obj.tilt.x > inputAccelerometer_obj.maxRotation || inputAccelerometer_obj.tilt.x < inputAccelerometer_obj.minRotation)
        {
            enabled = false;
        }
       
    }

    public void ActvPensamento()
    {
        balaoTip.img = imgAcel;
        balaoTip.forPlayer = true;
        balaoTip.enabled = true;
    }

}
