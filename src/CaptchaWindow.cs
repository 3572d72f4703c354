/*
 * Shows a puzzle in which each image is turned by a random multiple of a configured angle step,
 * and the player clicks images to turn them back one step at a time. Show fills the texts and
 * scrambles the images through SetImages. OK succeeds only when CheckRotation finds every image
 * upright; otherwise the images are scrambled again and a failure is counted. The caller sets the
 * two callbacks before each Show, and Hide clears them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CaptchaWindow : Window
{
    /// <summary>
    /// [System.Action] 닫기 버튼을 클릭했습니다. 콜백을 설정합니다.
    /// </summary>
    public Action onClickCloseButton;

    /// <summary>
    /// [System.Action] 확인 버튼을 클릭했습니다. 콜백을 설정합니다.
    /// </summary>
    public Action onClickOkButton;

    [Header("캡챠")]
    // 메시지 텍스트
    [SerializeField]
    private Text messageText;

    [SerializeField]
    private Image[] images;
    [SerializeField]
    private Sprite[] sprites;

    [Header("버튼 관련")]
    // OK 버튼 텍스트
    [SerializeField]
    private Text okButtonText;

    /// <summary>
    /// Failed OK presses; it is never reset, so the count carries over across Show calls.
    /// </summary>
    private int tryCount;

    /// <summary>
    /// 윈도우를 표시합니다.
    /// </summary>
    /// <param name="animation">애니메이션 표시 여부</param>
    public override void Show(bool animation = true)
    {
        base.Show(animation);

        messageText.text = Localization.Instance.Get("msg_captcha");
        okButtonText.text = Localization.Instance.Get("continue");
        SetImages();
    }

    /// <summary>
    /// 윈도우를 숨깁니다.
    /// </summary>
    /// <param name="animation">애니메이션 표시 여부</param>
    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        // Clearing here keeps a later caller's Show from firing handlers left by an earlier
        // caller.
        onClickCloseButton = null;
        onClickOkButton = null;
    }

    private void SetImages()
    {
        // The step must be nonzero because 360 is divided by it. The int Range excludes its max,
        // so with 90 the multiplier is always 2 (180°). Rotate adds to the current angle.
        var rotationAngle = (int)GameConfig.Instance.captchaRotationAngle;
        var temp = new List<Sprite>();
        temp.AddRange(sprites);
        for (var i = 0; i < images.Length; i++)
        {
            images[i].transform.Rotate(
                Vector3.forward * rotationAngle *
                UnityEngine.Random.Range(2, 360 / rotationAngle - 1));
            images[i].color = UnityEngine.Random.ColorHSV(0f, 1f, 0f, 0.1f, 0.95f, 1f);
            images[i].rectTransform.localScale =
                Vector3.one * UnityEngine.Random.Range(0.9f, 1.1f);

            // Each sprite is drawn once, so this needs at least as many sprites as images.
            var index = UnityEngine.Random.Range(0, temp.Count);
            images[i].sprite = temp[index];
            temp.Remove(temp[index]);
        }
    }

    private bool CheckRotation()
    {
        for (var i = 0; i < images.Length; i++)
        {
            // Truncation counts 0.7 as 0 but 359.9 as 359.
            if ((int)images[i].transform.eulerAngles.z != 0)
            {
                return false;
            }
        }
        return true;
    }

    public void OnClickImages(int index)
    {
        // At a 90 step, an image at 180° needs two clicks to reach 360, which reads as 0.
        images[index].transform.Rotate(
            Vector3.forward * (int)GameConfig.Instance.captchaRotationAngle);
    }

    /// <summary>
    /// 닫기 버튼을 클릭했습니다.
    /// </summary>
    public override void OnClickCloseButton()
    {
        // 효과음
        AudioManager.Instance.PlaySound("Click");

        // [System.Action] 닫기 버튼을 클릭했습니다.
        if (onClickCloseButton != null)
        {
            onClickCloseButton();
        }
    }

    /// <summary>
    /// 확인 버튼을 클릭했습니다.
    /// </summary>
    public void OnClickOkButton()
    {
        // 효과음
        AudioManager.Instance.PlaySound("Click");

        if (CheckRotation())
        {
            // [System.Action] 확인 버튼을 클릭했습니다.
            if (onClickOkButton != null)
            {
                onClickOkButton();
            }
        }
        else
        {
            SetImages();
            ++tryCount;
            // The video plays on the 3rd, 6th and so on failure, only if the flag is set; its
            // result is ignored.
            if (tryCount % 3 == 0 && AdsController.Instance.IsAvailablePauseAds)
            {
                Action<bool> action = value => { };
                AdsController.Instance.ShowVideo(action);
            }
            else
            {
                AdsController.Instance.IsAvailablePauseAds = true;
            }
        }
    }
}
