/*
 * Simulates a rival jumper. FixedUpdate copies the player Bouncee's height and velocity until the
 * Bouncee's currentExtraBounce exceeds 1.1; after that the bot runs its own vertical motion from
 * velY. An upward speed of 23 starts a flight whose strength comes from a random accuracy roll in
 * CurrentBounce. Timer then shows BoostBarBot and keeps the flight going for a set time. When that
 * bar crosses its threshold, CheckImpulse leads to Impulse, which rolls boostPercentage to boost
 * or miss.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Bot : Singleton<Bot>
{
    [Header("Internal References")][Space]
    public Transform trans;
    public Rigidbody body;
    public Animator animator;
    public GameObject character;
    
    [Header("External References")][Space]
    public GameManager gameManager;
    public UpgradeManager upgradeManager;
    public Bouncer bouncer;
    public BoostBarBot boostBarBot;

    [Header("Attributes")][Space]
    public float trampolineForce = 1.3f;
    public int currentBouncePercentage;
    public float luckPercentage;
    public float extraBoostPower;
    public float currentExtraBounce = 1.0f;
    public float flyMultiplier = 1f;
    public float originalFlyMultiplier = 1f;
    public float time;
    public float boostDuration = 0.8f;
    public bool flying;
    public bool isDoingBoost;
    public bool generateFakeRecord = true;
    public bool canDoBoost = true;
    public bool cameraAux = true;
    public List <string> animationsNames;
    public int previousAnimation;
    public int boostPercentage;
    WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
    
    [Header("Privates")][Space]
    bool inContact;
    public bool flew;
    public float currentHeight;
    public float velY;
    public float acelY = -0.5f;
    public float boostMultiplier = 1f;
    public float amanda;
    public float flyingVel;
    public int internalBoostCount;
    Tweener tweenerBoost, tweenerVel;
    public AccuracyBounce accuracyBounce;
    public int goodPercentage, greatPercentage;

    void Start()
    {
        luckPercentage = upgradeManager.currentLuckPercentage;
    }

    void FixedUpdate()
    {
        // Unless a boost tween is acting on the rigidbody, velocity is set directly from velY
        // times boostMultiplier on every physics step.
        if (isDoingBoost == false)
        {
            body.velocity = new Vector3(0, velY * boostMultiplier, 0);
        }
        
        // While the player's extra bounce is 1.1 or less, the bot mirrors the player's height at a
        // fixed x and z.
        if (Singleton<Bouncee>.Instance.currentExtraBounce <= 1.1f)
        {
            trans.position = new Vector3(-2.4f, Singleton<Bouncee>.Instance.trans.position.y, 40);
            velY = Singleton<Bouncee>.Instance.velY;
        }
        else
        {
            if (inContact)
            {
                // The contact force is divided by 1 - |x/4|, so it grows away from the centre. At
                // a local x of -2 it doubles.
                velY += (trampolineForce * currentExtraBounce) / (1 - Mathf.Abs(trans.localPosition.x / 4));
            }
            else if (flying)
            {
                velY = flyingVel;
            }
            else
            {
                velY += acelY;
            }
        }
            
        // Downward speed is capped at 14.
        if (velY <= -14)
        {
            velY = -14;
        }

        if (velY >= 23 && flew == false && Singleton<Bouncee>.Instance.currentExtraBounce > 1.1f)
        {
            flew = true;
            flying = true;
            StartFly();
        }

        if (velY < 0)
        {
            animator.SetBool("Falling", true);
        }
        else 
        {
            // Keeps the highest whole-unit height reached since the flight began; the int cast
            // truncates it.
            if (flew && (int)trans.localPosition.y > currentHeight)
            {
                currentHeight = (int)trans.localPosition.y;
            }
            animator.SetBool("Falling", false);
        }
    }

    public void CurrentBounce ()
    {
        float aux = Random.value;
        float percentage = 0;

        // One roll picks the tier. At or under goodPercentage% gives Good, otherwise at or under
        // greatPercentage% gives Great, otherwise Perfect. The thresholds are cumulative: with
        // good 30 and great 80, the odds are about 30%, 50% and 20%.
        if (aux <= (goodPercentage * 0.01f))
        {
            percentage = Random.Range (0.5f, 0.81f);
            accuracyBounce = AccuracyBounce.Good;
        }
        else if (aux <= (greatPercentage * 0.01f))
        {
            percentage = Random.Range (0.8f, 0.91f);
            accuracyBounce = AccuracyBounce.Great;
        }
        else if (aux <= 1)
        {
            percentage = 1;
            accuracyBounce = AccuracyBounce.Perfect;
        }

        if (accuracyBounce == AccuracyBounce.Perfect && Singleton<Bouncee>.Instance.accuracyBounce == AccuracyBounce.Perfect)
        {
            if (upgradeManager.unlockedBoost == 2)
            {
                Random.Range (1, 1.05f);
            }
        }
        
        // A Perfect roll with a bounce multiplier of 1 gives 1.8.
        currentExtraBounce = (1.8f) * percentage * upgradeManager.currentBounceMultiplier;
    }

    public void StartFly ()
    {
        CurrentBounce();
        
        flying = true;
        flew = true;
        // The roll sets both speed and duration. For example, 1.8 gives an upward speed of 27 for
        // 1.8 s of flight.
        originalFlyMultiplier = flyMultiplier = currentExtraBounce;
        flyingVel = 15 * flyMultiplier;
        time = flyMultiplier;
        StartCoroutine (Timer ());
    }

    public IEnumerator Timer ()
    {
        // Waits 0.2 s after showing the bot bar before starting its loop. It then counts time down
        // each frame; when time runs out, FixedUpdate goes back to applying acelY.
        boostBarBot.Show(0.2f);
        yield return new WaitForSeconds(0.2f);
        boostBarBot.Holding();
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return waitForEndOfFrame;
        }
        flying = false;
    }
    
    public void CheckImpulse ()
    {
        // Refuses while an attempt is pending, before the game or the first flight has started,
        // and while falling off the trampoline. Falling while on the trampoline is allowed.
        if (!canDoBoost || !gameManager.gameStarted || !flew || (velY < 0 && !inContact)) return;

        canDoBoost = false;
        Impulse();
    }
    
    public void Impulse()
    {
        // The success chance is boostPercentage percent, which the player's own releases raise or
        // lower.
        if (Random.value <= (boostPercentage * 0.01f))
        {
            boostBarBot.Boost ();
            print("ACERTEEI");
            internalBoostCount++;
            
            tweenerBoost.Kill (false);
            tweenerVel.Kill (false);
            
            float newBoostMultiplier = 0;
            
            isDoingBoost = true;
            int aux = 0;
            // Rerolls until the index differs from previousAnimation, so the same trigger doesn't
            // play twice in a row.
            do
            {
                aux = Random.Range (0, animationsNames.Count);
            }while (aux == previousAnimation);
            previousAnimation = aux;
            animator.SetTrigger (animationsNames[aux]);
            if (flying)
            {
                // The multiplier grows by 0.1 per boost: the third boost, with boostMultiplier 1
                // and an upgrade multiplier of 1, gives 1.3.
                newBoostMultiplier = (boostMultiplier + (internalBoostCount * 0.1f)) * upgradeManager.currentBoostMultiplier;
                
                acelY = 0;
                // For 0.2 s, acelY eases from 0 back to -0.5 while each update pulls the velocity
                // toward itself scaled by 1 + newBoostMultiplier. isDoingBoost keeps FixedUpdate
                // from overwriting the velocity until this finishes.
                tweenerVel = DOTween.To (()=> acelY, t => acelY = t, -0.5f, 0.2f).OnUpdate (delegate
                {
                    body.velocity = Vector3.Lerp (body.velocity, body.velocity + (body.velocity * newBoostMultiplier), 1 * Time.deltaTime);
                }).OnComplete (delegate
                {
                    isDoingBoost = false;
                });

                tweenerBoost = DOTween.To (()=> boostMultiplier, t => boostMultiplier = t, 1, 0.01f).SetDelay (boostDuration);
            }
            else
            {
                newBoostMultiplier = (boostMultiplier + (internalBoostCount * 0.1f)) * upgradeManager.currentBoostMultiplier;
                
                acelY = 0;
                tweenerVel = DOTween.To (()=> acelY, t => acelY = t, -0.5f, 0.2f).OnUpdate (delegate
                {
                    body.velocity = Vector3.Lerp (body.velocity, body.velocity + (body.velocity * newBoostMultiplier), 1 * Time.deltaTime);
                }).OnComplete (delegate
                {
                    isDoingBoost = false;
                });

                tweenerBoost = DOTween.To (()=> boostMultiplier, t => boostMultiplier = t, 1, 0.01f).SetDelay (boostDuration);
            }

            canDoBoost = true;
        }
        else
        {
            print ("ERREI");
            boostBarBot.MissBoost ();
            // Stays false after a miss until BoostBarBot.MissBoost finishes its reset.
            canDoBoost = false;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Trampoline"))
        {
            inContact = true;
            animator.SetBool("Contact", true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Trampoline"))
        {
            inContact = false;
            animator.SetBool("Contact", false);
            // Leaving the trampoline snaps the height to 1.41 and launches upward at 19.8,
            // replacing whatever the contact force added.
            trans.position = new Vector3(trans.position.x, 1.41f, trans.position.z);
            velY = 19.8f;
        }
    }

    public void ResetBot()
    {
        // Clearing flew lets the velocity-23 check in FixedUpdate start a new flight.
        flew = false;
        flying = false;
        flyMultiplier = 1;
        originalFlyMultiplier = 1;
        time = 0;
        isDoingBoost = false;
        trans.localPosition = new Vector3(-3.71f, 9.15f, 35);
    }
}
