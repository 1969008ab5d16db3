/*
 * Plays random bursts of the "ativa" trigger on the listed animators, driven by GameMaster's
 * Resume event. After maxTime seconds it fires one random animator per call until qnt runs out,
 * then resets the timer and draws a new burst size.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneAnimator : MonoBehaviour
{
    public List<Animator> animators;
    public int qntMaxAnim;
    private int randomAnim;
    private int qnt;

    [SerializeField]
    private float maxTime;
    private float timer;

    private void OnEnable()
    {
        GameMaster.Instance.Resume += Resume; 
        timer = 0;
    }

    private void OnDisable()
    {
        if (GameMaster.Instance)
            GameMaster.Instance.Resume -= Resume;
    }


    private void Start()
    {
        qnt = Random.Range(1, 4);
    }

    void Resume()
    {
        if (animators.Count > 0)
        {
            if (timer < maxTime)
            {
                timer += Time.deltaTime;
            }
            else
            {
                if (qnt > 0)
                {
                    randomAnim = Random.Range(0, animators.Count);
                    animators[randomAnim].SetTrigger("ativa");

                    qnt--;
                }
                else
                {
                    timer = 0;
                    // Integer Random.Range excludes its max, so bursts hold 1 to qntMaxAnim
                    // triggers; the first burst, drawn in Start, holds 1 to 3.
                    qnt = Random.Range(1, qntMaxAnim + 1);
                }
            }




        }
    }
}
