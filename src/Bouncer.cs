/*
 * A player-held trampoline charge. StartCharging begins filling a circle. FixedUpdate grows its
 * scale, turns it from red to green and converts it into extraBouncePower. Bounce hands that power
 * and a percentage to Bouncee and plays a press-and-rebound tween. A charge held until the 1.35 s
 * move tween finishes calls CancelCharge and counts as a miss, and so does a bounce that ends
 * without a launch. Three or more misses show the tutorial hint.
 */
using UnityEngine;
using DG.Tweening;

public class Bouncer : Singleton<Bouncer>
{
    [Header("Internal References")]
    [Space]
    public Transform trans;
    public Transform circleFillTransform;
    public Material circleFillMaterial;
    public Rigidbody body;
    public Animator animator;

    public Color redColor;
    public Color greenColor;
    public Color blinkColor;

    [Header("External References")]
    [Space]
    public GameManager gameManager;
    public UpgradeManager upgradeManager;
    public SkinnedMeshRenderer trampolineRenderer;
    public Bouncee bouncee;

    [Header("Attributes")]
    [Space]
    public bool charging;
    public float bouncePowerMultiplier = 1;
    public int missTimes;

    [Header("Privates")]
    [Space]
    bool bouncing;
    bool circleBlinking;
    float circleScale;
    float extraBouncePower = 1;
    Color circleColor;
    Tweener chargeTween;
    Tweener bounceTween;

    public Bot bot;

    void Start()
    {
        bouncePowerMultiplier = upgradeManager.currentBounceMultiplier;
    }

    void FixedUpdate()
    {
        if (!bouncing)
        {
            // When idle, the trampoline eases 45% per step toward a rest height taken from the
            // renderer's bounds.
            trans.localPosition = Vector3.Lerp(trans.localPosition, new Vector3(-2f, -trampolineRenderer.bounds.extents.y / 1.2f + 1f, 0), .45f);
        }

        if (charging)
        {
            // The scale grows about 1.083 per second, so a full circle takes about 0.92 s of
            // charging, inside the 1.35 s limit.
            float increment = Time.deltaTime * (100 / 120f);
            circleScale += increment * 1.3f;
            

            if (circleScale > 1)
            {
                circleScale = 1;

                // The blink tween starts only once per charge, on the first step the scale hits 1.
                if (!circleBlinking)
                {
                    DOTween.To(() => circleColor, t => circleColor = t, blinkColor, .7f).SetEase(Library.Instance.luckyBlinkCurve);
                }

                circleBlinking = true;
                 
            }
        }

        // Example: a full circle with a multiplier of 1 gives 1.8.
        extraBouncePower = circleScale * 1.8f * bouncePowerMultiplier;
        // While blinking, the tweened colour is kept and not recomputed.
        circleColor = circleBlinking ? circleColor : Color.Lerp(redColor, greenColor, circleScale);
        circleFillTransform.localScale = new Vector3(circleScale, circleScale, 1);
        circleFillMaterial.SetColor("_Color", circleColor);
    }

    public void StartCharging()
    {
        // A new charge is ignored until the previous bounce or cancel has finished.
        if (bouncing) { return; }

        charging = true;
        bouncing = true;
        circleBlinking = false;
        animator.SetBool("Charging", true);

        chargeTween.Kill();
        bounceTween.Kill();

        chargeTween = trans.DOLocalMoveY(.2f, 1.35f).SetEase(Ease.Linear).OnComplete(() =>
         {
             CancelCharge();
         });
    }

    public void CancelCharge()
    {
        charging = false;
        bouncing = false;
        animator.SetBool("Charging", false);

        chargeTween.Kill();
        bounceTween.Kill();

        extraBouncePower = 1;

        DOTween.To(() => circleScale, t => circleScale = t, 0, .2f);
        missTimes++;
        if (missTimes > 2)
        {
            Singleton<TutorialManager>.Instance.ShowHint();
        }
        Singleton<AccuracyManager>.Instance.ShowMiss();
    }

    public void Bounce()
    {
        if (!charging) { return; }

        charging = false;
        animator.SetBool("Charging", false);
        animator.SetTrigger("Bounce");

        chargeTween.Kill();
        bounceTween.Kill();


        // Presses down 0.4 over 0.15 s, then springs to 0.9. Only after both steps does it check
        // for a missed launch and allow charging again.
        bounceTween = (trans.DOLocalMoveY(trans.localPosition.y - .4f, .15f).SetEase(Ease.OutQuad).OnComplete
            (()
            =>
            {
                bounceTween = (trans.DOLocalMoveY(.9f, .15f).SetEase(Ease.OutBack).OnComplete
                (() =>
                {
                    if (!bouncee.flew)
                    {
                        bouncee.currentExtraBounce = 1;
                        bouncee.currentBouncePercentage = 0;
                        bot.currentBouncePercentage = 0;
                        bot.currentExtraBounce = 0;
                        bot.flew = false;
                        missTimes++;
                        if (missTimes > 2)
                        {
                            Singleton<TutorialManager>.Instance.ShowHint();
                        }
                        Singleton<AccuracyManager>.Instance.ShowMiss();
                    }
                    bouncing = false;
                })
                );
            }
            )
        );

        // Weak releases are raised to 1.1. With a multiplier of 1, any scale below about 0.556
        // lands here.
        if (extraBouncePower < 1)
        {
            extraBouncePower = 1.1f;
        }

        bouncee.currentExtraBounce = extraBouncePower;
        // Example: a scale of 0.85 gives 85, which StartFly grades as Great.
        bouncee.currentBouncePercentage = (int)(circleScale * 100);

        extraBouncePower = 1;
        DOTween.To(() => circleScale, t => circleScale = t, 0, .2f);
    }
}
