/*
 * Lists pending alliance invites from AllianceManager.AllianceInvites, one cell per invite, keyed
 * by invite id. Init copies the accept and info delegates set at that moment into each cell, so
 * reassigning them later does not reach cells that already exist. Reject goes through a local
 * handler that destroys the row before forwarding the id. Hide clears the three invite callbacks,
 * so the owner must set them again before each show.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UiAllianceInvitesContent : UiContent
{
    public Action<int> onClickAcceptInviteButton;
    public Action<int> onClickRejectInviteButton;
    public Action<int> onClickInfoButton;
    public Action onClickCloseButton;

    [SerializeField] private UiAllianceCell uiAllianceCellPrefab;

    private Dictionary<int, UiAllianceCell> uiAllianceCells = new Dictionary<int, UiAllianceCell>();

    protected override void Init()
    {
        base.Init();

        if (AllianceManager.Instance.AllianceInvites != null)
        {
            for (int i = 0; i < AllianceManager.Instance.AllianceInvites.invites.Length; i++)
            {
                UiAllianceCell uiAllianceCell = Instantiate(uiAllianceCellPrefab, uiAllianceCellPrefab.transform.parent);
                uiAllianceCell.SetClan(AllianceManager.Instance.AllianceInvites.invites[i]);
                uiAllianceCell.onClickInfoButton = onClickInfoButton;
                uiAllianceCell.onClickAcceptInviteButton = onClickAcceptInviteButton;
                uiAllianceCell.onClickRejectInviteButton = OnClickRejectInviteButton;
                uiAllianceCells.Add(AllianceManager.Instance.AllianceInvites.invites[i].id, uiAllianceCell);
            }
        }

        Destroy(uiAllianceCellPrefab.gameObject);
    }

    public override void Hide()
    {
        base.Hide();

        onClickAcceptInviteButton = null;
        onClickRejectInviteButton = null;
        onClickInfoButton = null;
    }

    /// <summary>
    /// Destroys the row for this alliance id first, then forwards the id to the owner, which sends
    /// the reject request.
    /// </summary>
    private void OnClickRejectInviteButton(int allianceId)
    {
        UiAllianceCell uiAllianceCell;
        uiAllianceCells.TryGetValue(allianceId, out uiAllianceCell);
        Destroy(uiAllianceCell.gameObject);

        if (onClickRejectInviteButton != null)
            onClickRejectInviteButton(allianceId);
    }

    public void OnClickCloseButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickCloseButton != null)
            onClickCloseButton();
    }
}
