/*
 * Runs a tutorial as a coroutine that checks game and bounce state every frame. It freezes
 * Time.timeScale while a hold prompt is shown and resumes it once the bouncer starts charging. A
 * miss before the bouncee has flown restarts the coroutine from the beginning. StopGameForBoost
 * slows time to a stop to teach the boost. Every UI tween uses SetUpdate(true), so it keeps
 * animating while timeScale is 0.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

#pragma warning disable CS0108

public class TutorialManager : Singleton<TutorialManager>
{
    public RectTransform thumbIconTrans, releaseTextTrans, missTextTransform;
    public TextMeshProUGUI holdReleaseShadow, holdReleaseText;
    public CanvasGroup tutorialGroup, holdGroup, missTextGroup, heightInGameGroup, holdReleaseGroup;
    public CanvasGroup thumbIcon;
    public GameManager gameManager;
    public Camera mainCamera;
    public Image bounceTriggerImage;
    public Bouncer bouncer;
    public Bouncee bouncee;
    public Coroutine flowCoroutine;
    private Coroutine boostTutorialCoroutine;
    public bool stopedGameForBoost, canJump;
    public Tweener holdTween, comboTextTweener;
    /// <summary>
    /// One cached instance is reused by every wait loop instead of a new one being created on each
    /// frame.
    /// </summary>
    private WaitForEndOfFrame WaitForEndOfFrame = new WaitForEndOfFrame();
        
    public void StartTutorialFlow()
    {
        heightInGameGroup.alpha = 0f;

        flowCoroutine = StartCoroutine( TutorialFlow() );
    }

    private IEnumerator TutorialFlow()
    {
        while ( !Singleton<GameManager>.Instance.gameStarted )
        {
            yield return WaitForEndOfFrame;
        }

        // Taps on the trigger image are ignored until the prompt is up and every finger has lifted
        // (it is re-enabled below). This stops a touch left over from starting the game from
        // counting.
        bounceTriggerImage.raycastTarget = false;

        yield return new WaitForSeconds( 0.2f );

        // Waits out any negative velY, then any positive velY. The prompt therefore appears when
        // velY stops being positive, at the top of the bounce.
        while ( bouncee.velY < 0 )
        {
            yield return WaitForEndOfFrame;   
        }
        
        while ( bouncee.velY > 0 )
        {
            yield return WaitForEndOfFrame;    
        }

        ShowHighOutline();

        while ( Input.touchCount > 0 )
        {
            yield return WaitForEndOfFrame;
        }
        
        bounceTriggerImage.raycastTarget = true;

        while ( !bouncer.charging )
        {
            yield return WaitForEndOfFrame;
        }
        
        HideHighOutline();

        while ( !bouncee.flew )
        {
            if ( bouncer.missTimes > 0 )
            {
                bouncer.missTimes = 0;
                bouncee.currentExtraBounce = 1f;
                holdGroup.DOFade( 0f, 0.2f ).SetUpdate( true );
                holdTween.Kill();
                releaseTextTrans.DOScale( 1f, 0.1f ).SetUpdate( true );
                StopCoroutine( flowCoroutine );
                flowCoroutine = StartCoroutine( TutorialFlow() );
                yield return null;
            }
            else
            {
                yield return WaitForEndOfFrame;
            }
        }

        HideTutorial();
        
        yield return WaitForEndOfFrame;
    }
    
    public void ShowHighOutline()
    {
        tutorialGroup.gameObject.SetActive( true );
        tutorialGroup.DOFade( 1, 0.2f ).SetUpdate( true );
        holdGroup.DOFade( 1, 0.2f ).SetUpdate( true );
        HoldTween();
        // Time freezes only after the tweens have started. Their SetUpdate(true) lets the fade and
        // pulse play while the game is paused.
        Time.timeScale = 0f;
    }

    public void HideHighOutline()
    {
        holdTween.Kill();
        // Killing the pulse can leave the icon at any scale between 0.9 and 1.1, so it is eased
        // back to 1.
        thumbIconTrans.DOScale( 1f, 0.1f ).SetUpdate( true );
        
        Time.timeScale = 1f;
    }

    public void HideTutorial()
    {
        holdGroup.DOFade( 0f, 0.2f ).SetUpdate( true );
        tutorialGroup.DOFade( 0, 0.1f ).SetUpdate( true );

        heightInGameGroup.DOFade( 1f, 0.2f ).SetUpdate( true );

        Time.timeScale = 1f;
    }

    public void ShowHint()
    {
        tutorialGroup.gameObject.SetActive( true );
        tutorialGroup.DOFade( 1, 0.5f ).SetUpdate( true );
    }

    public void HideHint()
    {
        // Only the hint deactivates the group after fading. ShowHint and ShowHighOutline
        // reactivate it before fading in.
        tutorialGroup.DOFade( 0, 0.2f ).SetUpdate( true ).OnComplete( ( ) => tutorialGroup.gameObject.SetActive( false ) );
    }
    
    public void StopGameForBoost()
    {
        stopedGameForBoost = true;

        // The first boost shows the combo boost tutorial text, and later boosts show the short tap
        // prompt. The text is written to both the label and its shadow.
        if ( Singleton<BoostBar>.Instance.boostCount == 1 )
        {
            Singleton<BoostBar>.Instance.tapText.text = Singleton<BoostBar>.Instance.tapShadowText.text =
                LocalizationManager.GetTranslation( "Combo Boost Tutorial" );
        }
        else
        {
            Singleton<BoostBar>.Instance.tapText.text = Singleton<BoostBar>.Instance.tapShadowText.text =
                LocalizationManager.GetTranslation( "Tap" );
        }
            
        // Slow Game
        DOTween.To( () => Time.timeScale, t => Time.timeScale = t, 0, 0.01f ).SetEase( Ease.InOutSine ).SetDelay( 0.8f ).OnComplete( () =>
            {
                // Runs once time has reached 0, after 0.8 s of scaled delay plus the 0.01 s ramp.
                // Only then does the boost button start taking taps.
                gameManager.screenBoostButton.raycastTarget = true;
                holdGroup.DOFade( 1, 0.2f ).SetUpdate( true );
                
                Singleton<BoostBar>.Instance.Show( 0.2f );

                if ( !Singleton<BoostBar>.Instance.isHolding )
                {
                    Singleton<BoostBar>.Instance.Holding();
                }

                holdReleaseGroup.DOFade( 1f, 0.2f).SetUpdate( true );
            }
        );
    }

    public void HoldTween()
    {
        // One grow, shrink, grow pulse of 1.5 s in total; each step is kept in holdTween in turn,
        // so Kill stops the chain in whichever step it is.
        holdTween = thumbIconTrans.DOScale( 1.1f, 0.5f ).SetUpdate( true ).OnComplete( () =>
            {
                holdTween = thumbIconTrans.DOScale( 0.9f, 0.5f ).SetUpdate( true ).OnComplete( () =>
                {
                    holdTween = thumbIconTrans.DOScale( 1.1f, 0.5f ).SetUpdate( true );
                });
            }
        );
    }
}
