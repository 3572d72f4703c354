/*
 * Holds constants shared across the app: external links, store and ad identifiers, the resource
 * paths of the scenes passed to SceneController.LoadScene, and the rewarded-video limit with its
 * counting window in seconds. Everything is const except STORE_TYPE.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class Config
{
    #region Configs

    public const string PRIVACY_POLICY_URL = "https://studio.example/en/privacy_policy";

    public const string TERMS_OF_USE_URL = "https://studio.example/en/terms_of_use";

    public const string YOUTUBE_URL = "https://www.youtube.com/user/examplechannel";

    #region Store

    /// <summary>
    /// Static readonly with no initializer, and nothing in this class assigns it, so it holds the
    /// default value of E_StoreType.
    /// </summary>
    public readonly static E_StoreType STORE_TYPE;

    // Google Play
    public const string STORE_APP_URL = "market://details?id=com.example.idlegame#details-reviews";

    #endregion

    #region AD

    // AdMob
    public const string ADMOB_APP_KEY = "YOUR_ADMOB_APP_ID";
    public const string ADMOB_INTERSTITIAL_KEY = "YOUR_ADMOB_INTERSTITIAL_ID";
    public const string ADMOB_REWARDEDVIDEO_KEY = "YOUR_ADMOB_REWARDED_VIDEO_ID";
    // UnityAds
    public const string UNITY_ADS_GAME_ID = "YOUR_UNITY_ADS_GAME_ID";

    #endregion

    #region Links

    public const string MORE_GAMES_URL = "http://studio.example";

    public const string SOCIAL_GROUP_URL = "vk://vk.com/examplestudio";

    public const string SOCIAL_GAMES_URL = "vk://vk.com/apps";

    public const string DEVELOPER_SITE_URL = "http://studio.example";

    #endregion

    #region SceneInfo

    /// <summary>
    /// Scene paths are passed to SceneController.LoadScene: the comic loads SCENE_GAME_PATH, and
    /// the clan and alliance screens reload SCENE_CLAN_PATH after a successful request.
    /// </summary>
    public const string SCENE_MAIN_PATH = "Scenes/MainScene";
    public const string SCENE_COMICS_PATH = "Scenes/ComicsScene";
    public const string SCENE_LOADING_PATH = "Scenes/LoadingScene";
    public const string SCENE_GAME_PATH = "Scenes/GameScene";
    public const string SCENE_CLAN_PATH = "Scenes/ClanScene";
    public const string SCENE_DUNGEON_PATH = "Scenes/DungeonScene";
    public const string SCENE_SIEGE_PATH = "Scenes/SiegeScene";
    public const string SCENE_DUNGEON_MENU_PATH = "Scenes/DungeonMenuScene";
    public const string SCENE_CLAN_DUNGEON_PATH = "Scenes/ClanDungeonScene";

    #endregion

    // Лимит видео реклам за один час
    public const int ADS_LIMIT_MAX = 30;
    // Время (секунды) отсчёта лимита
    public const int ADS_LIMIT_INTERVAL = 3600;

    #endregion
}
