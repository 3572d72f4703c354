using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 획득한 선물 윈도우
/// </summary>
public class GotGiftWindow : Window
{
    /// <summary>
    /// [System.Action] 닫기 버튼을 클릭했습니다. 콜백을 설정합니다.
    /// </summary>
    public Action onClickCloseButton;

    [Header("획득한 선물 리스트")]
    // 타이틀 텍스트
    [SerializeField]
    private Text titleText;

    // 프리팹: UiGiftView
    [SerializeField]
    private UiGiftView uiGiftViewPrefab;

    [Header("버튼 관련")]
    // OK 버튼 텍스트
    [SerializeField]
    private Text okButtonText;

    // 프리팹: UiGiftView
    private UiGiftView[] uiGiftViews;

    /// <summary>
    /// 윈도우를 표시합니다.
    /// </summary>
    /// <param name="gift">선물</param>
    /// <param name="animation">애니메이션 표시 여부</param>
    public void Show(Gift gift, bool animation = true)
    {
        // Wraps the single gift so both overloads share one path.
        Show(new Gift[] { gift}, animation);
    }

    /// <summary>
    /// 윈도우를 표시합니다.
    /// </summary>
    /// <param name="gifts">선물 리스트</param>
    /// <param name="animation">애니메이션 표시 여부</param>
    public void Show(Gift[] gifts, bool animation = true)
    {
        base.Show(animation);

        titleText.text = Localization.Instance.Get("got_gift_title");
        okButtonText.text = Localization.Instance.Get("ok");

        // The hidden template is cloned under its own parent for each gift.
        uiGiftViewPrefab.gameObject.SetActive(false);

        // 기존 Cell 제거
        if (uiGiftViews != null && uiGiftViews.Length > 0)
        {
            for (var i = 0; i < uiGiftViews.Length; ++i)
            {
                // Old views are destroyed so a repeat Show does not duplicate entries.
                Destroy(uiGiftViews[i].gameObject);
            }
        }
        // An empty gifts array leaves only the title and the OK button.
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

        // [System.Action] 닫기 버튼을 클릭했습니다. 콜백을 초기화합니다.
        onClickCloseButton = null;
    }

    /// <summary>
    /// 닫기 버튼을 클릭했습니다.
    /// </summary>
    public override void OnClickCloseButton()
    {
        // Unlike the other windows, this one runs the base close handling before the sound and
        // callback.
        base.OnClickCloseButton();

        // 효과음
        AudioManager.Instance.PlaySound("Click");

        // [System.Action] 닫기 버튼을 클릭했습니다.
        if (onClickCloseButton != null)
        {
            onClickCloseButton();
        }
    }
}
