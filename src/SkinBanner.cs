/*
 * Shows or hides a clickable banner that grants a skin, tracking through the PlayerGotBanner
 * preference whether it was claimed. Setup reads that flag; claiming plays a sound, unlocks a skin
 * through SkinManager and stores the flag. EnableBanner does nothing once every skin is unlocked.
 */
using UnityEngine;

public class SkinBanner : Singleton<SkinBanner>
{
    public BoxCollider boxCollider;
    public SpriteRenderer spriteRenderer;
    public GameObject TextGO;
    public int playerGotBanner;
    public void Setup()
    {
        if (PlayerPrefs.HasKey("PlayerGotBanner"))
        {
            playerGotBanner = PlayerPrefs.GetInt("PlayerGotBanner");
            if (playerGotBanner == 1) {
                DisableBanner();
            }
            else {
                EnableBanner();
            }
        }
        else
        {
            // With no stored key the banner starts hidden and marked claimed, so a first run never
            // shows it.
            playerGotBanner = 1;
            DisableBanner();
            PlayerPrefs.SetInt("PlayerGotBanner", playerGotBanner);
        }
    }

    public void SetSkinBannerBeat()
    {
        Singleton<SoundManager>.Instance.Play("unlockedSkin");
        // Only the collider is switched off here, blocking a second claim; sprite and text are
        // left as they are.
        boxCollider.enabled = false;
        Singleton<SkinManager>.Instance.UnlockSkin();
        playerGotBanner = 1;
        PlayerPrefs.SetInt("PlayerGotBanner", playerGotBanner);
    }

    public void EnableBanner()
    {
        if(Singleton<SkinManager>.Instance.unlockedSkinsQuantity >= Singleton<SkinManager>.Instance.skins.Count) {
            return;
        }
        boxCollider.enabled = true;
        spriteRenderer.enabled = true;
        TextGO.SetActive(true);
    }
    public void DisableBanner()
    {
        boxCollider.enabled = false;
        spriteRenderer.enabled = false;
        TextGO.SetActive(false);
    }
}
