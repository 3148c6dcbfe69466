/*
 * Chooses, shows and saves the character skins for the two on-screen characters (bouncee and
 * bouncer) and the bot, and runs the skins menu and the new-skin reward screen. Setup reads the
 * saved indices from PlayerPrefs, loads the skin list through saveScriptable, sorts it by
 * visualIndex and applies the models. Every index here points into that sorted list. A Skin
 * chooses its mesh and material by position in skinsMesh and skinsMaterial. While the menu is
 * open, currentSkinIndex is the skin being browsed. Only SelectSkin saves it, and SkinsMenuClose
 * reloads the saved value, so browsing alone never changes the equipped skin.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class SkinManager : Singleton<SkinManager> {
    /// <summary>
    /// Looked up by each Skin's materialIndex, not by its position in skins.
    /// </summary>
    public List<Material> skinsMaterial = new List<Material>();
    /// <summary>
    /// Looked up by each Skin's meshIndex, so several skins can share one mesh with different
    /// materials.
    /// </summary>
    public List<Mesh> skinsMesh = new List<Mesh>();
    /// <summary>
    /// Animator trigger names. One is picked at random for the unlocked-character showcase.
    /// </summary>
    public List<string> animationNames = new List<string>();

    [Space]
    [Header("External References")]
    public Bouncer bouncer;
    public Bouncee bouncee;
    public Bot bot;
    public CameraFollow cameraFollow;
    public Library library;
    public SkinnedMeshRenderer bounceeSkinnedMeshRenderer, botSkinnedMeshRenderer, bouncerSkinnedMeshRenderer, characterUnlockedSkinnedMeshRenderer;
    public Animator characterUnlockedAnimator;
    public GameObject characterUnlockedGO;
    public GameManager gameManager;
    public SaveScriptable saveScriptable;
   
    [Space]
    [Header("Bouncee")]
    public GameObject bounceeFatGuy;
    public Animator bounceeFatGuyAnimator;
    public GameObject bounceeSlimGuy;
    public Animator bounceeSlimGuyAnimator;
    public GameObject bounceeCharacterSkin;
    public Animator bounceeCharacterSkinAnimator;

    [Space]
    [Header("Bouncer")]
    public GameObject bouncerFatGuy;
    public Animator bouncerFatGuyAnimator;
    public GameObject bouncerSlimGuy;
    public Animator bouncerSlimGuyAnimator;
    public GameObject bouncerCharacterSkin;
    public Animator bouncerCharacterSkinAnimator;
   
    [Space]
    [Header("Menu Skin UI")]
    public CanvasGroup menuSkinsGroup;
    public CanvasGroup menuGroup;
    public GameObject arrowLeftGo, arrowRightGo;
    public Image  selectButtonImage;
    public RectTransform arrowLeftTrans, arrowRightTrans;
    public TextMeshProUGUI skinNameText, skinNameTextShadow, selectButtonTextShadow, selectButtonText;
   
    [Space]
    [Header("Skin Results")]
    public Image fade;
    public CanvasGroup buttonsGroup, skinsGroup;
    public TextMeshProUGUI newSkinTextShaddow, newSkinText, nameSkinTextShadow, nameSkinText;
    public RectTransform newSkinTrans, backButtonTrans, selectButtonTrans;

    [Space]
    [Header("Attributes")]
    public int unlockedSkinsQuantity;
    public List<Skin> skins = new List<Skin>();
    public Skin currentSkin;
    public Skin currentSkinBouncer, currentSkinShowing;

    /// <summary>
    /// Both index the sorted skins list. Positions 0 and 1 are special: they use the dedicated slim
    /// and fat models instead of the shared character-skin mesh.
    /// </summary>
    public int currentSkinIndex, bouncerSkinIndex;

    public Material lockedSkinMaterial;

    /// <summary>
    /// Reset only in Setup, so UnlockSkin grants at most one skin per Setup call.
    /// </summary>
    public bool unlockedNewSkin;

    void Awake() 
    {
        Setup();
    }

    public void Setup()
    {
        // Cleared before anything else, so this Setup call can grant a new unlock once.
        unlockedNewSkin = false;

        //SkinSetup
        if (PlayerPrefs.HasKey("UnlockedSkinsQuantity")) unlockedSkinsQuantity = PlayerPrefs.GetInt("UnlockedSkinsQuantity");
        else 
        {
               // First run: two skins start unlocked, the player uses index 0 and the bouncer uses
               // index 1, so the two never match.
               unlockedSkinsQuantity = 2;
               PlayerPrefs.SetInt("UnlockedSkinsQuantity", unlockedSkinsQuantity);
        }

        if (PlayerPrefs.HasKey("CurrentSkinIndex")) currentSkinIndex = PlayerPrefs.GetInt("CurrentSkinIndex");
        else 
        {
               currentSkinIndex = 0;
               PlayerPrefs.SetInt("CurrentSkinIndex", currentSkinIndex);
        }

        if (PlayerPrefs.HasKey("BouncerSkinIndex")) bouncerSkinIndex = PlayerPrefs.GetInt("BouncerSkinIndex");
        else 
        {
               bouncerSkinIndex = 1;
               PlayerPrefs.SetInt("BouncerSkinIndex", bouncerSkinIndex);
        }


        // Runs after the PlayerPrefs reads and before the sort, so the sort sees whatever order
        // and visualIndex values the load produced.
        saveScriptable.Load(this);

        // The saved indices point into this sorted order. UnlockSkin writes visualIndex equal to
        // the unlock position so the order stays stable across sessions.
        skins = skins.OrderBy(e => e.visualIndex).ToList();

        print(skins.Count);

        // Cached Skin references. VerifySkin's bouncer branch and the close and select paths read
        // currentSkinBouncer rather than re-indexing.
        currentSkin = skins[currentSkinIndex];
        currentSkinBouncer = skins[bouncerSkinIndex];

        // VerifySkin must run after the references above are set, because its bouncer branch reads
        // currentSkinBouncer.
        VerifySkin();
        BotSkin();
    }

    /// <summary>
    /// Turns on exactly one of the three bouncee models and one of the three bouncer models, then
    /// points each character's animator at the active one. Index 0 picks the slim model, 1 the fat
    /// model, and any other index the shared character-skin model with its mesh and material
    /// swapped in. Each disabled model's animator is turned off too. Only the character-skin path
    /// sets a mesh or material, because the slim and fat models keep their own.
    /// </summary>
    public void VerifySkin()
    {
        //Bouncee...................
        if (currentSkinIndex == 0 || currentSkinIndex == 1) 
        {
            bounceeCharacterSkin.SetActive(false);
            bounceeCharacterSkinAnimator.enabled = false;

            if (currentSkinIndex == 0) 
            {
                bounceeSlimGuy.SetActive(true);
                bounceeSlimGuyAnimator.enabled = true;

                bounceeFatGuy.SetActive(false);
                bounceeFatGuyAnimator.enabled = false;
                // The character's animator field is swapped so later SetBool and SetTrigger calls
                // reach the visible model.
                bouncee.animator = bounceeSlimGuyAnimator;
            }
            else 
            {
                print("é 1111");
                bounceeFatGuy.SetActive(true);
                bounceeFatGuyAnimator.enabled = true;

                bounceeSlimGuy.SetActive(false);
                bounceeSlimGuyAnimator.enabled = false;
                bouncee.animator = bounceeFatGuyAnimator;
            }
        }
        else 
        {
            bounceeCharacterSkin.SetActive(true);
            bounceeCharacterSkinAnimator.enabled = true;

            bounceeFatGuy.SetActive(false);
            bounceeFatGuyAnimator.enabled = false;

            bounceeSlimGuy.SetActive(false);
            bounceeSlimGuyAnimator.enabled = false;

            bouncee.animator = bounceeCharacterSkinAnimator;

            // Example: for a skin whose meshIndex is 3 and materialIndex is 5, the renderer gets
            // skinsMesh[3] and skinsMaterial[5].
            bounceeSkinnedMeshRenderer.sharedMesh = skinsMesh[skins[currentSkinIndex].meshIndex];
            bounceeSkinnedMeshRenderer.material = skinsMaterial[skins[currentSkinIndex].materialIndex];
        }

        //............................

        //Bouncer...................
        if (bouncerSkinIndex == 0 || bouncerSkinIndex == 1) 
        {
            bouncerCharacterSkin.SetActive(false);
            bouncerCharacterSkinAnimator.enabled = false;

            if (bouncerSkinIndex == 0) 
            {
                bouncerSlimGuy.SetActive(true);
                bouncerSlimGuyAnimator.enabled = true;

                bouncerFatGuy.SetActive(false);
                bouncerFatGuyAnimator.enabled = false;
                bouncer.animator = bouncerSlimGuyAnimator;
            }
            else 
            {
                bouncerFatGuy.SetActive(true);
                bouncerFatGuyAnimator.enabled = true;

                bouncerSlimGuy.SetActive(false);
                bouncerSlimGuyAnimator.enabled = false;
                bouncer.animator = bouncerFatGuyAnimator;
            }
        }
        else 
        {
            bouncerCharacterSkin.SetActive(true);
            bouncerCharacterSkinAnimator.enabled = true;

            bouncerFatGuy.SetActive(false);
            bouncerFatGuyAnimator.enabled = false;

            bouncerSlimGuy.SetActive(false);
            bouncerSlimGuyAnimator.enabled = false;

            bouncer.animator = bouncerCharacterSkinAnimator;

            // Uses the cached currentSkinBouncer instead of skins[bouncerSkinIndex]. The two agree
            // after Setup and after BouncerSkin.
            bouncerSkinnedMeshRenderer.sharedMesh = skinsMesh[currentSkinBouncer.meshIndex];
            bouncerSkinnedMeshRenderer.material = skinsMaterial[currentSkinBouncer.materialIndex];
        }

        //............................

    }
    /// <summary>
    /// Preview version of VerifySkin for the bouncee only, used while browsing. It switches models
    /// and mesh but never the material, so the locked material or skin material chosen by
    /// CurrentSkinShowing stays in place.
    /// </summary>
    public void VerifyPreviewSkin()
    {
        //Bouncee...................
        if (currentSkinIndex == 0 || currentSkinIndex == 1) 
        {
            if (currentSkinIndex == 0) 
            {
                bounceeCharacterSkin.SetActive(false);
                bounceeCharacterSkinAnimator.enabled = false;

                bounceeFatGuy.SetActive(false);
                bounceeFatGuyAnimator.enabled = false;

                bounceeSlimGuy.SetActive(true);
                bounceeSlimGuyAnimator.enabled = true;
                bouncee.animator = bounceeSlimGuyAnimator;
            }
            else 
            {

                bounceeCharacterSkin.SetActive(false);
                bounceeCharacterSkinAnimator.enabled = false;

                bounceeFatGuy.SetActive(true);
                bounceeFatGuyAnimator.enabled = true;

                bounceeSlimGuy.SetActive(false);
                bounceeSlimGuyAnimator.enabled = false;

                bouncee.animator = bounceeFatGuyAnimator;
            }
        }
        else 
        {
            bounceeCharacterSkin.SetActive(true);
            bounceeCharacterSkinAnimator.enabled = true;

            bounceeFatGuy.SetActive(false);
            bounceeFatGuyAnimator.enabled = false;

            bounceeSlimGuy.SetActive(false);
            bounceeSlimGuyAnimator.enabled = false;

            bouncee.animator = bounceeCharacterSkinAnimator;

            bounceeSkinnedMeshRenderer.sharedMesh = skinsMesh[skins[currentSkinIndex].meshIndex];
        }

        //............................

    }

    /// <summary>
    /// Enters the skins menu. It freezes the bouncee and bot in place at a fixed spot and hides the
    /// bouncer. It also tilts the camera to 20 degrees with a field of view of 40. The main menu
    /// fades out before the skins menu fades in.
    /// </summary>
    public void SkinsMenuOpen() 
    {
        Enum.GameState = GameState.InSkinsMenu;

        // Browsing starts from the equipped skin. currentSkinIndex still holds its saved value
        // here.
        currentSkinShowing = currentSkin;

        Singleton<SoundManager>.Instance.Play("upgrade");

        bouncee.choosingSkin = true;
        bouncee.animator.SetBool("ChoosingSkin",bouncee.choosingSkin);
        bouncee.animator.SetTrigger("Idle");

        CurrentSkinShowing();

        menuSkinsGroup.blocksRaycasts = true;
        bouncer.gameObject.SetActive(false);

        bouncee.trans.position = new Vector2(0, 0.7f);
        bot.trans.position = new Vector2(0, 0.7f);

        // FreezeAll keeps the physics from moving the characters during the preview.
        // SkinsMenuClose goes back to FreezeRotation.
        bouncee.body.constraints = RigidbodyConstraints.FreezeAll;
        bot.body.constraints = RigidbodyConstraints.FreezeAll;

        cameraFollow.trans.DOLocalRotate(new Vector3(20, 0, 0), 0.3f);
        cameraFollow.cameraa.DOFieldOfView(40, 0.3f);

        menuGroup.DOFade(0, 0.1f).OnComplete(() => 
        {
            menuSkinsGroup.DOFade(1, 0.2f);
        });
    }

    public void SkinsMenuClose() 
    {
        // The same back button serves the new-skin reward screen. In that state it only closes the
        // reward UI and leaves the menu state alone.
        if (Enum.GameState == GameState.InHighscore) 
        {
            Singleton<SoundManager>.Instance.Play("backButton");

            CloseUnlockedSkinUI();
            return;
        }

        Enum.GameState = GameState.Interval;

        Singleton<SoundManager>.Instance.Play("backButton");

        // Throws away the browsed index by reloading the saved ones, so leaving without SelectSkin
        // keeps the old skin.
        currentSkinIndex = PlayerPrefs.GetInt("CurrentSkinIndex");
        bouncerSkinIndex = PlayerPrefs.GetInt(("BouncerSkinIndex"));

        // Puts back the equipped mesh and material, since browsing may have left the locked
        // material or another mesh on the bouncee.
        bounceeSkinnedMeshRenderer.sharedMesh = skinsMesh[currentSkin.meshIndex];
        bounceeSkinnedMeshRenderer.material = skinsMaterial[currentSkin.materialIndex];

        bouncerSkinnedMeshRenderer.sharedMesh = skinsMesh[currentSkinBouncer.meshIndex];
        bouncerSkinnedMeshRenderer.material = skinsMaterial[currentSkinBouncer.materialIndex];

        menuSkinsGroup.blocksRaycasts = false;

        bouncer.gameObject.SetActive(true);

        bouncee.body.constraints = RigidbodyConstraints.FreezeRotation;
        bot.body.constraints = RigidbodyConstraints.FreezeRotation;

        cameraFollow.trans.DOLocalRotate(new Vector3(9.4f, 0, 0), 0.3f);
        cameraFollow.cameraa.DOFieldOfView(cameraFollow.originalFieldOfView, 0.3f);

        menuSkinsGroup.DOFade(0, 0.1f).OnComplete(() => 
        {
            menuGroup.DOFade(1, 0.2f).OnComplete(() => 
            {
                // The game state becomes InMenu only after both fades finish. Until then it stays
                // Interval.
                Enum.GameState = GameState.InMenu;
            });
        });
        
        //..................................

        currentSkinShowing = currentSkin;
        // Model choice follows the restored indices. The bouncer, hidden while browsing, is active
        // again before this runs.
        VerifySkin();

        bouncee.choosingSkin = false;
        bouncee.animator.SetBool("ChoosingSkin",bouncee.choosingSkin);
    }

    /// <summary>
    /// Steps the browsed skin by one in the direction named by the side string. Other strings are
    /// ignored. Stepping stops at both ends of the list, so an arrow press at an edge does nothing.
    /// </summary>
    public void ChangeSkin(string side) 
    {
        // Arrow scales are reset before each press so the squash tween always starts from the same
        // size. The left arrow keeps its mirrored -1 x scale.
        arrowLeftTrans.localScale = new Vector3(-1,1,1);
        arrowRightTrans.localScale = Vector3.one;

        switch(side) 
        {
            case "Left":
                if (currentSkinIndex > 0) 
                {
                    Singleton<SoundManager>.Instance.Play("arrowLeft");
                    // Negative x keeps the left arrow mirrored while it shrinks to 0.9.
                    arrowLeftTrans.DOScale(new Vector2(-0.9f,0.9f),0.2f).SetEase(library.bouncerCurve);
                    currentSkinIndex --;
                   currentSkinShowing = skins[currentSkinIndex];

                   CurrentSkinShowing();
                }
                break;

            case "Right":
                if (currentSkinIndex < skins.Count - 1) 
                {
                    Singleton<SoundManager>.Instance.Play("arrowRight");
                    arrowRightTrans.DOScale(new Vector2(0.9f,0.9f),0.2f).SetEase(library.bouncerCurve);
                    currentSkinIndex ++;
                   currentSkinShowing = skins[currentSkinIndex];

                   CurrentSkinShowing();
                }
            break;
        }
    }

    /// <summary>
    /// Refreshes the preview for the browsed index. It hides the arrow at a list end, shows the
    /// translated name, and sets the bouncee material and Select button opacity by lock state. It
    /// then switches the model and replays the idle pose.
    /// </summary>
    public void CurrentSkinShowing() 
    {
        //SetArrowActive
        arrowLeftGo.SetActive(true);
        arrowRightGo.SetActive(true);

        // At index 0 only the left arrow hides, and at the last index only the right.
        if (currentSkinIndex == 0) arrowLeftGo.SetActive(false);
        else if (currentSkinIndex == skins.Count - 1) arrowRightGo.SetActive(false);
        else 
        {
            arrowLeftGo.SetActive(true);
            arrowRightGo.SetActive(true);
        }

        //Se Liga na num boneco
        skinNameText.text = skinNameTextShadow.text = LocalizationManager.GetTranslation(skins[currentSkinIndex].skinName);

        // A locked value of 0 means locked. UnlockSkin writes 1 to unlock.
        if (skins[currentSkinIndex].locked == 0) 
        {
            //Locked
            bounceeSkinnedMeshRenderer.material = lockedSkinMaterial;
            // The Select button is dimmed to 40% opacity for a locked skin. SelectSkin also
            // returns early for that skin.
            selectButtonText.alpha = selectButtonTextShadow.alpha = 0.4f;
            selectButtonImage.color = new Color(selectButtonImage.color.r, selectButtonImage.color.g, selectButtonImage.color.b, 0.4f);
        }
        else 
        {
            //Unlocked
            bounceeSkinnedMeshRenderer.material = skinsMaterial[skins[currentSkinIndex].materialIndex];
            selectButtonText.alpha = selectButtonTextShadow.alpha = 1;
            selectButtonImage.color = new Color(selectButtonImage.color.r, selectButtonImage.color.g, selectButtonImage.color.b, 1);
        }

        // Run after the material is set, since VerifyPreviewSkin changes only the model and mesh.
        VerifyPreviewSkin();

        bouncee.choosingSkin = true;
        bouncee.animator.SetBool("ChoosingSkin",bouncee.choosingSkin);
        bouncee.animator.SetTrigger("Idle");
    }

    /// <summary>
    /// Confirms a skin. On the reward screen it equips the newest unlock, which sits at position
    /// unlockedSkinsQuantity - 1. It saves that skin and closes the reward screen after a button
    /// squash. In the menu it rejects locked skins and saves only when the choice changed, then
    /// closes the menu.
    /// </summary>
    public void SelectSkin() 
    {
        if (Enum.GameState == GameState.InHighscore) 
        {
            Singleton<SoundManager>.Instance.Play("selectButton");
            // Example: with 4 unlocked skins the newest unlock is at position 3, and that becomes
            // the saved current skin.
            currentSkinIndex = unlockedSkinsQuantity - 1;
            currentSkin = skins[currentSkinIndex];

            PlayerPrefs.SetInt("CurrentSkinIndex", currentSkinIndex);

            characterUnlockedAnimator.SetTrigger("SuperMan");

            bounceeSkinnedMeshRenderer.sharedMesh = skinsMesh[currentSkin.meshIndex];
            bounceeSkinnedMeshRenderer.material = skinsMaterial[currentSkin.materialIndex];

            // The bouncer renderer is set before BouncerSkin picks a new bouncer skin below. The
            // new choice is saved, and later VerifySkin calls apply it.
            bouncerSkinnedMeshRenderer.sharedMesh = skinsMesh[currentSkinBouncer.meshIndex];
            bouncerSkinnedMeshRenderer.material = skinsMaterial[currentSkinBouncer.materialIndex];

            menuSkinsGroup.blocksRaycasts = false;
            skinsGroup.blocksRaycasts = false;

            selectButtonTrans.DOScale(new Vector3(0.9f,0.9f,1),0.25f).SetEase(library.bouncerCurve).OnComplete(() => 
            {
                CloseUnlockedSkinUI();
            });

             // A new bouncer skin is picked so it cannot match the newly equipped player skin.
             BouncerSkin();

            Singleton<AnalyticsManager>.Instance?.FireAnalyticsEvent("SelectedSkin", null, new Dictionary<string,object> { { "Name", currentSkin.skinName } });
             return;
        }
        
        // Returning here leaves the menu open. Nothing is saved and no sound plays.
        if (skins[currentSkinIndex].locked == 0) return;
        if (currentSkinIndex != PlayerPrefs.GetInt("CurrentSkinIndex")) 
        {
            currentSkin = skins[currentSkinIndex];

            // currentSkin must be set before VerifySkin and BouncerSkin, which read the current
            // index and skin.
            VerifySkin();
            BouncerSkin();

            PlayerPrefs.SetInt("CurrentSkinIndex", currentSkinIndex);

             Singleton<AnalyticsManager>.Instance?.FireAnalyticsEvent("SelectedSkin", null, new Dictionary<string,object> { { "Name", currentSkin.skinName } });
        }

        SkinsMenuClose();
        Singleton<SoundManager>.Instance.Play("selectButton");
    }

    /// <summary>
    /// Picks a random unlocked skin for the bouncer that differs from the player's, then saves it.
    /// Random.Range with integers excludes the upper bound, so draws fall in 0 to
    /// unlockedSkinsQuantity - 1. The loop ends only when a draw lands on some unlocked index other
    /// than currentSkinIndex.
    /// </summary>
    public void BouncerSkin() 
    {
        bouncerSkinIndex = Random.Range(0, unlockedSkinsQuantity);

        do {
            bouncerSkinIndex = Random.Range(0, unlockedSkinsQuantity);
        } while (bouncerSkinIndex == currentSkinIndex);

        currentSkinBouncer = skins[bouncerSkinIndex];

        PlayerPrefs.SetInt("BouncerSkinIndex", bouncerSkinIndex);
    }
    
    /// <summary>
    /// Gives the bot a random skin. It prefers locked ones so the bot shows skins the player has
    /// not yet earned.
    /// </summary>
    public void BotSkin() 
    {
        int randomValue;

        if (unlockedSkinsQuantity == skins.Count) 
        {
            print("All Skins are Unlocked, Bot choose anyone");
            
            randomValue = Random.Range(0, skins.Count);
        }
        else 
        {
            //Choose a Locked Skin to bot
            randomValue = Random.Range(unlockedSkinsQuantity, skins.Count);
        }

        botSkinnedMeshRenderer.sharedMesh = skinsMesh[skins[randomValue].meshIndex];
        botSkinnedMeshRenderer.material = skinsMaterial[skins[randomValue].materialIndex];
    }

    /// <summary>
    /// Unlocks the next skin in order, the one at position unlockedSkinsQuantity. It runs at most
    /// once per Setup call and only while locked skins remain. The new count goes to PlayerPrefs
    /// and the skin list is saved through saveScriptable.
    /// </summary>
    public void UnlockSkin() 
    {
        if (unlockedSkinsQuantity < skins.Count && unlockedNewSkin == false) 
        {
            print("+1");

            unlockedNewSkin = true;
            // Example: with 2 unlocked of 10, skins[2] is unlocked and given visualIndex 2, and
            // the count becomes 3. The skin stays at position 2 after the next sort.
            skins[unlockedSkinsQuantity].locked = 1;
            skins[unlockedSkinsQuantity].visualIndex = unlockedSkinsQuantity;
            unlockedSkinsQuantity ++;
            PlayerPrefs.SetInt("UnlockedSkinsQuantity", unlockedSkinsQuantity);
            saveScriptable.Save(this);
        }
    }

    /// <summary>
    /// Plays the new-skin reward sequence for the latest unlock at position unlockedSkinsQuantity -
    /// 1, so it is meant to follow UnlockSkin. Name and model are set at once. The banner, name
    /// fade, showcase character and buttons then appear in a chain of tweens. Input is allowed only
    /// at the end, once the buttons have faded in.
    /// </summary>
    public void ShowUnlockedSkinUI() 
    {
        nameSkinText.text = nameSkinTextShadow.text = LocalizationManager.GetTranslation(skins[unlockedSkinsQuantity - 1].skinName);

        characterUnlockedSkinnedMeshRenderer.sharedMesh = skinsMesh[skins[unlockedSkinsQuantity - 1].meshIndex];
        characterUnlockedSkinnedMeshRenderer.material = skinsMaterial[skins[unlockedSkinsQuantity - 1].materialIndex];

        fade.DOFade(0.75f, 0.2f).SetDelay(0.4f).OnComplete(() => 
        {
            Singleton<SoundManager>.Instance.Play("newSkinUI");

            Singleton<AnalyticsManager>.Instance?.FireAnalyticsEvent("UnlockedNewSkin", null, new Dictionary<string,object> { { "SkinNumber", unlockedSkinsQuantity } });

            // The banner starts 700 units below center, then scales, rises to the anchor and
            // shakes before settling at scale 1.
            newSkinTrans.localPosition = new Vector2(0,-700);

            newSkinTrans.DOScale(new Vector2(2.2f,2.2f),0.3f).SetDelay(0.2f).OnComplete(() => 
            {
               newSkinTrans.DOAnchorPosY(0,0.5f).SetDelay(0.2f);

               newSkinTrans.DOShakeRotation(0.4f,30,5, 180, true);

               newSkinTrans.DOScale(1,0.5f).SetDelay(0.2f).OnComplete(() => 
               {
                    nameSkinText.DOFade(1,0.2f);
                    nameSkinTextShadow.DOFade(1,0.2f);
                    // The showcase character sits 2.5 units below the camera's current height, so
                    // it appears on screen wherever the camera is.
                    characterUnlockedGO.transform.position = new Vector3(0, cameraFollow.trans.position.y - 2.5f,-8);
                    characterUnlockedGO.SetActive(true);

                    int randomValue = Random.Range(0, animationNames.Count);

                    characterUnlockedAnimator.SetTrigger(animationNames[randomValue]);

                    newSkinTrans.DOScale(new Vector3(1.4f,1.4f,1),0.25f).SetEase(library.bouncerCurve).OnComplete(() => 
                    {
                        buttonsGroup.DOFade(1,0.2f).SetDelay(1).OnComplete(() => 
                        {
                            // Raycasts are allowed only here, so Select or Back cannot fire while
                            // the reveal is still running.
                            menuSkinsGroup.blocksRaycasts = true;
                            skinsGroup.blocksRaycasts = true;
                        });
                    });
               });
            });
        });
    }

    /// <summary>
    /// Closes the reward screen. Input is blocked right away, and once the buttons fade out the
    /// score is registered and the banner, name and showcase character are reset. The banner scale
    /// goes to zero and the name alpha to 0, so the next ShowUnlockedSkinUI starts hidden.
    /// </summary>
    public void CloseUnlockedSkinUI()
    {
        menuSkinsGroup.blocksRaycasts = false;
        skinsGroup.blocksRaycasts = false;

        buttonsGroup.DOFade(0,0.5f).OnComplete(() => 
        {
            Singleton<GameManager>.Instance.RegisterScore();

            newSkinTrans.localScale = Vector3.zero;
            nameSkinText.alpha = nameSkinTextShadow.alpha = 0;
            characterUnlockedGO.SetActive(false);
        });
    }
}
