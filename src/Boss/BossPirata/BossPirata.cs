/*
 * The pirate boss, which fires cannonballs at four positions and takes damage when a ball is
 * returned into it. Index ladoAtirar 0 to 2 fires from the left cannon and 3 to 4 from the right.
 * It indexes posMarca, where a warning mark appears, and posTiro, where the ball flies. The
 * opening shots come from StartBattle and AtiraTiroEstatua, which pick a side from the statue
 * levers. After start is set, each shot goes through Idle, a wait, and a random side in Atk. Balls
 * and marks are pooled in lists and reused when inactive.
 */
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class BossPirata : BossClass
{
    [SerializeField] private int ladoAtirar;
    /// <summary>
    /// Pooled cannonballs. A ball is free when inactive, and BolaTiro deactivates it when its
    /// flight ends.
    /// </summary>
    [SerializeField] private List<GameObject> bolasList = new List<GameObject>(0);
    private List<GameObject> marcaList = new List<GameObject>(0);
    public GameObject bolaCanhao;
    public GameObject marcaTiro;
    public List<Transform> posTiro = new List<Transform>();
    public List<Transform> posMarca = new List<Transform>();
    public Transform canhaoEsquerdo;
    public Transform canhaoDireito;
    [SerializeField] private GameObject prefebBolaCanhao;
    [SerializeField] private GameObject prefebMarcaTiro;
    /// <summary>
    /// The side of the last random shot. Starting at -1 lets any side be chosen first.
    /// </summary>
    private int oldLadoAtirar = -1;
    public GameObject medalhaoChave;
    private BoxCollider2D boxCollider;
    public List<BossPirataTrigger> pirataTrigger;
    public List<Alavanca_BossPirata> alavanca_Boss;
    /// <summary>
    /// Gates IdleState so each ball's outcome is handled once. It is set when a ball is fired and
    /// cleared after the outcome animation.
    /// </summary>
    public bool shotFire = true;
    public DesequilibraPlayerPirata desequilibraPlayer;
    public float timeWaitBetweenShots;
    public bool acertouTiro;
    public bool start;
    public List<Animator> fumacas;

    protected override void Awake()
    {
        base.Awake();
        boxCollider = GetComponent<BoxCollider2D>();
        desequilibraPlayer = GetComponent<DesequilibraPlayerPirata>();
    }
    protected override void StartState()
    {
        
        // Starts with shotFire already true, so StartState does nothing until shotFire is set
        // false.
        if (!shotFire)
        {
            shotFire = true;
            StartCoroutine(StartBattle());
        }
    }

    IEnumerator StartBattle()
    {
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName("idle_costas"))
        {
            yield return new WaitForEndOfFrame();
        }
        // The side comes from the lever whose statue still lacks its object: 1 for the left lever
        // by name, otherwise 4. When more than one matches, the last one in the list wins.
        for (int i = 0; i < alavanca_Boss.Count; i++)
        {
            if (!alavanca_Boss[i].estatuaMove.GetComponent<CadeadoClass>().hasPlacedObject)
            {
                if (alavanca_Boss[i].name == "Alavanca_pirata_Esquerda")
                {
                    ladoAtirar = 1;
                }
                else
                {
                    ladoAtirar = 4;
                }
            }
        }
        Tiro();
    }

    IEnumerator AtiraTiroEstatua()
    {
        // Waits until BolaTiro clears bolaCanhao, which happens when the ball either lands or hits
        // the boss.
        while (bolaCanhao != null)
        {
            yield return new WaitForEndOfFrame();
        }

        if (bolaCanhao == null && shotFire && acertouTiro)
        {
            anim.SetTrigger("acertouTiro");
        }
        yield return new WaitForSeconds(1);
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName("idle_costas"))
        {
            yield return new WaitForEndOfFrame();
        }
        // Aims at the statue that has its object, by lever and its next point. The left lever
        // fires at 1 when point is 0, otherwise at 3. The right lever fires at 4 when point is 0,
        // otherwise at 2.
        for (int i = 0; i < alavanca_Boss.Count; i++)
        {
            if (alavanca_Boss[i].estatuaMove.GetComponent<CadeadoClass>().hasPlacedObject)
            {
                if (alavanca_Boss[i].name == "Alavanca_pirata_Esquerda")
                {
                    if (alavanca_Boss[i].point == 0)
                    {
                        ladoAtirar = 1;
                    }
                    else
                    {
                        ladoAtirar = 3;
                    }
                }
                else
                {
                    if (alavanca_Boss[i].point == 0)
                    {
                        ladoAtirar = 4;
                    }
                    else
                    {
                        ladoAtirar = 2;
                    }
                }
            }
        }

        // From here on each shot returns to Idle instead of repeating this statue shot.
        start = true;
        Tiro();
    }

    public void Tiro()
    {
        // Sides 0 to 2 play the left preparation animation and 3 to 4 the right.
        if (ladoAtirar < 3)
        {
            anim.SetTrigger("preparaEsquerdo");
        }
        else
        {
            anim.SetTrigger("preparaDireito");
        }
    }



    public void PreparaTiro()
    {
        Vector3 pos = Vector3.zero;
        // Clamps larger values to 4, so the switch always sets a cannon position.
        if (ladoAtirar >= 4)
        {
            ladoAtirar = 4;
        }
        switch (ladoAtirar)
        {
            case 0:
                pos = canhaoEsquerdo.position;
                break;
            case 1:
                pos = canhaoEsquerdo.position;
                break;
            case 2:
                pos = canhaoEsquerdo.position;
                break;
            case 3:
                pos = canhaoDireito.position;
                break;
            case 4:
                pos = canhaoDireito.position;
                break;
        }

        // Takes the first inactive pooled ball. If none is free and bolaCanhao is null, a new one
        // is instantiated below.
        if (bolasList.Count > 0)
        {
            for (int i = 0; i < bolasList.Count; i++)
            {
                if (!bolasList[i].activeSelf)
                {
                    bolaCanhao = bolasList[i];
                    break;
                }
            }
        } 
        
        if (bolaCanhao == null)
        {
            bolaCanhao = Instantiate(prefebBolaCanhao, pos, Quaternion.identity);
            bolasList.Add(bolaCanhao);
            bolaCanhao.GetComponent<BolaTiro>().bossPirata = this;
            bolaCanhao.SetActive(false);
        }
        else
        {
            bolaCanhao.SetActive(false);
            bolaCanhao.transform.position = pos;
        }
        StartCoroutine(PutMarkOnPosition());

    }
    
    IEnumerator PutMarkOnPosition()
    {
        // Reuses the first inactive mark. If none is inactive, the previously assigned marcaTiro
        // is moved instead.
        if (marcaList.Count > 0)
        {
            for (int i = 0; i < marcaList.Count; i++)
            {
                if (!marcaList[i].activeSelf)
                {
                    marcaTiro = marcaList[i];
                    break;
                }
            }

            marcaTiro.transform.position = posMarca[ladoAtirar].position;
        }
        else
        {
            marcaTiro = Instantiate(prefebMarcaTiro, posMarca[ladoAtirar].position, Quaternion.identity);
            marcaList.Add(marcaTiro);
        }

        marcaTiro.SetActive(true);
        // The mark animation runs at half, normal, then double speed. Each phase lasts speed / 2
        // seconds, so the warning totals speed seconds before the ball fires.
        marcaTiro.GetComponent<Animator>().speed = .5f;
        yield return new WaitForSeconds(speed / 2);
        marcaTiro.GetComponent<Animator>().speed = 1f;
        yield return new WaitForSeconds(speed / 2);
        marcaTiro.GetComponent<Animator>().speed = 2f;

        if (ladoAtirar < 3)
        {
            anim.SetTrigger("tiroEsquerdo");
        }
        else
        {
            anim.SetTrigger("tiroDireito");
        }

        shotFire = true;
        bolaCanhao.SetActive(true);

        bolaCanhao.GetComponent<BolaTiro>().MoveDirection(posTiro[ladoAtirar].gameObject);
        // Resets the side to 0 so AtkState will roll a new one.
        ladoAtirar = 0;
        if (start)
        {
            stateAtual = StateBoss.Idle;
        }
        else
        {
            StartCoroutine(AtiraTiroEstatua());
        }

    }
    
    protected override void IdleState()
    { 
        // Runs once per shot. It waits for the ball to clear, then plays hit or damage depending
        // on acertouTiro, and clearing shotFire prevents a repeat. On damage a random smoke
        // animator is triggered.
        if (bolaCanhao == null && shotFire)
        {
            for (int i = 0; i < pirataTrigger.Count; i++)
            {
                if (!pirataTrigger[i].startBattle)
                {
                    pirataTrigger[i].startBattle = true;
                }
            }

            if (acertouTiro)
            {
                anim.SetTrigger("acertouTiro");
            }
            else
            {
                print("tomou dano");
                int rand = Random.Range(0, fumacas.Count);
                fumacas[rand].SetTrigger("ativa");
                anim.SetTrigger("dano");
            }
            shotFire = false;
            StartCoroutine(WaitToShoot());
        }
    }

    IEnumerator WaitToShoot()
    {
        yield return new WaitForSeconds(timeWaitBetweenShots);
        stateAtual = StateBoss.Atk;
    }

    protected override void AtkState()
    {
        if (ladoAtirar <= 0)
        {
            // Integer range 1 to 40 in four blocks of 10, so each side has a 25% chance. For
            // example, 27 gives side 3.
            int rand1 = Random.Range(1, 41);

            if (rand1 >= 1 && rand1 <= 10)
            {
                ladoAtirar = 1;
            }
            else if (rand1 >= 11 && rand1 <= 20)
            {
                ladoAtirar = 2;
            }
            else if (rand1 >= 21 && rand1 <= 30)
            {
                ladoAtirar = 3;
            }
            else if (rand1 >= 31 && rand1 <= 40)
            {
                ladoAtirar = 4;
            }

            // A roll that repeats the last side is dropped and set to 0, so the next call rolls
            // again. Two shots in a row never use the same side.
            if (ladoAtirar != oldLadoAtirar)
            {
                Tiro();
                oldLadoAtirar = ladoAtirar;
            }
            else
            {
                ladoAtirar = 0;
            }
        }
    }

    protected override void HitState()
    {
        // Switching to Null first keeps this from starting the coroutines again on later updates.
        stateAtual = StateBoss.Null;
        if (health <= 0)
        {
            StartCoroutine(Death());
        }
        else
        {
            StartCoroutine(TakeHit());
        }
    }

    IEnumerator TakeHit()
    {
        // Returns to Idle only after the animator is back in idle_costas.
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName("idle_costas"))
        {
            yield return new WaitForEndOfFrame();
        }

        stateAtual = StateBoss.Idle;
    }
    
    public override void Hit()
    {
        print("hit");
        // Called by a returned BolaTiro. One health is lost per hit, and HitState decides between
        // a hit and death.
        health--;
        stateAtual = StateBoss.Hit;
    }

    IEnumerator Death()
    {
        // Waits for the length of the clip named "death". If no clip has that name, the wait is 0
        // seconds.
        AnimationClip[] clips = anim.runtimeAnimatorController.animationClips;
        float clipTime = 0;
        foreach (var c in clips)
        {

            if (c.name == "death")
            {
                clipTime = c.length;
            }
        }

        for (int i = 0; i < fumacas.Count; i++)
        {
            fumacas[i].SetTrigger("loop");
        }
        anim.SetTrigger("desaparece");
        yield return new WaitForSeconds(clipTime);
        stateAtual = StateBoss.Dead;
        
    }
    protected override void DeadState()
    {
        // Hides the boss and enables the key medallion that the fight rewards.
        gameObject.SetActive(false);
        medalhaoChave.SetActive(true);
        medalhaoChave.GetComponent<ChaveLivro>().enabled = true;

    }
}
