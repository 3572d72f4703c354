using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialog that lists supporters' point changes as old and new values.
/// </summary>
public class GainPointWindow : Window
{
    /// <summary>
    /// [System.Action] 닫기 버튼을 클릭했습니다. 콜백을 설정합니다.
    /// </summary>
    public Action onClickCloseButton;

    [Header("획득 포인트")]
    // 타이틀 텍스트
    [SerializeField]
    private Text titleText;

    // 설명 텍스트
    [SerializeField]
    private Text descText;

    [Header("버튼 관련")]
    // 닫기 버튼
    [SerializeField]
    private Button closeButton;

    // 닫기 버튼 텍스트
    [SerializeField]
    private Text closeButtonText;

    [Header("프리팹")]
    // 프리팹: UiGainPointCell
    [SerializeField]
    private UiGainPointCell uiGainPointCellPrefab;

    // 프리팹: UiGainPointCell
    private UiGainPointCell[] uiGainPointCells;

    /// <summary>
    /// 윈도우를 표시합니다.
    /// </summary>
    /// <param name="animation">애니메이션 표시 여부</param>
    public void Show(int[] supporterIds, int[] oldGainPoints, int[] newGainPoints, bool animation = true)
    {
        base.Show(animation);

        titleText.text = Localization.Instance.Get(
            "gain_point_title");
        descText.text = Localization.Instance.Get(
            "gain_point_desc");
        closeButtonText.text = Localization.Instance.Get("continue");

        // The prefab lives in the layout as a hidden template. Clones share its parent so they
        // land in the same list.
        uiGainPointCellPrefab.gameObject.SetActive(false);

        // 기존 Cell 제거
        if (uiGainPointCells != null && uiGainPointCells.Length > 0)
        {
            for (var i = 0; i < uiGainPointCells.Length; ++i)
            {
                // Cells from the previous showing are destroyed so repeated Show calls don't stack
                // rows.
                Destroy(uiGainPointCells[i].gameObject);
            }
        }
        uiGainPointCells = new UiGainPointCell[supporterIds.Length];

        // 새로운 Cell 생성
        for (var i = 0; i < uiGainPointCells.Length; i++)
        {
            uiGainPointCells[i] = Instantiate(uiGainPointCellPrefab,
                uiGainPointCellPrefab.transform.parent);
            uiGainPointCells[i].gameObject.SetActive(true);
            uiGainPointCells[i].Init(supporterIds[i], oldGainPoints[i], newGainPoints[i]);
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
        // 효과음
        AudioManager.Instance.PlaySound("Click");

        // [System.Action] 닫기 버튼을 클릭했습니다.
        if (onClickCloseButton != null)
        {
            onClickCloseButton();
        }
    }
}
