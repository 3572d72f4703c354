/*
 * One alliance member row. Set stores the member and fills in the name, level and member-count
 * texts. SetCellType shows the kick button only in Kick mode. Both click handlers play a sound and
 * forward the stored member, or its id, to callbacks that the owner assigns, so Set must run
 * before either click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceMemberCell : MonoBehaviour
{
    public enum E_CellType
    {
        Normal,
        Kick
    }

    public Action<Response.AllianceMember> onClickKickButton;
    public Action<int> onClickInfoButton;

    [SerializeField] private Text nameText;
    [SerializeField] private Text levelText;
    [SerializeField] private Text membersText;
    [SerializeField] private Button kickButton;

    /// <summary>
    /// UiAllianceContent reads this to compare the row's id with the user's own clan in kick mode.
    /// </summary>
    public Response.AllianceMember allianceMember { get; private set; }

    public void Set(Response.AllianceMember value)
    {
        allianceMember = value;

        nameText.text = allianceMember.name;
        levelText.text = string.Format(Localization.Instance.Get("alliance_lvl"), allianceMember.level.ToString());
        membersText.text = string.Format(Localization.Instance.Get("alliance_members"), allianceMember.members_count, allianceMember.place_max);
    }

    public void SetCellType(E_CellType cellType)
    {
        switch (cellType)
        {
            case E_CellType.Normal:
                kickButton.gameObject.SetActive(false);
                break;
            case E_CellType.Kick:
                kickButton.gameObject.SetActive(true);
                break;
        }
    }

    public void OnClickDismiss()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickKickButton != null)
            onClickKickButton(allianceMember);
    }

    public void OnClickInfoButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickInfoButton != null)
            onClickInfoButton(allianceMember.id);
    }
}
