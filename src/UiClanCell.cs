/*
 * One clan row with two modes. In invite mode (isInvite true) the two buttons invite a clan to the
 * alliance or cancel that invite. Otherwise they create or cancel a pretender entry. SetClan
 * stores the clan, fills in its texts, then calls UpdateCell. UpdateCell decides which of the two
 * buttons is visible and whether it is interactable, from AllianceManager and ClanManager state. A
 * click disables the pressed button before forwarding the clan id, so the owner must call
 * UpdateCell again to bring the row up to date.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiClanCell : MonoBehaviour
{
    public Action<int> onClickCreatePretenderButton;
    public Action<int> onClickCancelPretenderButton;
    public Action<int> onClickInfoButton;

    [SerializeField] private Text nameText;
    [SerializeField] private Text levelText;
    [SerializeField] private Text membersText;
    [SerializeField] private Button createPretenderButton;
    [SerializeField] private Text createPretenderButtonText;
    [SerializeField] private Button cancelPretenderButton;
    [SerializeField] private Text cancelPretenderButtonText;

    private Response.Clan clan;
    private bool isAllianceInvite;

    public void SetClan(Response.Clan clan, bool isInvite)
    {
        this.clan = clan;

        // Example: rating 4 and name "Wolves" show as "4. Wolves".
        nameText.text = clan.rating + ". " + clan.name;
        levelText.text = string.Format(Localization.Instance.Get("clan_level"), clan.level);
        membersText.text = string.Format(Localization.Instance.Get("clan_members_short"), clan.members_count, clan.place_max);
        createPretenderButtonText.text = Localization.Instance.Get("clan_create_pretender_btn");
        cancelPretenderButtonText.text = Localization.Instance.Get("clan_cancel_pretender_btn");

        UpdateCell(isInvite);
    }

    public void UpdateCell(bool value)
    {
        // Both modes relabel the buttons, so switching mode with UpdateCell also swaps the texts.
        isAllianceInvite = value;
        if (isAllianceInvite)
        {
            cancelPretenderButtonText.text = Localization.Instance.Get("alliance_cancel_invite");
            createPretenderButtonText.text = Localization.Instance.Get("alliance_invite_clan");
            if (clan.alliance_id > 0)     //есть альянс
            {
                // The invite button stays visible but disabled, and the early return skips the
                // invite-list checks.
                createPretenderButton.gameObject.SetActive(true);
                cancelPretenderButton.gameObject.SetActive(false);
                createPretenderButton.interactable = false;
                return;
            }
            else if (AllianceManager.Instance.ClanInvites.Count > 0)
            {
                // Cancel is shown only for clans whose id is in ClanInvites; any other clan gets
                // an enabled invite button.
                if (AllianceManager.Instance.ClanInvites.Contains(clan.id))
                {
                    createPretenderButton.gameObject.SetActive(false);
                    cancelPretenderButton.gameObject.SetActive(true);
                    cancelPretenderButton.interactable = true;
                }
                else
                {
                    createPretenderButton.gameObject.SetActive(true);
                    cancelPretenderButton.gameObject.SetActive(false);
                    createPretenderButton.interactable = true;
                }
            }
            else
            {
                createPretenderButton.gameObject.SetActive(true);
                cancelPretenderButton.gameObject.SetActive(false);
                createPretenderButton.interactable = true;
            }
        }
        else
        {
            createPretenderButtonText.text = Localization.Instance.Get("clan_create_pretender_btn");
            cancelPretenderButtonText.text = Localization.Instance.Get("clan_cancel_pretender_btn");
            // A user who is already in a clan sees the create button, but it is disabled.
            if (ClanManager.Instance.ClanMember != null)
            {
                createPretenderButton.gameObject.SetActive(true);
                cancelPretenderButton.gameObject.SetActive(false);
                createPretenderButton.interactable = false;
            }
            else if (ClanManager.Instance.ClanPretender != null && ClanManager.Instance.ClanPretender.id > 0)
            {
                // With a pending pretender entry, the clan it targets shows cancel, and every
                // other clan shows create disabled.
                if (ClanManager.Instance.ClanPretender.id == clan.id)
                {
                    createPretenderButton.gameObject.SetActive(false);
                    cancelPretenderButton.gameObject.SetActive(true);
                    cancelPretenderButton.interactable = true;
                }
                else
            {
                    createPretenderButton.gameObject.SetActive(true);
            cancelPretenderButton.gameObject.SetActive(false);
                    createPretenderButton.interactable = false;
                }
                
            }
            else
            {
                createPretenderButton.gameObject.SetActive(true);
                cancelPretenderButton.gameObject.SetActive(false);
                // With no membership and no pending entry, create is enabled only when
                // clan.is_open is true.
                createPretenderButton.interactable = clan.is_open;
            }
        }
    }

    public void OnClickCreatePretenderButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickCreatePretenderButton != null)
        {
            // Disabled before the callback is forwarded, so repeated taps do nothing; with no
            // callback set, the button stays enabled.
            createPretenderButton.interactable = false;
            onClickCreatePretenderButton(clan.id);
        }
    }

    public void OnClickCancelPretenderButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickCancelPretenderButton != null)
        {
            cancelPretenderButton.interactable = false;
            onClickCancelPretenderButton(clan.id);
        }
    }

    public void OnClickInfoButton()
    {
        AudioManager.Instance.PlaySound("Click");
        
        if (onClickInfoButton != null)
            onClickInfoButton(clan.id);
    }
}
