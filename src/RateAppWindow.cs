/*
 * Asks the player to rate the app with stars. Show resets the text, shows zero stars and disables
 * OK; a star click sets the rating and enables OK, and OK passes the star count to
 * onClickOkButton. Hide clears both callbacks, so handlers from one showing do not fire in the
 * next.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RateAppWindow : Window
{
    public Action onClickCloseButton;
    public Action<int> onClickOkButton;

    [SerializeField]
    private Text messageText;
    [SerializeField]
    private Image[] starImages;
    [SerializeField]
    private Sprite onStarSprite;
    [SerializeField]
    private Sprite offStarSprite;
    [SerializeField]
    private Button okButton;
    [SerializeField]
    private Text okButtonText;

    private int stars;

    public override void Show(bool animation = true)
    {
        base.Show(animation);
        messageText.text = Localization.Instance.Get("msg_rate_app");
        okButtonText.text = Localization.Instance.Get("ok");
        okButton.interactable = false;
        SetStars(0);
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);
        onClickCloseButton = null;
        onClickOkButton = null;
    }

    /// <summary>
    /// Turns every star off, then lights the first value stars. Example: 3 with five images lights
    /// indices 0 to 2. A value above starImages.Length throws IndexOutOfRangeException.
    /// </summary>
    private void SetStars(int value)
    {
        stars = value;

        for (int i = 0; i < starImages.Length; i++)
        {
            starImages[i].sprite = offStarSprite;
        }

        for (int i = 0; i < stars; i++)
        {
            starImages[i].sprite = onStarSprite;
        }
    }

    public void OnClickStarButton(int stars)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        SetStars(stars);
        // OK stays disabled until a star is picked, so onClickOkButton never receives the zero
        // that Show sets.
        okButton.interactable = true;
    }

    public override void OnClickCloseButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        onClickCloseButton?.Invoke();
    }

    public void OnClickOkButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        onClickOkButton?.Invoke(stars);
    }
}
