/*
 * Fetches the friend list on each Show and fills reusable cells with it. An invite first sends the
 * invitation, then registers it with the server, and only after both succeed hides that friend's
 * cell. A network failure at either step goes to ShowError, which shows the localized error_ text
 * for the code in the shared MessageWindow. Hide drops the close handler, so each opener sets its
 * own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's VK friends, each with an invite button. An invited friend's row is hidden.
/// </summary>
public class InviteFriendsWindow : Window
{
    public Action onClickCloseButton;

    [SerializeField]
    private UiInviteFriendCell uiInviteFriendCellPrefab;

    private List<UiInviteFriendCell> uiInviteFriendCells = new List<UiInviteFriendCell>();

    public override void Show(bool animation = true)
    {
        base.Show(animation);

        // The cells are rebuilt only when this request answers; until then the cells of the last
        // showing stay as they were.
        NetworkController.Instance.GetFriends(UpdateCells, ShowError);
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        onClickCloseButton = null;
    }

    /// <summary>
    /// Cells are reused by index; the ones beyond the list stay hidden.
    /// </summary>
    private void UpdateCells(Response.Friend[] friends)
    {
        uiInviteFriendCellPrefab.gameObject.SetActive(false);
        for (int i = 0; i < uiInviteFriendCells.Count; i++)
        {
            uiInviteFriendCells[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < friends.Length; i++)
        {
            if (uiInviteFriendCells.Count <= i)
            {
                uiInviteFriendCells.Add(Instantiate(uiInviteFriendCellPrefab, uiInviteFriendCellPrefab.transform.parent));
            }

            // Activated before Init, which loads the avatar only on an active cell.
            uiInviteFriendCells[i].gameObject.SetActive(true);
            uiInviteFriendCells[i].Init(friends[i].id, friends[i].avatar, friends[i].name);
            uiInviteFriendCells[i].onClickInviteButton = OnClickInviteButton;
        }
    }

    private void OnClickInviteButton(long id)
    {
        NetworkController.Instance.InviteFriendVk(id, Localization.Instance.Get("dynamic_link_meta_description"), () =>
        {
            NetworkController.Instance.AddInviteFriend(id, E_SocialType.vk, () =>
            {
                // The cell is looked up by friend id rather than by index, since the list may have
                // been refilled between the click and the reply.
                uiInviteFriendCells.Find(cell => cell.Id == id).gameObject.SetActive(false);
            }, ShowError);
        }, ShowError);
    }

    private void ShowError(int code, string message)
    {
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        // The OK button only closes the message.
        messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
        messageWindow.Show(Localization.Instance.Get("error_" + code), true);
    }

    public override void OnClickCloseButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickCloseButton != null)
        {
            onClickCloseButton();
        }
    }
}
