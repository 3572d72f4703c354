/*
 * Drives the clan screen. On the first show it loads the clan's members from the server, and for
 * an owner or co-owner it also loads pending join requests. It then clones one member cell per
 * loaded entry and one skill cell per clan skill. After that it switches between modes (main
 * panel, control panel, owner change, co-owner choice, skill upgrade) by hiding every sub-panel
 * and re-binding the same member cells' callbacks and cell type. Pretenders always occupy the
 * first cells and members follow at index i + pretenders.Count. Each action confirms in a dialog,
 * shows the loading window during the request, then patches local state or reloads the clan scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Cell clones are parented to their prefab's own parent, so each prefab must sit inside the
/// container where its rows should appear.
/// </summary>
public class UiClanContent : UiContent
{
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private UiClanMemberCell uiClanMemberCellPrefab;
    [SerializeField]
    private UiClanPanel uiClanPanel;
    [SerializeField]
    private UiClanControlPanel uiClanControlPanel;
    [SerializeField]
    private UiClanChangeOwnerPanel uiClanChangeOwnerPanel;
    /// <summary>
    /// Panel shown while a co-owner is being chosen. Its back button is bound to return to the
    /// control panel.
    /// </summary>
    [SerializeField]
    private UiClanChangeCoOwnerPanel uiClanChangeCoOwner;
    [SerializeField]
    private UiUpgradeClanSkillPanel uiUpgradeClanSkillPanel;

    [Space]
    [SerializeField]
    private UiClanSkillCell uiClanSkillCellPrefab;

    /// <summary>
    /// Stays null until the first load completes, and Show uses that to decide whether a network
    /// load is needed. The array is sized once from pretenders plus members and never resized.
    /// Accepting a pretender keeps the total unchanged, while kicks and rejections only shrink it.
    /// For example, 2 pretenders and 5 members give 7 cells, and after one accept the split is 1 +
    /// 6, still 7 cells.
    /// </summary>
    private UiClanMemberCell[] uiClanMemberCells;
    private UiClanSkillCell[] uiClanSkillCells;

    /// <summary>
    /// Pending join requests. They are only fetched for an owner or co-owner, so for other users
    /// this stays empty and no cell is used for pretenders.
    /// </summary>
    private List<Response.ClanMember> pretenders = new List<Response.ClanMember>();
    /// <summary>
    /// Current clan members, bound to the cells that come after the pretender cells.
    /// </summary>
    private List<Response.ClanMember> clanMembers = new List<Response.ClanMember>();

    /// <summary>
    /// Toggle used by ShowClanSkills. It is true while skill cells replace member cells on the main
    /// panel. No other show method resets it, so the next skill-button press flips from whatever
    /// value it was left at.
    /// </summary>
    private bool isSkillsShow = false;

    public override void Show()
    {
        // Base visibility is handled first; the branch below only decides whether data still has
        // to be loaded.
        base.Show();

        // A null array means the cells were never built, so this is the first show and data must
        // be fetched. Later shows reuse the cached lists and cells without any request.
        if (uiClanMemberCells == null)
        {
            // Keeps the template row from appearing while the loading window is up.
            // InitClanMemberCells later destroys it.
            uiClanMemberCellPrefab.gameObject.SetActive(false);
            StartCoroutine(NetworkProcess());
        }
        else
        {
            // Returning to this content always resets to the main clan panel mode, whatever mode
            // was active when it was hidden.
            ShowClanPanel();
        }
    }

    public override void Hide()
    {
        base.Hide();
    }

    /// <summary>
    /// Must run exactly once, after both lists are loaded. It sizes the cell arrays from the
    /// current counts and ends by destroying both prefabs, which every Instantiate call here
    /// depends on. Cell data and mode-specific callbacks are applied afterwards by
    /// UpdateClanMemberCells and the show methods.
    /// </summary>
    private void InitClanMemberCells()
    {
        // With 3 pretenders and 10 members this creates 13 member cells. If both lists are empty
        // the array has length 0, and every later loop over it does nothing.
        uiClanMemberCells = new UiClanMemberCell[pretenders.Count + clanMembers.Count];
        // One skill cell per configured clan skill, independent of the member count.
        uiClanSkillCells = new UiClanSkillCell[SingletonResources<DataCenter>.Instance.ClanSkillManager.ClanSkills.Length];

        for (int i = 0; i < uiClanMemberCells.Length; i++)
        {
            // Cloned under the prefab's parent so the new rows land in the same layout container
            // as the template.
            uiClanMemberCells[i] = Instantiate(uiClanMemberCellPrefab, uiClanMemberCellPrefab.transform.parent);
            // Profile and donation callbacks are bound once here and never changed. The primary
            // and cancel buttons are rebound on every mode switch.
            uiClanMemberCells[i].onClickProfileButton = OnClickProfileButton;
            uiClanMemberCells[i].onClickDonationsButton = OnClickDonationsButton;
        }

        for (int i = 0; i < uiClanSkillCells.Length; i++)
        {
            uiClanSkillCells[i] = Instantiate(uiClanSkillCellPrefab, uiClanSkillCellPrefab.transform.parent);
            uiClanSkillCells[i].onClickUpgrade = OnClickUpgradeSkills;
            // Each skill cell is given its index into ClanSkills. The show methods call Set(i)
            // again later to refresh it.
            uiClanSkillCells[i].Set(i);
        }

        // Both templates are removed once cloning is done, so they never show up as extra rows.
        Destroy(uiClanMemberCellPrefab.gameObject);
        Destroy(uiClanSkillCellPrefab.gameObject);
    }

    /// <summary>
    /// Binds list data to cells in three ranges. Pretenders fill 0..P-1 as Pretender cells with
    /// accept and reject handlers. Members fill P..P+M-1 with data only. Every cell after that is
    /// hidden. With 7 cells, 1 pretender and 5 members (for example after one kick), cells 0 to 5
    /// are filled and cell 6 is hidden. Callers follow it with a show method so member cells get
    /// their mode-specific type and handlers.
    /// </summary>
    private void UpdateClanMemberCells()
    {
        for (int i = 0; i < pretenders.Count; i++)
        {
            uiClanMemberCells[i].gameObject.SetActive(true);
            uiClanMemberCells[i].Set(pretenders[i]);
            uiClanMemberCells[i].onClickButton = OnClickPretendersAcceptButton;
            uiClanMemberCells[i].onClickCancelButton = OnClickPretendersCancelButton;
            // Pretender cells get their type and handlers here rather than in the show methods, so
            // ShowClanPanel only needs to reactivate them.
            uiClanMemberCells[i].SetCellType(UiClanMemberCell.E_CellType.Pretender);
        }

        // Member cells only receive data here. Their cell type and button handlers are left to
        // whichever show method runs next.
        for (int i = 0; i < clanMembers.Count; i++)
        {
            uiClanMemberCells[i + pretenders.Count].gameObject.SetActive(true);
            uiClanMemberCells[i + pretenders.Count].Set(clanMembers[i]);
        }

        // Cells left over after kicks or rejected requests are deactivated, because the array
        // never shrinks.
        for (int i = clanMembers.Count + pretenders.Count; i < uiClanMemberCells.Length; i++)
            uiClanMemberCells[i].gameObject.SetActive(false);
    }

    /// <summary>
    /// Every mode switch starts here so that only the sub-panel chosen afterwards is visible.
    /// </summary>
    private void HideAllPanel()
    {
        uiClanPanel.Hide();
        uiClanControlPanel.Hide();
        uiClanChangeOwnerPanel.Hide();
        uiClanChangeCoOwner.Hide();
        uiUpgradeClanSkillPanel.Hide();
    }

    /// <summary>
    /// Default mode. Skill cells are hidden, and every pretender and member cell is shown. Members
    /// become Normal cells with no primary or cancel action, while pretender cells keep the accept
    /// and reject handlers from UpdateClanMemberCells. The second argument to uiClanPanel.Show is
    /// true only for an owner or co-owner. Cells past the used range are left as
    /// UpdateClanMemberCells set them.
    /// </summary>
    private void ShowClanPanel()
    {
        HideAllPanel();

        for (int i = 0; i < uiClanSkillCells.Length; i++)
            uiClanSkillCells[i].gameObject.SetActive(false);
        // Pretender cells are reactivated because every other mode hides them.
        for (int i = 0; i < pretenders.Count; i++)
        {
            uiClanMemberCells[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < clanMembers.Count; i++)
        {
            uiClanMemberCells[i + pretenders.Count].gameObject.SetActive(true);
            // Clears handlers left by a previous mode (kick, owner change, co-owner selection), so
            // tapping a row in Normal mode triggers none of those actions.
            uiClanMemberCells[i + pretenders.Count].onClickButton = null;
            uiClanMemberCells[i + pretenders.Count].onClickCancelButton = null;
            uiClanMemberCells[i + pretenders.Count].SetCellType(UiClanMemberCell.E_CellType.Normal);
        }

        uiClanPanel.onClickLevelUpButton = OnClickLevelUpButton;
        uiClanPanel.onClickContributionButton = OnClickContributionButton;
        uiClanPanel.onClickExitButton = OnClickClanExitButton;
        // The skill button toggles skill cells in place on this panel instead of switching to a
        // separate sub-panel.
        uiClanPanel.onClickClanSkillButton = () => ShowClanSkills();
        uiClanPanel.onClickControlButton = () => ShowClanControlPanel();
        // Reads ClanManager's ClanMember and its owner and co-owner flags at the moment of
        // showing; the panel is refreshed later through UpdateData.
        uiClanPanel.Show(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember, SingletonMonoBehaviour<ClanManager>.Instance.IsOwner || SingletonMonoBehaviour<ClanManager>.Instance.IsCoowner);
    }

    /// <summary>
    /// Management mode. It hides the skill and pretender cells and hides the current user's own
    /// row, so no kick button appears for them. Every other member becomes a Control cell whose
    /// cancel button starts a kick. All control-panel buttons are wired here, and the owner-change,
    /// co-owner and skill sub-modes all come back to this method through their back buttons.
    /// </summary>
    private void ShowClanControlPanel()
    {
        HideAllPanel();

        for (int i = 0; i < uiClanSkillCells.Length; i++)
            uiClanSkillCells[i].gameObject.SetActive(false);
        for (int i = 0; i < pretenders.Count; i++)
        {
            uiClanMemberCells[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < clanMembers.Count; i++)
        {
            // Rows are matched to the signed-in user by comparing the member id with User.Id.
            if (clanMembers[i].id == User.Id)
            {
                uiClanMemberCells[i + pretenders.Count].gameObject.SetActive(false);
            }
            else
            {
                uiClanMemberCells[i + pretenders.Count].gameObject.SetActive(true);
                uiClanMemberCells[i + pretenders.Count].onClickButton = null;
                // In this mode the cancel button is the kick action; the primary button is
                // cleared.
                uiClanMemberCells[i + pretenders.Count].onClickCancelButton = OnClickClansOwnerMembersKick;
                uiClanMemberCells[i + pretenders.Count].SetCellType(UiClanMemberCell.E_CellType.Control);
            }
        }

        uiClanControlPanel.onClickEditDescriptionButton = OnClickEditDescriptionButton;
        uiClanControlPanel.onClickEditClanColorButton = OnClickEditClanColorButton;
        uiClanControlPanel.onClickOpenButton = OnClickOpenButton;
        uiClanControlPanel.onClickEditClanMessageButton = OnClickEditClanMessageButton;
        uiClanControlPanel.onClickDismissClanButton = OnClickDismissClanButton;
        uiClanControlPanel.onClickEditPretenderMinLvl = OnClickEditPretenderMinLvlButton;
        uiClanControlPanel.onClickEditShortName = OnClickEditShortName;
        // The exit button here shares its handler with the main panel's exit button.
        uiClanControlPanel.onClickExitButton = OnClickClanExitButton;
        uiClanControlPanel.onClickUpgradeSkills = () => ShowClanSkillPanel();
        uiClanControlPanel.onClickSelectCoOwnerButton = () => ShowClanSetCoOwner();
        uiClanControlPanel.onClickChangeOwnerButton = () => ShowClanChangeOwnerPanel();
        uiClanControlPanel.onClickBackButton = () => ShowClanPanel();
        // Only the clan data is passed here, with no owner flag as the main panel receives.
        uiClanControlPanel.Show(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember);
    }

    /// <summary>
    /// Owner-change mode. The layout matches the control panel: skill and pretender cells are
    /// hidden and so is the user's own row. Each other member's primary button asks to hand
    /// ownership to that member, using the ChangeOwner cell type.
    /// </summary>
    private void ShowClanChangeOwnerPanel()
    {
        HideAllPanel();

        for (int i = 0; i < uiClanSkillCells.Length; i++)
            uiClanSkillCells[i].gameObject.SetActive(false);
        for (int i = 0; i < pretenders.Count; i++)
        {
            uiClanMemberCells[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < clanMembers.Count; i++)
        {
            if (clanMembers[i].id == User.Id)
            {
                uiClanMemberCells[i + pretenders.Count].gameObject.SetActive(false);
            }
            else
            {
                uiClanMemberCells[i + pretenders.Count].gameObject.SetActive(true);
                // The primary button carries the transfer request; the cancel button is cleared so
                // no kick stays bound from control mode.
                uiClanMemberCells[i + pretenders.Count].onClickButton = OnClickClansOwnerChange;
                uiClanMemberCells[i + pretenders.Count].onClickCancelButton = null;
                uiClanMemberCells[i + pretenders.Count].SetCellType(UiClanMemberCell.E_CellType.ChangeOwner);
            }
        }

        uiClanChangeOwnerPanel.onClickBackButton = () => ShowClanControlPanel();
        uiClanChangeOwnerPanel.Show();
    }

    /// <summary>
    /// Co-owner selection mode, with three cases per member. The user's own row is hidden. The row
    /// whose id equals ClanManager.CoOwner only gets OnClickCancelCoOwner on its cancel button and
    /// keeps its visibility, primary handler and type from the previous mode. Every other row
    /// becomes a ChangeOwner-type cell whose primary button nominates that member as co-owner.
    /// </summary>
    private void ShowClanSetCoOwner()
    {
        HideAllPanel();

        for (int i = 0; i < uiClanSkillCells.Length; i++)
            uiClanSkillCells[i].gameObject.SetActive(false);
        for (int i = 0; i < pretenders.Count; i++)
        {
            uiClanMemberCells[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < clanMembers.Count; i++)
        {
            if (clanMembers[i].id == User.Id)
            {
                uiClanMemberCells[i + pretenders.Count].gameObject.SetActive(false);
            }
            else if (clanMembers[i].id == SingletonMonoBehaviour<ClanManager>.Instance.CoOwner)
            {
                // The current co-owner's row is not reactivated or re-typed here; only its cancel
                // handler changes.
                uiClanMemberCells[i + pretenders.Count].onClickCancelButton = OnClickCancelCoOwner;
            }
            else
            {
                uiClanMemberCells[i + pretenders.Count].gameObject.SetActive(true);
                uiClanMemberCells[i + pretenders.Count].onClickButton = OnClickSelectCoOwnerButton;
                uiClanMemberCells[i + pretenders.Count].onClickCancelButton = null;
                uiClanMemberCells[i + pretenders.Count].SetCellType(UiClanMemberCell.E_CellType.ChangeOwner);
            }
        }

        uiClanChangeCoOwner.onClickBackButton = () => ShowClanControlPanel();
        uiClanChangeCoOwner.Show();
    }

    /// <summary>
    /// Upgrade mode, reached from the control panel. It hides every member cell, including spare
    /// ones, and shows all skill cells. Each skill cell is re-Set with its index before the panel
    /// appears, so it shows current levels.
    /// </summary>
    private void ShowClanSkillPanel()
    {
        HideAllPanel();

        for (int i = 0; i < uiClanMemberCells.Length; i++)
            uiClanMemberCells[i].gameObject.SetActive(false);

        for (int i = 0; i < uiClanSkillCells.Length; i++)
        {
            uiClanSkillCells[i].gameObject.SetActive(true);
            // Re-setting refreshes each skill cell, since upgrades or contributions may have
            // changed the data since it was created.
            uiClanSkillCells[i].Set(i);
        }

        uiUpgradeClanSkillPanel.onClickBackButton = () => ShowClanControlPanel();
        uiUpgradeClanSkillPanel.Show();
    }

    /// <summary>
    /// Toggles between member rows and skill rows on the main clan panel without calling
    /// HideAllPanel, so uiClanPanel stays visible. Turning it on hides all member cells and shows
    /// and refreshes every skill cell.
    /// </summary>
    private void ShowClanSkills()
    {
        if (!isSkillsShow)
        {
            isSkillsShow = true;

            // The whole member array is hidden, spare cells included.
            for (int i = 0; i < uiClanMemberCells.Length; i++)
                uiClanMemberCells[i].gameObject.SetActive(false);

            for (int i = 0; i < uiClanSkillCells.Length; i++)
            {
                uiClanSkillCells[i].gameObject.SetActive(true);
                // Refreshes each skill cell by index as it is shown.
                uiClanSkillCells[i].Set(i);
            }
        }
        else
        {
            isSkillsShow = false;
            // Turning the skills off re-enables only the cells bound to current requests and
            // members. Spare cells hidden after kicks stay hidden.
            for (int i = 0; i < pretenders.Count + clanMembers.Count; i++)
                uiClanMemberCells[i].gameObject.SetActive(true);

            // Skill cells are hidden again so only member rows remain.
            for (int i = 0; i < uiClanSkillCells.Length; i++)
                uiClanSkillCells[i].gameObject.SetActive(false);
        }


    }

    /// <summary>
    /// Coroutine started once from Show. It waits for the member request, waits one more frame, and
    /// then for an owner or co-owner waits for the pretender request. Only then does it build and
    /// bind cells. Each success callback replaces its list with a new list copied from the received
    /// values. No error callback is given, and if a success callback does not run, that list keeps
    /// its empty initial value and the cells are built from it.
    /// </summary>
    private IEnumerator NetworkProcess()
    {
        var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        var request = SingletonMonoBehaviour<NetworkController>.Instance.ClansMembersGetList((value)=>
        {
            clanMembers = new List<Response.ClanMember>(value);
        }, null);
        // Polls the returned request's isDone once per frame, so the coroutine finishes only after
        // the member request completes.
        while (!request.isDone)
            yield return null;
        yield return null;
        // Pretenders are fetched only for management roles. Otherwise pretenders stays empty and
        // every cell index maps straight to a member.
        if (SingletonMonoBehaviour<ClanManager>.Instance.IsOwner || SingletonMonoBehaviour<ClanManager>.Instance.IsCoowner)
        {
            // The request variable is reused for the second call so the same polling loop can wait
            // on it.
            request = SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerPretendersGetList((value) =>
            {
                pretenders = new List<Response.ClanMember>(value);
            }, null);
            while (!request.isDone)
                yield return null;
        }
        // The order below matters: the cells must exist before UpdateClanMemberCells indexes them,
        // and ShowClanPanel then applies the Normal-mode bindings over the freshly bound data.
        loadingWindow.Hide(false);
        InitClanMemberCells();
        UpdateClanMemberCells();
        ShowClanPanel();
    }

    /// <summary>
    /// Confirms, then asks the server to accept the request. On success the same object moves from
    /// pretenders to the end of clanMembers and members_count goes up by one. The cell total stays
    /// the same, but rows shift. With 2 pretenders and 5 members, the remaining pretender lands in
    /// cell 0 and the accepted one in cell 6. The error branch leaves both lists untouched.
    /// </summary>
    private void OnClickPretendersAcceptButton(Response.ClanMember pretender)
    {
        var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () =>
        {
            // The confirmation dialog is closed before the loading window opens.
            messageWindow.Hide(false);
            var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerPretendersAccept(pretender.id, () =>
            {
                pretenders.Remove(pretender);
                // Adding the same instance keeps its data, so its cell can be refilled without
                // another request.
                clanMembers.Add(pretender);
                SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.members_count++;
                UpdateClanMemberCells();
                // The moved entry's cell was typed Pretender. ShowClanPanel resets every member
                // cell to Normal and clears its handlers, so it must run after the update.
                ShowClanPanel();
                loadingWindow.Hide(false);
                // The result dialog gets a fresh OK handler that only closes it, instead of the
                // accept action bound for the confirmation.
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("msg_clan_pretender_accept"), true);
            }, (code, message) => {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                // Server error codes map to localization keys of the form "error_" + code.
                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });

        };
        messageWindow.onClickCancelButton = () =>
        {
            messageWindow.Hide(true);
        };
        messageWindow.Show(Localization.Instance.Get("msg_clan_pretender_accept_q"), true);
    }

    /// <summary>
    /// Confirms, then rejects the request on the server. On success the entry is removed from
    /// pretenders only. That leaves one cell unused, and UpdateClanMemberCells hides it. With 2
    /// pretenders and 5 members (7 cells), the rest shift down and cell 6 is hidden. ShowClanPanel
    /// then re-types the member rows, which now sit one index lower.
    /// </summary>
    private void OnClickPretendersCancelButton(Response.ClanMember pretender)
    {
        var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () =>
        {
            messageWindow.Hide(false);
            var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerPretendersCancel(pretender.id, () =>
            {
                pretenders.Remove(pretender);
                UpdateClanMemberCells();
                ShowClanPanel();
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("msg_clan_pretender_cancel"), true);
            }, (code, message) => {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });
        };
        messageWindow.onClickCancelButton = () =>
        {
            messageWindow.Hide(true);
        };
        messageWindow.Show(Localization.Instance.Get("msg_clan_pretender_cancel_q"), true);
    }

    /// <summary>
    /// Confirms, then removes a member on the server. On success the entry leaves clanMembers,
    /// members_count goes down by one, and the cells are re-bound. The now-unused last cell is
    /// hidden by UpdateClanMemberCells. The view stays in control mode, since that is where kicks
    /// happen.
    /// </summary>
    private void OnClickClansOwnerMembersKick(Response.ClanMember clanMember)
    {
        var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () =>
        {
            messageWindow.Hide(false);
            var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerMembersKick(clanMember.id, () =>
            {
                clanMembers.Remove(clanMember);
                SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.members_count--;
                UpdateClanMemberCells();
                // ShowClanControlPanel re-applies Control type and kick handlers to the shifted
                // member rows.
                ShowClanControlPanel();
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("msg_clan_members_kick"), true);
            }, (code, message) => {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });
        };
        messageWindow.onClickCancelButton = () =>
        {
            messageWindow.Hide(true);
        };
        messageWindow.Show(Localization.Instance.Get("msg_clan_members_kick_q"), true);
    }

    /// <summary>
    /// Confirms, then transfers ownership to the chosen member. Nothing is patched locally. After
    /// the success message is acknowledged, the clan scene is reloaded so roles and lists come from
    /// fresh data.
    /// </summary>
    private void OnClickClansOwnerChange(Response.ClanMember clanMember)
    {
        var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () =>
        {
            messageWindow.Hide(false);
            var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerChange(clanMember.id, () =>
            {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                    // The reload is tied to the OK button, so the scene changes only after the
                    // user dismisses the success message.
                    SceneController.Instance.LoadScene("Scenes/ClanScene", true);
                };
                messageWindow.Show(Localization.Instance.Get("msg_clan_owner_change"), true);
            }, (code, message) => {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });
        };
        messageWindow.onClickCancelButton = () =>
        {
            messageWindow.Hide(true);
        };
        messageWindow.Show(Localization.Instance.Get("msg_clan_owner_change_q"), true);
    }

    /// <summary>
    /// Confirms a clan level-up, then branches on alliance membership. Without an alliance it sends
    /// the request straight away. In an alliance it adds up the level of every alliance member. If
    /// that sum plus one exceeds GameConfig.allianceMembersCount, a break-alliance dialog must be
    /// confirmed; otherwise a can-leave-alliance dialog is shown. Both alliance branches send the
    /// same request, and every success ends with a clan scene reload.
    /// </summary>
    private void OnClickLevelUpButton()
    {
        var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickCancelButton = () =>
        {
            messageWindow.Hide(true);
        };
        messageWindow.onClickOkButton = () =>
        {
            // The confirmation closes, and its window is reused for the follow-up dialog.
            messageWindow.Hide(false);
            if (SingletonMonoBehaviour<AllianceManager>.Instance.Alliance != null)
            {
                // Example: alliance member levels 3 and 4 with allianceMembersCount 7 give 3 + 4 +
                // 1 = 8 > 7, so the break-alliance text is shown. With allianceMembersCount 8, the
                // can-leave text is shown instead.
                var membersLevel = 0;
                for (int i = 0; i < SingletonMonoBehaviour<AllianceManager>.Instance.Alliance.members.Length; i++)
                {
                    membersLevel += SingletonMonoBehaviour<AllianceManager>.Instance.Alliance.members[i].level;
                }
                if (membersLevel + 1 > SingletonScriptableObject<GameConfig>.Instance.allianceMembersCount)
                {
                    // The window is fetched again and all its handlers are rebound for the
                    // break-alliance question.
                    messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        // The break-alliance dialog closes before the loading window opens and the
                        // request starts.
                        messageWindow.Hide(true);
                        var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                        loadingWindow.Show(false);
                        SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerLevelUp(() =>
                        {
                            loadingWindow.Hide(false);
                            messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                            messageWindow.onClickOkButton = () =>
                            {
                                messageWindow.Hide(true);
                                SceneController.Instance.LoadScene("Scenes/ClanScene", true);
                            };
                            // Clears the cancel handler kept from the earlier dialogs, so the
                            // result message has no cancel action.
                            messageWindow.onClickCancelButton = null;
                            messageWindow.Show(Localization.Instance.Get("msg_clan_levelup"), true);
                        }, (code, message) =>
                        {
                            loadingWindow.Hide(false);
                            messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                            messageWindow.onClickOkButton = () =>
                            {
                                messageWindow.Hide(true);
                            };
                            messageWindow.onClickCancelButton = null;
                            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                        });
                    };
                    messageWindow.onClickCancelButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("msg_clan_levelup_break_alliance"), true);
                }
                else
                {
                    // Replaces the OK handler on the window just hidden and then reopens it with
                    // the can-leave text. This handler does not hide the dialog itself before
                    // starting the request.
                    messageWindow.onClickOkButton = () =>
                    {
                        var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                        loadingWindow.Show(false);
                        SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerLevelUp(() =>
                        {
                            loadingWindow.Hide(false);
                            messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                            messageWindow.onClickOkButton = () =>
                            {
                                messageWindow.Hide(true);
                                SceneController.Instance.LoadScene("Scenes/ClanScene", true);
                            };
                            // Removes the leftover cancel handler before the result message is
                            // shown.
                            messageWindow.onClickCancelButton = null;
                            messageWindow.Show(Localization.Instance.Get("msg_clan_levelup"), true);
                        }, (code, message) =>
                        {
                            loadingWindow.Hide(false);
                            messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                            messageWindow.onClickOkButton = () =>
                            {
                                messageWindow.Hide(true);
                            };
                            messageWindow.onClickCancelButton = null;
                            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                        });
                    };
                    messageWindow.onClickCancelButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("msg_clan_can_leave_alliance"), true);
                }
            }
            else
            {
                // Not in an alliance, so the level-up request goes out without a second
                // confirmation.
                var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                loadingWindow.Show(false);
                SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerLevelUp(() =>
                {
                    loadingWindow.Hide(false);
                    messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                        SceneController.Instance.LoadScene("Scenes/ClanScene", true);
                    };
                    // Unlike the alliance branches, no cancel handler is cleared before this
                    // message.
                    messageWindow.Show(Localization.Instance.Get("msg_clan_levelup"), true);
                }, (code, message) =>
                {
                    loadingWindow.Hide(false);
                    messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                });
            }
        };
        messageWindow.Show(Localization.Instance.Get("msg_clan_levelup_q"), true);
    }

    /// <summary>
    /// Opens the contribution window and deducts the crystals before the request is sent. Success
    /// adds the amount to the clan's total_rubies and refreshes the clan panel and skill cells.
    /// Failure refunds the crystals. For example, with 1000 crystals, contributing 200 shows 800
    /// during the request, stays at 800 on success, and returns to 1000 on error.
    /// </summary>
    private void OnClickContributionButton()
    {
        var contributionClanWindow = WindowManager.Instance.GetWindow<ContributionClanWindow>();
        contributionClanWindow.onClickCloseButton = () =>
        {
            contributionClanWindow.Hide(true);
        };
        contributionClanWindow.onClickContributeButton = (value) =>
        {
            // The contribution window closes as soon as an amount is chosen, before the request is
            // sent.
            contributionClanWindow.Hide(true);
            var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonResources<DataCenter>.Instance.Crystals -= value;
            // Persists the deducted balance through Unity's PlayerPrefs before the network call.
            PlayerPrefs.Save();
            SingletonMonoBehaviour<NetworkController>.Instance.ClansMembersAddRubies(value, () =>
            {
                SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.total_rubies += value;
                // Passes the same owner-or-co-owner flag as ShowClanPanel, so the panel's
                // management state stays consistent.
                uiClanPanel.UpdateData(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember, SingletonMonoBehaviour<ClanManager>.Instance.IsOwner || SingletonMonoBehaviour<ClanManager>.Instance.IsCoowner);
                // Every skill cell is refreshed, including hidden ones, after total_rubies
                // changes.
                for (int i = 0; i < uiClanSkillCells.Length; i++)
                    uiClanSkillCells[i].UpdateCell();
                loadingWindow.Hide(false);
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("msg_clan_contribute"), true);
            }, (code, message) =>
            {
                // Refund on failure, saved again so the stored balance matches the restored value.
                SingletonResources<DataCenter>.Instance.Crystals += value;
                PlayerPrefs.Save();
                loadingWindow.Hide(false);
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });
        };
        contributionClanWindow.Show(true);
    }

    /// <summary>
    /// Confirms, then leaves the clan on the server. No local list is changed. After the success
    /// message is acknowledged, the siege is cleared and the clan scene is reloaded.
    /// </summary>
    private void OnClickClanExitButton()
    {
        var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickCancelButton = () =>
        {
            messageWindow.Hide(true);
        };
        messageWindow.onClickOkButton = () =>
        {
            messageWindow.Hide(false);
            var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansMembersExit(() =>
            {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                    // The siege is cleared before the reload, so the new scene does not start with
                    // the old clan's siege.
                    SingletonResources<DataCenter>.Instance.SiegeManager.SetSiege(null);
                    SceneController.Instance.LoadScene("Scenes/ClanScene", true);
                };
                messageWindow.Show(Localization.Instance.Get("msg_clan_exit"), true);
            }, (code, message) =>
            {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });
        };
        messageWindow.Show(Localization.Instance.Get("msg_clan_exit_q"), true);
    }

    /// <summary>
    /// Opens the input window prefilled with the current description and limited to
    /// GameConfig.clanDescriptionCharacterLimit. Empty input shows a warning and keeps the input
    /// window open. Otherwise the input closes and the description is sent. On success
    /// ClanManager's description is updated and the control panel is refreshed.
    /// </summary>
    private void OnClickEditDescriptionButton()
    {
        var inputWindow = WindowManager.Instance.GetWindow<InputWindow>();
        inputWindow.onClickOkButton = (value) =>
        {
            // Null and empty strings are both rejected here, and the input window stays open for
            // another try.
            if (String.IsNullOrEmpty(value))
            {
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("msg_input_text_empty"), true);
            }
            else
            {
                // The input window closes only on the valid path, just before the request.
                inputWindow.Hide(true);
                var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                loadingWindow.Show(false);
                SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerSetDescription(value, () =>
                {
                    // The local copy changes only after the server accepts the new text.
                    SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.description = value;
                    uiClanControlPanel.UpdateData(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember);
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("msg_clan_description"), true);
                }, (code, message) =>
                {
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                });
            }
        };
        inputWindow.onClickCloseButton = () =>
        {
            inputWindow.Hide(true);
        };
        inputWindow.Show(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.description, SingletonScriptableObject<GameConfig>.Instance.clanDescriptionCharacterLimit, true);
    }

    /// <summary>
    /// Fetches the colors the clan may use and their price before showing anything, so the colors
    /// window opens only after that response. Buying adds the id to AvailableClanColorIds and
    /// subtracts ClanColorPrice from total_rubies. Selecting calls SetClanColorId. Both refresh the
    /// open window. The same loading window is shown again for each nested request.
    /// </summary>
    private void OnClickEditClanColorButton()
    {
        var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerGetColorList((response) =>
        {
            loadingWindow.Hide(false);
            // A copied list is stored so that later purchases can append to it.
            SingletonMonoBehaviour<ClanManager>.Instance.AvailableClanColorIds = new List<int>(response.color_ids);
            // The stored price is reused when a purchase succeeds below.
            SingletonMonoBehaviour<ClanManager>.Instance.ClanColorPrice = response.cost;
            var clanColorsWindow = WindowManager.Instance.GetWindow<ClanColorsWindow>();
            clanColorsWindow.onClickCloseButton = () =>
            {
                clanColorsWindow.Hide(true);
            };
            clanColorsWindow.onClickBuyButton = (value) =>
            {
                loadingWindow.Show(false);
                SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerBuyColor(value, () =>
                {
                    loadingWindow.Hide(false);
                    SingletonMonoBehaviour<ClanManager>.Instance.AvailableClanColorIds.Add(value);
                    // Uses the price from the initial fetch. With a price of 500 and 2000 rubies,
                    // the clan shows 1500 afterwards.
                    SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.total_rubies -= SingletonMonoBehaviour<ClanManager>.Instance.ClanColorPrice;
                    // The colors window stays open and is refreshed after each purchase or
                    // selection.
                    clanColorsWindow.UpdateData();
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("msg_clan_buy_color"), true);
                }, (code, message) =>
                {
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                });
            };
            clanColorsWindow.onClickSelectButton = (value) =>
            {
                loadingWindow.Show(false);
                SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerSetColor(value, () =>
                {
                    loadingWindow.Hide(false);
                    SingletonMonoBehaviour<ClanManager>.Instance.SetClanColorId(value);
                    clanColorsWindow.UpdateData();
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("msg_clan_set_color"), true);
                }, (code, message) =>
                {
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                });
            };
            clanColorsWindow.Show(true);
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
    }

    /// <summary>
    /// Receives the requested open state from the control panel. Is_open is stored only after the
    /// server confirms it, and the panel is refreshed. The success message key follows the value:
    /// msg_clan_open for true, msg_clan_close for false.
    /// </summary>
    private void OnClickOpenButton(bool value)
    {
        var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerSetOpen(value, () =>
        {
            SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.is_open = value;
            loadingWindow.Hide(false);
            uiClanControlPanel.UpdateData(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember);
            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get(value ? "msg_clan_open" : "msg_clan_close"), true);
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
    }

    /// <summary>
    /// Same flow as the description edit, but limited to GameConfig.chatMessageCharacterLimit. On
    /// success the text is stored through ClanManager.SetClanMessage, and uiClanControlPanel is not
    /// refreshed here.
    /// </summary>
    private void OnClickEditClanMessageButton()
    {
        var inputWindow = WindowManager.Instance.GetWindow<InputWindow>();
        inputWindow.onClickOkButton = (value) =>
        {
            if (String.IsNullOrEmpty(value))
            {
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("msg_input_text_empty"), true);
            }
            else
            {
                inputWindow.Hide(true);
                var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                loadingWindow.Show(false);
                SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerSetMessage(value, () =>
                {
                    // The message is stored through ClanManager's setter rather than written
                    // straight into ClanMember.
                    SingletonMonoBehaviour<ClanManager>.Instance.SetClanMessage(value);
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("msg_clan_message"), true);
                }, (code, message) =>
                {
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                });
            }
        };
        inputWindow.onClickCloseButton = () =>
        {
            inputWindow.Hide(true);
        };
        inputWindow.Show(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.message, SingletonScriptableObject<GameConfig>.Instance.chatMessageCharacterLimit, true);
    }

    /// <summary>
    /// Checks only the minimum length here. The maximum, clanShortNameCharacterMax, is passed to
    /// InputWindow.Show as its character limit. For example, with a minimum of 2, entering "A"
    /// shows the too-short message and keeps the input open. On success short_name is updated and
    /// the control panel refreshed.
    /// </summary>
    private void OnClickEditShortName()
    {
        var inputWindow = WindowManager.Instance.GetWindow<InputWindow>();
        inputWindow.onClickOkButton = (value) =>
        {
            // Unlike the description and message edits, an empty string fails this check only when
            // the configured minimum is above zero.
            if(value.Length < SingletonScriptableObject<GameConfig>.Instance.clanShortNameCharacterMin)
            {
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("msg_clan_short_name_characters_min"), true);
            }
            else
            {
                inputWindow.Hide(true);
                var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                loadingWindow.Show(false);
                SingletonMonoBehaviour<NetworkController>.Instance.ClansShortName(value, () =>
                {
                    SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.short_name = value;
                    uiClanControlPanel.UpdateData(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember);
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("msg_clan_change_short_name"), true);
                }, (code, message) =>
                {
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                });
            }
        };
        inputWindow.onClickCloseButton = () =>
        {
            inputWindow.Hide(true);
        };
        inputWindow.Show(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.short_name, SingletonScriptableObject<GameConfig>.Instance.clanShortNameCharacterMax, true);
    }

    /// <summary>
    /// Confirms dismissal. If the user owns the current alliance, a second confirmation with
    /// break-alliance text is needed, and success also clears the siege before the reload.
    /// Otherwise the request goes out right after the first confirmation, and success only reloads
    /// the scene. Both branches reuse the same messageWindow reference instead of fetching it
    /// again.
    /// </summary>
    private void OnClickDismissClanButton()
    {
        var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickCancelButton = () =>
        {
            messageWindow.Hide(true);
        };
        messageWindow.onClickOkButton = () =>
        {
            messageWindow.Hide(false);
            // Both conditions are needed: there must be an alliance and its owner_id must equal
            // the current user's id.
            if (SingletonMonoBehaviour<AllianceManager>.Instance.Alliance != null && User.Id == SingletonMonoBehaviour<AllianceManager>.Instance.Alliance.owner_id)
            {
                // Rebinds the window's handlers and reopens it with the break-alliance question.
                messageWindow.onClickOkButton = () =>
                {
                    var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                    loadingWindow.Show(false);
                    SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerDismiss(() =>
                    {
                        loadingWindow.Hide(false);
                        messageWindow.onClickOkButton = () =>
                        {
                            messageWindow.Hide(true);
                            SingletonResources<DataCenter>.Instance.SiegeManager.SetSiege(null);
                            SceneController.Instance.LoadScene("Scenes/ClanScene", true);
                        };
                        // Removes the cancel handler bound for the break-alliance question before
                        // the success message.
                        messageWindow.onClickCancelButton = null;
                        messageWindow.Show(Localization.Instance.Get("msg_clan_dismiss"), true);
                    }, (code, message) =>
                    {
                        loadingWindow.Hide(false);
                        messageWindow.onClickOkButton = () =>
                        {
                            messageWindow.Hide(true);
                        };
                        messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                    });
                };
                messageWindow.onClickCancelButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("msg_clan_dismiss_break_alliance"), true);
            }
            else
            {
                // Not the alliance owner, so the dismiss request goes out immediately.
                var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                loadingWindow.Show(false);
                SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerDismiss(() =>
                {
                    loadingWindow.Hide(false);
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                        SceneController.Instance.LoadScene("Scenes/ClanScene", true);
                    };
                    messageWindow.Show(Localization.Instance.Get("msg_clan_dismiss"), true);
                }, (code, message) =>
                {
                    loadingWindow.Hide(false);
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                });
            }
        };
        messageWindow.Show(Localization.Instance.Get("msg_clan_dismiss_q"), true);
    }

    /// <summary>
    /// Shows the tapped member's profile by id. Its message button closes the profile and passes
    /// the chosen id to ChatController.onChatTabReady to open a chat.
    /// </summary>
    private void OnClickProfileButton(Response.ClanMember clanMember)
    {
        var profileWindow = WindowManager.Instance.GetWindow<ProfileWindow>();
        profileWindow.onClickCloseButton = () => profileWindow.Hide(true);
        profileWindow.onClickMessageButton = (id) =>
        {
            profileWindow.Hide(true);
            ChatController.onChatTabReady.Invoke(id);
        };
        profileWindow.Show(clanMember.id, true);
    }

    /// <summary>
    /// Opens the donations window for the given id only for an owner or co-owner. For anyone else
    /// the tap does nothing.
    /// </summary>
    private void OnClickDonationsButton(int id)
    {
        if (SingletonMonoBehaviour<ClanManager>.Instance.IsOwner || SingletonMonoBehaviour<ClanManager>.Instance.IsCoowner)
        {
            var clanDonationsWindow = WindowManager.Instance.GetWindow<ClanDonationsWindow>();
            clanDonationsWindow.onClickCloseButton = () => clanDonationsWindow.Hide(true);
            clanDonationsWindow.Show(id, true);
        }
    }

    /// <summary>
    /// Confirms, then appoints the chosen member as co-owner. Success reloads the clan scene after
    /// the message is acknowledged, so the new role shows without local patching.
    /// </summary>
    private void OnClickSelectCoOwnerButton(Response.ClanMember clanMember)
    {
        var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () =>
        {
            messageWindow.Hide(false);
            var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerSetCoOwner(clanMember.id, () =>
            {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                    SceneController.Instance.LoadScene("Scenes/ClanScene", true);
                };
                messageWindow.Show(Localization.Instance.Get("msg_clan_owner_set_coowner"), true);
            }, (code, message) =>
            {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });
        };
        messageWindow.onClickCancelButton = () =>
        {
            messageWindow.Hide(true);
        };
        messageWindow.Show(Localization.Instance.Get("msg_clan_owner_set_coowner_q"), true);
    }

    /// <summary>
    /// Reads a number for the minimum stage required of join requests. The input window closes
    /// before parsing, so a bad value only shows the parse message. Non-numeric text is rejected. A
    /// negative number is sent and stored as its absolute value: "-15" becomes 15 and is saved in
    /// pretender_min_stage after the server accepts it.
    /// </summary>
    private void OnClickEditPretenderMinLvlButton()
    {
        var inputWindow = WindowManager.Instance.GetWindow<InputWindow>();
        inputWindow.onClickOkButton = (value) =>
        {
            // Hiding first means the user must reopen the editor to retry after a parse error.
            inputWindow.Hide(true);
            int highestStage = 0;
            if (int.TryParse(value, out highestStage))
            {
                var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                loadingWindow.Show(false);
                // The same absolute value goes into the request and into the local field, so both
                // stay equal.
                SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerSetPretendersHighestStage(Mathf.Abs(highestStage), () =>
                {
                    SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.pretender_min_stage = Mathf.Abs(highestStage);
                    uiClanControlPanel.UpdateData(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember);
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("msg_clan_set_pretenders_min_stage"), true);
                }, (code, message) =>
                {
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                });
            }
            else
            {
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("msg_clan_set_pretenders_min_stage_parse"), true);
            }
        };
        inputWindow.onClickCloseButton = () =>
        {
            inputWindow.Hide(true);
        };
        // Opens with empty text and 0 as the limit argument.
        inputWindow.Show("", 0, true);
    }

    /// <summary>
    /// Confirms, then asks the server to remove the current co-owner. Success reloads the clan
    /// scene after acknowledgement instead of patching roles locally.
    /// </summary>
    private void OnClickCancelCoOwner(Response.ClanMember clanMember)
    {
        var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () =>
        {
            messageWindow.Hide(false);
            var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansOnwerCoOwnerCancel(() =>
            {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                    SceneController.Instance.LoadScene("Scenes/ClanScene", true);
                };
                messageWindow.Show(Localization.Instance.Get("msg_clan_owner_cancel_coowner"), true);
            }, (code, message) =>
            {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });
        };
        messageWindow.onClickCancelButton = () =>
        {
            messageWindow.Hide(true);
        };
        messageWindow.Show(Localization.Instance.Get("msg_clan_owner_cancel_coowner_q"), true);
    }


    /// <summary>
    /// Confirms a skill upgrade, with the prompt showing the next level (Level + 1, so a level-3
    /// skill prompts for 4). On success it deducts the skill's crystal cost from total_rubies and
    /// its clan-point cost from points, then calls ClanSkillManager.UpgradeSkill. After that it
    /// refreshes the clan panel, the upgrade panel and every skill cell.
    /// </summary>
    private void OnClickUpgradeSkills(ClanSkill clanSkil)
    {
        var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () =>
        {

            messageWindow.Hide(false);
            var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClanSkillUpgrade(clanSkil.id, () =>
            {

                // UPDATE CLN MANAGER
                loadingWindow.Hide(false);
                // Costs are read before UpgradeSkill runs, so the amounts deducted are those the
                // skill reports at that moment.
                SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.total_rubies -= (long)clanSkil.CostCrystals;
                SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.points -= clanSkil.CostClanPoints;
                SingletonResources<DataCenter>.Instance.ClanSkillManager.UpgradeSkill(clanSkil);

                // Passes the same management flag as ShowClanPanel so the main panel shows the
                // reduced rubies and points.
                uiClanPanel.UpdateData(SingletonMonoBehaviour<ClanManager>.Instance.ClanMember, SingletonMonoBehaviour<ClanManager>.Instance.IsOwner || SingletonMonoBehaviour<ClanManager>.Instance.IsCoowner);
                uiUpgradeClanSkillPanel.UpdateContent();

                // UPDATE SKILL CELL
                for (int i = 0; i < uiClanSkillCells.Length; i++)
                    uiClanSkillCells[i].UpdateCell();
                uiUpgradeClanSkillPanel.UpdateContent();

                // SHOW MESSAGE
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("msg_clan_skill_upgrade_success"), true);
            }, (code, message) =>
            {
                loadingWindow.Hide(false);
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });
        };
        messageWindow.onClickCancelButton = () =>
        {
            messageWindow.Hide(true);
        };
        // Level + 1 is filled into the localized prompt as its format argument.
        messageWindow.Show(string.Format(Localization.Instance.Get("msg_clan_skill_upgrade"), clanSkil.Level + 1), true);
    }

}
