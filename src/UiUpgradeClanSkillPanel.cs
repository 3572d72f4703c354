/*
 * Panel showing the clan member's rubies and clan points, refreshed on each Show and whenever
 * UpdateContent is called. Hide clears the back callback, so whoever opens the panel must assign
 * it again after each Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiUpgradeClanSkillPanel : MonoBehaviour
{
    [SerializeField]
    private Text rubiesText;
    [SerializeField]
    private Text clanPointsText;

    public System.Action onClickBackButton;
    
    public void Show()
    {
        this.gameObject.SetActive(true);
        UpdateContent();
    }

    public void UpdateContent()
    {
        this.rubiesText.text = ClanManager.Instance.ClanMember.total_rubies.ToDecimalDisplay();
        this.clanPointsText.text = ClanManager.Instance.ClanMember.points.ToDecimalDisplay();
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
        this.onClickBackButton = null;
    }

    public void OnClickBackButton()
    {
        AudioManager.Instance.PlaySound("Click");
        // The click sound plays even when no callback is assigned.
        if (this.onClickBackButton != null)
                this.onClickBackButton.Invoke();
    }
}
