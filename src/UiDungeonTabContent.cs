/*
 * Regular dungeon page: a dungeon button selects the dungeon shown, with its maximum reward and,
 * while its special artifact is still level 0, a scroll reward with the artifact's icon. The
 * attack button passes the selected id to DungeonMenuController.StartDungeon. While enabled it
 * refreshes every second, enabling attack when DungeonManager.CheckDungeonTime passes and
 * otherwise counting down the opening time.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiDungeonTabContent : UiTabContent
{
    [SerializeField]
    private UiTabButton[] dungeonButtons;

    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text rewardMaxText;

    [SerializeField]
    private GameObject scrollReward;
    [SerializeField]
    private Text rewardScrollText;
    [SerializeField]
    private Image scrollImage;

    [SerializeField]
    private Text desriptionText;
    [SerializeField]
    private Button attackButton;
    [SerializeField]
    private Text attackButtonText;

    private int dungeonId;
    private System.TimeSpan second;

    private void OnEnable()
    {
        TimeManager.onEverySecondUpdate += UpdateEverySecond;
    }

    private void OnDisable()
    {
        TimeManager.onEverySecondUpdate -= UpdateEverySecond;
    }

    private void UpdateEverySecond()
    {
        if (DataCenter.Instance.DungeonManager.CheckDungeonTime() == true)
        {
            this.attackButton.interactable = true;
            this.attackButtonText.text = Localization.Instance.Get("dungeon_attack_btn");
        }
        else
        {
            this.attackButton.interactable = false;

            // The countdown is local: each tick takes one second off the server value loaded by
            // DungeonMenuController and formats the rest, so 3661 becomes 3660 and reads 01:01:00.
            DungeonManager.TimeToOpenDungeon--;            
            this.attackButtonText.text = System.TimeSpan.FromSeconds(DungeonManager.TimeToOpenDungeon).ToString();
        }
    }

    protected override void Init()
    {
        base.Init();

        // Opens on the dungeon last started, which StartDungeon stores in
        // DungeonManager.CurrentDungeonId.
        SetDungeonId(DungeonManager.CurrentDungeonId);
        this.second = System.TimeSpan.FromSeconds(1.0f);

        this.titleText.text = Localization.Instance.Get("dungeon_title");
        this.desriptionText.text = string.Format(Localization.Instance.Get("dungeon_description"));
    }

    public override void Show()
    {
        base.Show();

        UpdateEverySecond();
    }

    public void SetDungeonId(int id)
    {        
        // The id indexes Dungeons, and the dungeon's own id then picks the visible button and the
        // special artifact; only the button at that index is active.
        Dungeon dungeon = DataCenter.Instance.DungeonManager.Dungeons[id];

        this.dungeonId = dungeon.id;

        for (int i = 0; i < dungeonButtons.Length; i++)
        {            
            this.dungeonButtons[i].SetActive(i == dungeon.id);
        }

        this.rewardMaxText.text = string.Format(Localization.Instance.Get("dungeon_reward_max"), dungeon.reward);

        if (DataCenter.Instance.ArtifactManager.SpecialArtifacts[dungeon.id].Level == 0)
        {
            this.scrollReward.SetActive(true);
            this.rewardScrollText.text = string.Format(Localization.Instance.Get("dungeon_scroll_reward"), Localization.Instance.Get("special_artifact_name_" + dungeon.id));
            this.scrollImage.sprite = BundleManager.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "SpecialArtifactIcon_" + dungeon.id);
        }
        else
        {
            this.scrollReward.SetActive(false);
        }
    }

    public void OnClickDungeonButton(int dungeonId)
    {
        AudioManager.Instance.PlaySound("Click");

        SetDungeonId(dungeonId);
    }

    public void OnClickAttackDungeonButton()
    {
        AudioManager.Instance.PlaySound("Click");

        DungeonMenuController.Instance.StartDungeon(this.dungeonId);
    }
}
