/*
 * Drives the character's vertical motion by writing its own velocity to the rigidbody each physics
 * step: trampoline push while in contact, a fixed speed while flying, and gravity otherwise. A
 * launch starts once a bounce drives velY to 23 or more with an extra bounce above 1.1. StartFly
 * then grades the bounce or rolls for luck, sets the flight speed, and starts Timer, which ends
 * the flight after flyMultiplier seconds. Bouncer must set currentExtraBounce and
 * currentBouncePercentage before the launch test runs. Impulse handles boost taps, and
 * ResetBouncee puts the character back at the start for the next round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Bouncee : Singleton<Bouncee>
{
    [Header("Internal References")]
    [Space]
    public Transform trans;
    public Rigidbody body;
    public Animator animator;

    [Header("External References")]
    [Space]
    public GameManager gameManager;
    public UpgradeManager upgradeManager;
    public AccuracyManager accuracyManager;
    public Bouncer bouncer;
    public CameraFollow cameraFollow;
    public TMPro.TextMeshProUGUI heightText;
    public TMPro.TextMeshProUGUI heightShadowText;
    public BoostBar boostBar;

    public Bot bot;
    public int currentBouncePercentage;
    public float luckPercentage;

    [Header("Attributes")]
    [Space]
    public float trampolineForce = 1.3f;
    /// <summary>
    /// Set by Bouncer on each release. The launch test needs it above 1.1.
    /// </summary>
    public float currentExtraBounce = 1;
    public float flyMultiplier = 1;
    public float originalFlyMultiplier = 1;
    public float extraBoostPower;
    /// <summary>
    /// Seconds of flight left. Timer counts it down and clears flying when it reaches zero.
    /// </summary>
    public float time;
    public float boostDuration = .8f;
    /// <summary>
    /// True only while the timed flight lasts. flew stays true from launch until ResetBouncee.
    /// </summary>
    public bool flying;
    public bool isDoingBoost;
    public bool generateFakeRecord = true;
    public bool cameraAux = true;

    public float acelY = -.5f;
    public float boostMultiplier = 1f;

    public List<string> animationsNames;
    public int previousAnimation;
    public bool choosingSkin;

    [Header("Privates")]
    [Space]
    private bool inContact;
    /// <summary>
    /// Marks that a launch happened this round. It gates height tracking, the highscore and the
    /// single launch.
    /// </summary>
    public bool flew;
    public float currentHeight;
    public float velY;
    public float flyingVel;
    /// <summary>
    /// Each boost adds 0.1 to the multiplier of every later boost.
    /// </summary>
    public int internalBoostCount;

    Tweener tweenerBoost;
    Tweener tweenerVel;

    private WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
    public AccuracyBounce accuracyBounce;
    public bool inSkinMenu;

    void Start()
    {
        luckPercentage = upgradeManager.currentLuckPercentage;
    }

    void FixedUpdate()
    {
        Vector3 viewPos = cameraFollow.cameraa.WorldToViewportPoint(trans.position);

        // Crossing 2500 units once moves the fake records into the 2500 to 8000 band and places
        // them again. Nothing in this class sets the flag back.
        if (trans.position.y > 2500 && generateFakeRecord)
        {
            Singleton<FakeRecordsGenerator>.Instance.ResetFakeRecords();
            Singleton<FakeRecordsGenerator>.Instance.minValue = 2500;
            Singleton<FakeRecordsGenerator>.Instance.maxValue = 8000;
            Singleton<FakeRecordsGenerator>.Instance.StartGenerator();
            generateFakeRecord = false;
        }

        // While a boost tween runs, its OnUpdate steers the velocity, so the direct write is
        // skipped.
        if (isDoingBoost)
        {
        }
        else
        {
            //motion
            body.velocity = new Vector3(0, velY * boostMultiplier, 0);
        }

        if (inContact)
        {
            // The push grows with distance from the trampoline centre. At x = 0 the divisor is 1;
            // at x = 2 it is 0.5, which doubles the push. The divisor stays positive only while
            // |x| < 4.
            velY += trampolineForce * currentExtraBounce / (1 - Mathf.Abs((trans.localPosition.x) / 4));
        }
        else if (flying)
        {
            velY = flyingVel;
        }
        else
        {
            velY += acelY;
        }

        // Caps the fall speed at 14 units per second.
        if (velY <= -14)
        {
            velY = -14;
        }

        // velY builds up during contact, so this test is usually met before the trampoline is
        // left. Bounces that Bouncer raised to exactly 1.1 fail the strict > 1.1 and never launch.
        if (velY >= 23 && !flew && currentExtraBounce > 1.1f)
        {
            // The camera offset is captured before camera follow switches to fast mode.
            cameraFollow.cameraDifference = cameraFollow.trans.position - trans.position;
            Enum.GameState = GameState.Flying;
            flew = true;
            flying = true;
            cameraFollow.faster = true;
            Singleton<SoundManager>.Instance.Play("jump");
            Singleton<AnalyticsManager>.Instance?.FireAnalyticsEvent("BounceeLaunched", null, new Dictionary<string, object> { { "Accuracy", currentBouncePercentage } }, currentBouncePercentage);
            PlayerPrefs.SetInt("FirstBounce", 1);
            gameManager.RaiseBalloons();
            StartFly();
            bot.CurrentBounce();
        }
        else if (trans.localPosition.y < 1 && !flying)
        {
            cameraFollow.faster = false;
        }

        if (velY < 0)
        {
            // Descending after a launch ends the run: the boost bar hides, the height is
            // registered while the state is not InHighscore, and the camera stops following.
            if(flew && !inContact)
            {
                boostBar.Hide(0.2f);
                if (Enum.GameState != GameState.InHighscore)
                {
                    gameManager.RegisterHighscore(currentHeight);
                }

                if (!cameraFollow.stopFollow)
                {
                    cameraFollow.stopFollow = true;
                }
            }

            if (!choosingSkin)
            {
                animator.SetBool("Falling", true);
            }
        }
        else
        {
            if (flew)
            {
                // Stores the peak as a whole number of units. The label shows it with the
                // localized word "Meters".
                if ((int)trans.localPosition.y > currentHeight)
                {
                    currentHeight = (int)trans.localPosition.y;
                }

                heightText.text = heightShadowText.text = currentHeight + " " + I2.Loc.LocalizationManager.GetTranslation("Meters");

                // The ambience fades only when its volume is exactly 0.2 and it is playing.
                if (currentHeight >= 1200 && Singleton<SoundManager>.Instance.ambience.isPlaying && Singleton<SoundManager>.Instance.ambience.volume == .2f)
                {
                    Singleton<SoundManager>.Instance.ambience.DOFade(0, 2);
                }
            }

            animator.SetBool("Falling", false);
        }
    }

    public void StartFly()
    {
        gameManager.DisableButtonScreen();
        bouncer.circleFillTransform.localScale = Vector3.zero;
        Singleton<TutorialManager>.Instance.HideHint();
        bouncer.missTimes = 0;
        // Flight strength starts from how hard the trampoline released.
        originalFlyMultiplier = flyMultiplier = currentExtraBounce;

        // Random.Range(0, 100) on ints yields 0 to 99, so a luckPercentage of 15 succeeds 15 times
        // in 100. Luck also needs unlockedBoost above 1.
        if (Random.Range(0, 100) < luckPercentage && upgradeManager.unlockedBoost > 1)
        {
            //lucky
            originalFlyMultiplier = flyMultiplier *= 1.1f;
            accuracyManager.ShowLucky();
            Singleton<SoundManager>.Instance.Play("lucky");
            accuracyBounce = AccuracyBounce.Perfect;

            // A lucky roll counts as Perfect. It applies Perfect's changes to the bot's odds but
            // is not written to PlayerPrefs.
            if (bot.goodPercentage > 0)
            {
                bot.goodPercentage -= 5;
            }

            if (bot.greatPercentage > 10)
            {
                bot.greatPercentage -= 5;
            }
        }
        else
        {
            //accuracy
            if (currentBouncePercentage < 80)
            {
                accuracyManager.ShowGood();
                accuracyBounce = AccuracyBounce.Good;

                if (bot.goodPercentage < 20)
                {
                    bot.goodPercentage += 5;
                }

                if (bot.greatPercentage < 40)
                {
                    bot.greatPercentage += 5;
                }
            }
            else if (currentBouncePercentage < 100)
            {
                accuracyManager.ShowGreat();
                Singleton<SoundManager>.Instance.Play("great");
                accuracyBounce = AccuracyBounce.Great;

                if (bot.goodPercentage > 0)
                {
                    bot.goodPercentage -= 5;
                }

                if (bot.greatPercentage < 40)
                {
                    bot.greatPercentage += 5;
                }
            }
            else
            {
                accuracyManager.ShowPerfect();
                Singleton<SoundManager>.Instance.Play("perfect");
                accuracyBounce = AccuracyBounce.Perfect;

                if (bot.goodPercentage > 0)
                {
                    bot.goodPercentage -= 5;
                }

                if (bot.greatPercentage > 10)
                {
                    bot.greatPercentage -= 5;
                }
            }

            if (bot.goodPercentage < 0)
            {
                bot.goodPercentage = 0;
            }

            PlayerPrefs.SetInt("GreatPercentage", bot.greatPercentage);
            PlayerPrefs.SetInt("GoodPercentage", bot.goodPercentage);
        }

        // Example: a multiplier of 1.8 gives a flight speed of 27 for 1.8 s of countdown, which
        // starts after Timer's 0.2 s delay.
        flyingVel = 15 * flyMultiplier;
        time = flyMultiplier;

        // With only the first boost unlocked, the tutorial takes over and Timer is not started
        // here.
        if (upgradeManager.unlockedBoost == 1)
        {
            gameManager.screenBoostButton.raycastTarget = false;
            Singleton<TutorialManager>.Instance.StopGameForBoost();
        }
        else
        {
            StartCoroutine(Timer());
        }
    }

    public IEnumerator Timer()
    {
        boostBar.Show(0.2f);
        WaitForSeconds waitTime = new WaitForSeconds(.2f);
        yield return waitTime;
        boostBar.Holding();

        // Counts down in real frame time after the boost bar shows. Clearing flying hands the
        // motion back to gravity in FixedUpdate.
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return waitForEndOfFrame;
        }

        flying = false;
    }

    public void Impulse(float boostValue)
    {
        internalBoostCount++;
        // Killing the previous tweens keeps overlapping boosts from fighting over acelY and
        // boostMultiplier.
        tweenerBoost.Kill();
        tweenerVel.Kill();

        float newBoostMultiplier = 0f;
        isDoingBoost = true;

        int rand = 0;
        Singleton<SoundManager>.Instance.Play("boost");

        // Each boost raises the pitch by 0.05 until it reaches 1.5.
        if(Singleton<SoundManager>.Instance.pitch.pitch < 1.5f)
        {
            Singleton<SoundManager>.Instance.pitch.pitch += .05f;
        }

        // Rerolls until a different animation comes up. This needs at least two names in the list,
        // or the loop cannot end.
        do
        {
            rand = Random.Range(0, animationsNames.Count);
        } while (rand == previousAnimation);

        previousAnimation = rand;
        animator.SetTrigger(animationsNames[rand]);
        if (flying)
        {
            // Example: boostMultiplier 1, three boosts and an upgrade of 1.5 give (1 + 0.3) × 1.5
            // = 1.95.
            newBoostMultiplier = (boostMultiplier + internalBoostCount * .1f) * upgradeManager.currentBoostMultiplier;
            acelY = 0;
            // acelY returns from 0 to -0.5 over 0.2 s. Meanwhile each update moves the velocity
            // toward (1 + multiplier) times itself, and completion clears isDoingBoost so
            // FixedUpdate writes the velocity again.
            tweenerVel = DOTween.To(() => acelY, t => acelY = t, -.5f, .2f).OnUpdate(() =>
            {
                body.velocity = Vector3.Lerp(body.velocity, body.velocity + body.velocity * newBoostMultiplier, 1.2f * Time.deltaTime);
            }
            ).OnComplete(() =>
             {
                 isDoingBoost = false;
             }
            );

            // After boostDuration seconds, the multiplier snaps back to 1 within 0.01 s.
            tweenerBoost = DOTween.To(() => boostMultiplier, t => boostMultiplier = t, 1, .01f).SetDelay(boostDuration);
        }
        else
        {
            newBoostMultiplier = (boostMultiplier + internalBoostCount * .1f) * upgradeManager.currentBoostMultiplier;
            acelY = 0;
            tweenerVel = DOTween.To(() => acelY, t => acelY = t, -.5f, .2f).OnUpdate(() =>
            {
                body.velocity = Vector3.Lerp(body.velocity, body.velocity + body.velocity * newBoostMultiplier, 1.2f * Time.deltaTime);
            }
             ).OnComplete(() =>
             {
                 isDoingBoost = false;
             });

            tweenerBoost = DOTween.To(() => boostMultiplier, t => boostMultiplier = t, 1, .01f).SetDelay(boostDuration);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Trampoline"))
        {
            inContact = true;
            animator.SetBool("Contact", true);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Trampoline"))
        {
            inContact = false;
            animator.SetBool("Contact", false);
            // Leaving the trampoline snaps the height to 1.41 and replaces velY with 19.8,
            // whatever built up during contact. If a launch happened, the next step overwrites it
            // with flyingVel.
            trans.position = new Vector3(trans.position.x, 1.41f, trans.position.z);
            velY = 19.8f;
        }
    }

    public void ResetBouncee()
    {
        flew = false;
        flying = false;
        flyMultiplier = 1;
        originalFlyMultiplier = 1;
        time = 0;
        isDoingBoost = false;
        trans.localPosition = new Vector3(0, 9.15f, 0);
        heightText.text = heightShadowText.text = " ";
    }
}
