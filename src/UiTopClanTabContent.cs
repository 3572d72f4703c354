/*
 * Paged list of top clans in a tab. It is used for applying to a clan as a pretender and, in
 * alliance mode, for sending or cancelling alliance invites. A fixed pool of cells is cloned once
 * from a prefab. Each page request goes through QueryClansGetList to NetworkController, and
 * SetData copies the response into the pool and hides unused cells. The isAllianceInvite flag, set
 * by the two Show overloads, picks which network call the cell buttons make. Fetched data is kept,
 * so reopening the tab only updates the cells' mode and does not query again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiTopClanTabContent : UiTabContent
{
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private UiClanCell uiClanCellPrefab;
    [SerializeField]
    private UiPageNumbers uiPageNumbers;
    [SerializeField]
    private int uiClanCellMax;

    [Space]
    [SerializeField]
    private UiAllianceTabContent uiAllianceTabContent;
    [SerializeField]
    private Button backToAllianceButton;
    [SerializeField]
    private RectTransform scrollRectTransform;
    [SerializeField]
    private Vector2 normalScrollViewSize;
    [SerializeField]
    private Vector2 allianceScrollViewSize;

    /// <summary>
    /// Set by whichever Show overload ran last; the create and cancel handlers branch on it.
    /// </summary>
    private bool isAllianceInvite;
    private UiClanCell[] uiClanCells;
    /// <summary>
    /// Last page received. It stays null until the first response, and SetData uses that to set up
    /// the page numbers only once.
    /// </summary>
    private Response.ClansListData clansListData;
    /// <summary>
    /// Page selected on the first SetData. It is 1 unless plain Show computes it from the pretender
    /// clan's rating.
    /// </summary>
    private int pretenderPageNumber = 1;

    protected override void Init()
    {
        base.Init();

        // Each cell is cloned under the prefab's parent, wired to this tab's handlers and hidden.
        // The prefab is then destroyed, so only the pool remains.
        uiClanCells = new UiClanCell[this.uiClanCellMax];
        for (int loop = 0; loop < uiClanCells.Length; loop++)
        {
            uiClanCells[loop] = Instantiate(uiClanCellPrefab, uiClanCellPrefab.transform.parent);
            uiClanCells[loop].onClickCreatePretenderButton = new System.Action<int>(OnClickClanCreatePretenderButton);
            uiClanCells[loop].onClickCancelPretenderButton = new System.Action<int>(OnClickClanCancelPretenderButton);
            uiClanCells[loop].onClickInfoButton = new System.Action<int>(OnClickClanInfoButton);
            uiClanCells[loop].gameObject.SetActive(false);
        }
        Destroy(this.uiClanCellPrefab.gameObject);

        this.uiPageNumbers.Init();
        this.uiPageNumbers.onClickButton = new System.Action<int>(OnClickPageNumberButton);
    }

    /// <summary>
    /// Checks the player's current pretender clan first, then the loaded page, and returns null if
    /// neither has the id.
    /// </summary>
    private Response.Clan GetClan(int clanId)
    {
        if (ClanManager.Instance.ClanPretender != null && ClanManager.Instance.ClanPretender.id == clanId)
            return ClanManager.Instance.ClanPretender;

        for (int loop = 0; loop < this.clansListData.clans.Length; loop++)
            if (this.clansListData.clans[loop].id == clanId)
                return this.clansListData.clans[loop];
        return null;
    }

    private void OnClickPageNumberButton(int pageNumber)
    {
        uiPageNumbers.SetCurrentPageNumber(pageNumber);
        // Converts the 1-based page to an offset: with 10 cells per page, page 3 requests 10 clans
        // from index 20.
        QueryClansGetList((uiPageNumbers.CurrentPageNumber - 1) * this.uiClanCellMax, this.uiClanCellMax);
    }

    private void OnClickClanCreatePretenderButton(int clanId)
    {
        Debug.Log("OnClickClanCreatePretenderButton: " + clanId);
        // Если стадия меньше чем пороговый в клане, то сообщение
        if (isAllianceInvite)
        {
            // Alliance mode: a loading window covers the invite request, and a message then
            // reports success or the localized error for the returned code.
            var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            NetworkController.Instance.AllianceSendInvite(clanId, 
                () =>
                {
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () => messageWindow.Hide();
                    messageWindow.Show(Localization.Instance.Get("msg_alliance_invite_sended"));
                }, 
                (code, message) =>
                {
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () => messageWindow.Hide();
                    messageWindow.Show(Localization.Instance.Get("error_" + code));
                });
        }
        else
        {
            // Clan mode: when the stage check fails, only a message is shown and no request is
            // sent.
            var clan = GetClan(clanId);
            if (clan.pretender_min_stage > Statistics.HighestStage)
            {
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => messageWindow.Hide();
                messageWindow.Show(Localization.Instance.Get("msg_clan_pretender_lvl_to_small"));
            }
            else
            {
                var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                loadingWindow.Show(false);
                NetworkController.Instance.ClansPretendersCreate(clanId,
                    () =>
                    {
                        loadingWindow.Hide(false);
                        var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                        messageWindow.onClickOkButton = () =>
                        {
                            messageWindow.Hide();
                            // The clan scene loads only after the player dismisses the success
                            // message.
                            SceneController.Instance.LoadScene(Config.SCENE_CLAN_PATH);
                        };
                        messageWindow.Show(Localization.Instance.Get("msg_clan_pretender_create"));
                    },
                    (code, message) =>
                    {
                        loadingWindow.Hide(false);
                        var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                        messageWindow.onClickOkButton = () => messageWindow.Hide();
                        messageWindow.Show(Localization.Instance.Get("error_" + code));
                    });
            }
        }
    }

    private void OnClickClanCancelPretenderButton(int clanId)
    {
        Debug.Log("OnClickClanCancelPretenderButton: " + clanId);
        if (isAllianceInvite)
        {
            var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            NetworkController.Instance.AllianceCancelInvite(clanId,
                () =>
                {
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () => messageWindow.Hide();
                    messageWindow.Show(Localization.Instance.Get("msg_alliance_cancel_invite"));
                },
                (code, message) =>
                {
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () => messageWindow.Hide();
                    messageWindow.Show(Localization.Instance.Get("error_" + code));
                });
        }
        else
        {
            // In clan mode, only the player's own pretender application can be cancelled, so
            // clicks for any other clan are ignored; the cancel request itself takes no clan id.
            if (ClanManager.Instance.ClanPretender.id != clanId)
                return;

            var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            NetworkController.Instance.ClansPretendersCancel(
                () =>
                {
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide();
                        SceneController.Instance.LoadScene(Config.SCENE_CLAN_PATH);
                    };
                    messageWindow.Show(Localization.Instance.Get("msg_clan_pretender_cancel"));
                },
                (code, message) =>
                {
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () => messageWindow.Hide();
                    messageWindow.Show(Localization.Instance.Get("error_" + code));
                });
        }
    }

    private void OnClickClanInfoButton(int clanId)
    {
        Debug.Log("OnClickClanInfoButton: " + clanId);
        var clanInfoWindow = WindowManager.Instance.GetWindow<ClanInfoWindow>();
        clanInfoWindow.onClickCloseButton = () =>
        {
            clanInfoWindow.Hide();
        };
        // The info window's pretender buttons call this tab's handlers with the same clan id, so
        // they follow whichever mode is current.
        clanInfoWindow.onClickCreatePretenderButton = () => OnClickClanCreatePretenderButton(clanId);
        clanInfoWindow.onClickCancelPretenderButton = () => OnClickClanCancelPretenderButton(clanId);
        clanInfoWindow.Show(GetClan(clanId));
    }

    public override void Show()
    {
        base.Show();

        // Plain Show always switches to clan mode, hides the back button and uses the normal
        // scroll size.
        isAllianceInvite = false;
        backToAllianceButton.gameObject.SetActive(isAllianceInvite);
        scrollRectTransform.offsetMax = normalScrollViewSize;
        // If data is loaded, only the cells' mode is refreshed. Otherwise the first request opens
        // on the page holding the pretender clan, or on the first page.
        if (clansListData != null)
        {
            for (int loop = 0; loop < uiClanCells.Length; loop++)
                uiClanCells[loop].UpdateCell(isAllianceInvite);
        }
        else
        {
            if (ClanManager.Instance.ClanPretender != null)
            {
                // Rating is used as a 1-based position: with 10 cells per page, rating 25 gives
                // ceil(2.5) = page 3 and offset 20.
                this.pretenderPageNumber = Mathf.CeilToInt((float)ClanManager.Instance.ClanPretender.rating / this.uiClanCellMax);
                QueryClansGetList((this.pretenderPageNumber - 1) * this.uiClanCellMax, this.uiClanCellMax);
            }
            else
            {
                QueryClansGetList(0, this.uiClanCellMax);
            }
        }
    }

    public void Show(bool isAllianceInvite)
    {
        base.Show();

        // Alliance mode shows the back button and uses the alliance scroll size. With no data
        // loaded yet, it always fetches the first page.
        backToAllianceButton.gameObject.SetActive(isAllianceInvite);
        scrollRectTransform.offsetMax = allianceScrollViewSize;
        this.isAllianceInvite = isAllianceInvite;
        if (clansListData != null)
        {
            for (int loop = 0; loop < uiClanCells.Length; loop++)
                uiClanCells[loop].UpdateCell(isAllianceInvite);
        }
        else
        {
            QueryClansGetList(0, this.uiClanCellMax);
            Debug.Log(isAllianceInvite);
        }
    }

    private void SetData(Response.ClansListData value)
    {
        // Only on the first response: page buttons are built from the total count and page size,
        // then pretenderPageNumber is selected.
        if (clansListData == null)
        {
            uiPageNumbers.InitData(value.total_count, this.uiClanCellMax);
            uiPageNumbers.SetCurrentPageNumber(this.pretenderPageNumber);
        }

        this.clansListData = value;
        // Cells beyond the number of returned clans are hidden. For example, a last page of 4
        // clans with 10 cells leaves 6 cells hidden.
        for (int loop = 0; loop < uiClanCells.Length; loop++)
            if (this.clansListData.clans.Length > loop)
            {
                uiClanCells[loop].SetClan(clansListData.clans[loop], isAllianceInvite);
                uiClanCells[loop].gameObject.SetActive(true);
            }
            else
                uiClanCells[loop].gameObject.SetActive(false);
    }

    public void OnClickBackToAllianceButton()
    {
        backToAllianceButton.gameObject.SetActive(false);
        // Hides this tab and shows the alliance tab in its place.
        this.Hide();
        this.uiAllianceTabContent.Show();
    }

    private void QueryClansGetList(int startIndex, int count)
    {
        // The loading window covers the request. On success the cells are filled before it is
        // hidden. On failure the previous data stays and the localized error for the code is
        // shown.
        var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        NetworkController.Instance.ClansGetList(startIndex, count,
            (value) =>
            {
                SetData(value);
                loadingWindow.Hide(false);
            },
            (code, message) =>
            {
                loadingWindow.Hide(false);
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => messageWindow.Hide();
                messageWindow.Show(Localization.Instance.Get("error_" + code));
            });
    }
}
