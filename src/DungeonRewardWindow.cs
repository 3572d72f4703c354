using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dungeon reward dialog: a single chest drops and opens, then shows the reward and the get button.
/// </summary>
public class DungeonRewardWindow : Window
{
    /// <summary>
    /// [System.Action] 획득 버튼을 클릭했습니다. 콜백을 설정합니다.
    /// </summary>
    public Action onClickGetButton;

    [Header("던전 보물상자 (이곳은 유니티UI : Image, Text 만 사용해주세요, Graphic 을 사용하지 마세요. 버그의 원인이 됩니다.)")]
    // 보물상자 단계 텍스트
    [SerializeField]
    private Text stageText;

    // 보물상자
    [SerializeField]
    private UiChest uiChest;

    // 보상 텍스트
    [SerializeField]
    private Text rewardText;

    [Header("버튼 관련")]
    // 받기 버튼
    [SerializeField]
    private Button getButton;

    // 프리팹: UiGiftView
    private UiGiftView[] uiGiftViews;

    private bool isScroll;
    private Sprite sprite;

    /// <summary>
    /// 윈도우를 표시합니다.
    /// </summary>
    /// <param name="stage">스테이지</param>
    /// <param name="number">보상 번호 또는 수치</param>
    /// <param name="isScroll">마법 주문서 여부</param>
    /// <param name="animation">애니메이션 표시 여부</param>
    public void Show(int stage, int number, bool isScroll = false, bool animation = true)
    {
        base.Show(animation);

        stageText.text = string.Format(Localization.Instance.Get("dungeon_reward_stage"), stage,
            GameConfig.Instance.dungeonStageCount);

        // Stored so OnEndShowAnimation, which runs later, knows whether to pass the scroll icon to
        // the chest.
        this.isScroll = isScroll;

        if (isScroll)
        {
            rewardText.text =
                Localization.Instance.Get("special_artifact_name_" + number);
            // The sprite is loaded only for scrolls. Otherwise it keeps whatever it held before,
            // which is harmless because it is only used when isScroll is true.
            sprite = BundleManager.Instance.GetAsset<Sprite>(GameConfig.Instance.bundleUi, "SpecialArtifactIcon2_" + number);
        }
        else
        {
            rewardText.text = string.Format(Localization.Instance.Get("dungeon_reward"), number);
        }

        // The chest stays hidden and non-interactable until the show animation ends, then opens by
        // itself.
        uiChest.gameObject.SetActive(false);
        uiChest.Init(0);
        uiChest.Interactable = false;
        uiChest.onEndOpenAnimation = OnEndOpenChestAnimation;

        // The reward text and button stay hidden until the chest finishes opening.
        rewardText.gameObject.SetActive(false);
        getButton.gameObject.SetActive(false);
    }

    public override void OnEndShowAnimation()
    {
        base.OnEndShowAnimation();

        uiChest.gameObject.SetActive(true);
        if (isScroll)
            uiChest.DropAndOpen(sprite);
        else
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
        rewardText.gameObject.SetActive(true);
        getButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// 받기 버튼을 클릭했습니다.
    /// </summary>
    public void OnClickGetButton()
    {
        // 효과음
        AudioManager.Instance.PlaySound("Click");

        // [System.Action] 받기 버튼을 클릭했습니다.
        if (onClickGetButton != null)
        {
            onClickGetButton();
        }
    }
}
