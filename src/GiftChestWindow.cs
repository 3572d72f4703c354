using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single-gift dialog: a chest drops and opens by itself, then reveals the gift icon, text and get
/// button.
/// </summary>
public class GiftChestWindow : Window
{
    /// <summary>
    /// [System.Action] 획득 버튼을 클릭했습니다. 콜백을 설정합니다.
    /// </summary>
    public Action onClickGetButton;

    [Header("선물 보물상자 (이곳은 유니티UI : Image, Text 만 사용해주세요, Graphic 을 사용하지 마세요. 버그의 원인이 됩니다.)")]
    // 타이틀 텍스트
    [SerializeField]
    private Text titleText;

    // 보물상자
    [SerializeField]
    private UiChest uiChest;

    // 이미지
    [SerializeField]
    private Image rewardImage;

    // 보상 텍스트
    [SerializeField]
    private Text rewardText;

    [Header("버튼 관련")]
    // 획득 버튼
    [SerializeField]
    private Button getButton;

    /// <summary>
    /// 윈도우를 표시합니다.
    /// </summary>
    /// <param name="gift">선물</param>
    /// <param name="title">타이틀</param>
    /// <param name="animation">애니메이션 표시 여부</param>
    public void Show(Gift gift, string title, bool animation = true)
    {
        base.Show(animation);

        titleText.text = title;
        // Icon and text keys come from the currency enum's integer value, so a new currency needs
        // a matching GiftIcon_ sprite and gift_currency_ key.
        rewardImage.sprite = BundleManager.Instance.GetAsset<Sprite>(GameConfig.Instance.bundleUi,
            "GiftIcon_" + (int)gift.currency);
        rewardText.text = string.Format(Localization.Instance.Get("gift_currency_" + (int)gift.currency), gift.GetValueDisplay());

        // The chest stays hidden until the window's show animation ends, so the drop plays in full
        // view.
        uiChest.gameObject.SetActive(false);
        uiChest.Init(0);
        uiChest.Interactable = false;
        uiChest.onEndOpenAnimation = OnEndOpenChestAnimation;

        // The reward text and button wait for the chest's open animation callback.
        rewardText.gameObject.SetActive(false);
        getButton.gameObject.SetActive(false);
    }

    public override void OnEndShowAnimation()
    {
        base.OnEndShowAnimation();

        Debug.Log("OnEndShowAnimation");

        uiChest.gameObject.SetActive(true);
        // Null is passed because the reward image is already set on rewardImage, not on the chest.
        uiChest.DropAndOpen(null);
    }

    /// <summary>
    /// 윈도우를 숨깁니다.
    /// </summary>
    /// <param name="animation">애니메이션 표시 여부</param>
    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        // [System.Action] 획득 버튼을 클릭했습니다. 콜백을 초기화합니다.
        onClickGetButton = null;
    }

    private void OnEndOpenChestAnimation()
    {
        Debug.Log("OnEndOpenChestAnimation");

        rewardText.gameObject.SetActive(true);
        getButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// 획득 버튼을 클릭했습니다.
    /// </summary>
    public void OnClickGetButton()
    {
        // 효과음
        AudioManager.Instance.PlaySound("Click");

        // [System.Action] 획득 버튼을 클릭했습니다.
        if (onClickGetButton != null)
        {
            onClickGetButton();
        }
    }
}
