/*
 * A marker in the world at a given height, showing a name and a flag. SetupFakeRecord activates it
 * and places it at x 6.7. SetRecordBeat plays its beaten look.
 */
using UnityEngine;
using DG.Tweening;

public class FakeRecord : MonoBehaviour
{
    public Transform trans;

    public SpriteRenderer bgSpriteRenderer;
    public SpriteRenderer flagSpriteRenderer;
    public TMPro.TextMeshPro userNameShadowText;
    public TMPro.TextMeshPro userNameText;
    public Color activeColor;
    public Color inactiveColor;

    public void SetupFakeRecord(Sprite flagSprite, string userName, float height)
    {
        gameObject.SetActive(true);
        trans.localPosition = new Vector3(6.7f, height, 0);
        flagSpriteRenderer.sprite = flagSprite;
        userNameShadowText.text = userName;
        userNameText.text = userName;
    }

    public void SetRecordBeat()
    {
        // When beaten, it shrinks to 0.9, shifts to x 6.5 and fades its background over 0.1 s. The
        // sound plays outside the highscore state.
        trans.DOScale(.9f, .1f);
        trans.DOLocalMoveX(6.5f, .1f);
        bgSpriteRenderer.DOColor(inactiveColor, .1f);

        if(Enum.GameState == GameState.InHighscore) { return; }

        Singleton<SoundManager>.Instance.Play("fakeRecord");
    }

    public void ResetFakeRecord()
    {
        trans.localScale = Vector3.one;
        // Keeps the height and restores only the x position, scale and colour.
        trans.localPosition = new Vector3(6.7f, trans.localPosition.y, 0);
        bgSpriteRenderer.color = activeColor;
    }
}
