using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gift list dialog with a get button. One view is created per gift.
/// </summary>
public class GiftWindow : Window
{
    /// <summary>
    /// [System.Action] 획득 버튼을 클릭했습니다. 콜백을 설정합니다.
    /// </summary>
    public Action onClickGetButton;

    [Header("선물 보물상자 (이곳은 유니티UI : Image, Text 만 사용해주세요, Graphic 을 사용하지 마세요. 버그의 원인이 됩니다.)")]
    // 타이틀 텍스트
    [SerializeField]
    private Text titleText;

    // 프리팹: UiGiftView
    [SerializeField]
    private UiGiftView uiGiftViewPrefab;

    [Header("버튼 관련")]
    // 획득 버튼 텍스트
    [SerializeField]
    private Text getButtonText;

    // 프리팹: UiGiftView
    private UiGiftView[] uiGiftViews;

    /// <summary>
    /// 윈도우를 표시합니다.
    /// </summary>
    /// <param name="gift">선물</param>
    /// <param name="title">타이틀</param>
    /// <param name="animation">애니메이션 표시 여부</param>
    public void Show(Gift gift, string title, bool animation = true)
    {
        // Wraps the single gift in an array so both overloads share one layout path.
        Show(new Gift[] { gift}, title, animation);
    }

    /// <summary>
    /// 윈도우를 표시합니다.
    /// </summary>
    /// <param name="gifts">선물 리스트</param>
    /// <param name="title">타이틀</param>
    /// <param name="animation">애니메이션 표시 여부</param>
    public void Show(Gift[] gifts, string title, bool animation = true)
    {
        base.Show(animation);

        titleText.text = title;
        getButtonText.text = Localization.Instance.Get("get");

        // The prefab is a hidden template inside the list. Clones are made under its parent.
        uiGiftViewPrefab.gameObject.SetActive(false);

        // 기존 Cell 제거
        if (uiGiftViews != null && uiGiftViews.Length > 0)
        {
            for (var i = 0; i < uiGiftViews.Length; ++i)
            {
                // Views from the previous showing are destroyed first, so showing again rebuilds
                // the list instead of appending.
                Destroy(uiGiftViews[i].gameObject);
            }
        }
        // An empty array gives an empty list with only the title and the button.
        uiGiftViews = new UiGiftView[gifts.Length];

        // 새로운 Cell 생성
        for (var i = 0; i < gifts.Length; ++i)
        {
            uiGiftViews[i] = Instantiate(uiGiftViewPrefab,
                uiGiftViewPrefab.transform.parent);
            uiGiftViews[i].gameObject.SetActive(true);
            uiGiftViews[i].Init(gifts[i]);
        }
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
