/*
 * Shows the clan building map. Each UiMapItem in the serialized array is paired by index with a
 * building: first from local DataCenter data in Init, then from the server list fetched on Show.
 * SetData marks an item as joined when it is the current siege's building, and gives it a colored
 * flag when the building has an owner clan. Clicking an item fetches that building's details and
 * opens BuildingInfoWindow. Its join button checks rubies against the building cost, asks for
 * confirmation and sends the siege join request. A successful join clears the local siege and
 * reloads the clan scene.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 내 클랜 탭 UI 에 있는 지도 탭 UI 지도 정보, ClansController 에서 초기화
/// </summary>
public class UiMapTabContent : UiTabContent
{
    [SerializeField] private Image mapImage;    // 클랜 건물들의 지도 이미지
    [SerializeField] private UiMapItem[] uiMapItems;    // UI MapItems
    /// <summary>
    /// Server building list. It stays null until a fetch succeeds, and Show uses that to decide
    /// whether to query.
    /// </summary>
    private Response.Building[] buildings;

    /// <summary>
    /// 초기화 함수
    /// </summary>
    protected override void Init()
    {
        base.Init();
        // The asset name is "Map_" followed by the current Localization.Language value, so each
        // language can have its own map image.
        mapImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "Map_" + Localization.Instance.Language);

        // 건물 개수만큼 UI를 셋팅
        for (int i = 0; i < SingletonResources<DataCenter>.Instance.BuildingManager.Buildings.Length; i++)
        {
            // uiMapItems needs at least as many entries as BuildingManager.Buildings, because both
            // are indexed by the same i.
            Building building = SingletonResources<DataCenter>.Instance.BuildingManager.Buildings[i];
            // Items start with no joined mark and no flag; flagColor falls back to default.
            uiMapItems[i].Set(building.id, false, false);
            uiMapItems[i].onClickButton = OnClickMapItemButton;
        }
    }

    /// <summary>
    /// 건물의 자세한 정보를 보여주는 함수(버튼을 클릭하면 나옴)
    /// </summary>
    /// <param name="buildingId"></param>
    private void OnClickMapItemButton(int buildingId)
    {
        // The loading window covers the building query until either callback hides it.
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);

        // 건물 정보 불러옴.
        SingletonMonoBehaviour<NetworkController>.Instance.ClansBuildingsGet(buildingId, (Response.ClansBuildingsData data) =>
        {
            loadingWindow.Hide(false);

            BuildingInfoWindow buildingWindow = WindowManager.Instance.GetWindow<BuildingInfoWindow>();
            buildingWindow.onClickJoinButton = () =>
            {
                // 공성전 참여하기
                if (SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.total_rubies >= data.building.cost)
                {
                    // Reached when total_rubies is at least the cost, so 100 rubies against a cost
                    // of 100 goes to confirmation. The value comes from ClanManager's member data,
                    // not from this server response.
                    MessageWindow joinWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    joinWindow.onClickOkButton = () =>
                    {
                        joinWindow.Hide(false);
                        // The building id comes from the fetched server data, not from the clicked
                        // item.
                        QueryBuildingJoin(data.building.id);
                    };
                    joinWindow.onClickCancelButton = () =>
                    {
                        joinWindow.Hide(true);
                    };
                    // The cost is formatted with ToDecimalDisplay before it is placed into the
                    // localized question.
                    joinWindow.Show(string.Format(Localization.Instance.Get("msg_siege_join_q"), data.building.cost.ToDecimalDisplay()), true);
                }
                else
                {
                    // 루비가 부족하다.
                    MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(string.Format(Localization.Instance.Get("msg_siege_high_price"), data.building.cost.ToDecimalDisplay()), true);
                }
            };
            buildingWindow.onClickCloseButton = () =>
            {
                buildingWindow.Hide(true);
            };
            // The window receives the building together with its joining clans and its history
            // clans from the same response.
            buildingWindow.Show(data.building, data.join_clans, data.history_clans, true);

        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            MessageWindow errorWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            errorWindow.onClickOkButton = () =>
            {
                errorWindow.Hide(true);
            };
            errorWindow.Show(Localization.Instance.Get("error_" + code), true);

        });
    }

    /// <summary>
    /// 활성화 함수
    /// </summary>
    public override void Show()
    {
        base.Show();

        // A failed fetch leaves buildings null, so the next Show retries; after one success the
        // list is not fetched again.
        if (buildings == null)
        {
            QueryClansGetList();
        }
    }

    /// <summary>
    /// UI데이터 셋팅 함수
    /// </summary>
    /// <param name="buildings"></param>
    private void SetData(Response.Building[] buildings)
    {
        this.buildings = buildings;

        // May be null, which is checked below before the siege building id is compared.
        Siege siege = SingletonResources<DataCenter>.Instance.SiegeManager.Siege;

        for (int i = 0; i < buildings.Length; i++)
        {
            // An owner id of 0 or less means no owner. ownerClan is then null, the flag stays
            // hidden, and color index 0 is read but not seen.
            Response.ClanShort ownerClan = buildings[i].owner_clan.id > 0 ? buildings[i].owner_clan : null;
            // The joined mark needs a non-null siege with a non-null building whose id matches
            // this building.
            uiMapItems[i].Set(buildings[i].id,
                siege != null && siege.Building != null && siege.Building.id == buildings[i].id,
                ownerClan != null, SingletonScriptableObject<GameConfig>.Instance.clanColors[ownerClan != null ? ownerClan.color_id : 0]);
        }
    }

    /// <summary>
    /// 클랜 건물 목록을 불러오는 함수
    /// </summary>
    private void QueryClansGetList()
    {
        // Errors from this query only show a message and do not retry.
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);

        SingletonMonoBehaviour<NetworkController>.Instance.ClansBuildingsGetList((Response.Building[] value) =>
        {
            loadingWindow.Hide(false);
            SetData(value);
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            MessageWindow errorWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            errorWindow.onClickOkButton = () =>
            {
                errorWindow.Hide(true);
            };
            errorWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
    }

    /// <summary>
    /// 쿼리 빌딩 조인 함수
    /// </summary>
    private void QueryBuildingJoin(int buildingId)
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);

        // SiegeManager.Siege must be set here, because its Id is read directly.
        SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerSiegeJoin(SingletonResources<DataCenter>.Instance.SiegeManager.Siege.Id, buildingId, () =>
        {
            loadingWindow.Hide(false);
            // Clears the local siege after joining; the clan scene reload happens when the player
            // confirms the message.
            SingletonResources<DataCenter>.Instance.SiegeManager.SetSiege(null);

            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
                SceneController.Instance.LoadScene("Scenes/ClanScene", true, false, false);
            };
            messageWindow.Show(Localization.Instance.Get("msg_siege_join"), true);
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            MessageWindow errorWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            errorWindow.onClickOkButton = () =>
            {
                errorWindow.Hide(true);
            };
            errorWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
    }
}
