/*
 * Spawns and holds the scene objects for a game mode: the background, the hero, supporters, and
 * enemies, each created from asset bundle prefabs through BundleManager. Init needs DataCenter to
 * already hold hero, supporter and stage data. It first swaps in the background of the current
 * location, then builds the objects for the mode and connects supporter events to that mode's
 * controller. Enemies is a pool keyed by enemy id that holds inactive instances, and LoadEnemy and
 * UnloadEnemy keep the dictionary and the spawned objects in step. SwapLocation also updates stage
 * data, and UpdateBackgroundPlatforms shows platforms based on the highest supporter id.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectManager : SingletonMonoBehaviour<ObjectManager>
{
    private Hero hero;
    private Robot robot;
    private Supporter[] supporters;
    private Turret turret;
    private Background background;

    private GameObject snowParticle;

    public Hero Hero => hero;

    public Turret Turret => turret;

    public Robot Robot => robot;

    public Supporter[] Supporters => supporters;

    public GameObject SnowParticle => snowParticle;

    /// <summary>
    /// Null until Init creates it, so LoadEnemy and UnloadEnemy need Init to have run first.
    /// </summary>
    public Dictionary<int, Enemy> Enemies { get; private set; }

    /// <summary>
    /// Normal mode builds the hero, a hidden turret and robot, supporters, the chest, and regular
    /// and boss enemies. Dungeon builds the hero and regular and boss enemies. Siege and
    /// ClanDungeon build the hero, supporters and regular enemies only. Any other mode gets only
    /// the background.
    /// </summary>
    public void Init(E_GameMode gameMode)
    {
        // Runs first because SwapLocation sets CurrentLocation, whose enemy id lists are loaded
        // below.
        InitBackground();

        switch (gameMode)
        {
            case E_GameMode.Normal:
                hero = Instantiate(SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<GameObject>(SingletonScriptableObject<GameConfig>.Instance.bundlePrefabs, "Hero")).GetComponent<Hero>();
                hero.SetHeroData(DataCenter.Instance.HeroData);
                hero.Show();

                turret = Instantiate(SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<GameObject>(SingletonScriptableObject<GameConfig>.Instance.bundlePrefabs, "Turret")).GetComponent<Turret>();
                // The turret and robot are spawned inactive, so they stay hidden until something
                // activates them.
                turret.gameObject.SetActive(false);

                robot = Instantiate(SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<GameObject>(SingletonScriptableObject<GameConfig>.Instance.bundlePrefabs, "Robot")).GetComponent<Robot>();
                robot.gameObject.SetActive(false);

                // Reset to -1 after InitBackground has already run, so the platforms shown on the
                // new background reflect the highest supporter id from before this reset.
                DataCenter.Instance.SupporterManager.HighestSupporterId = -1;
                supporters = new Supporter[SingletonScriptableObject<GameConfig>.Instance.supporterCount];

                for (int i = 0; i < supporters.Length; i++)
                {
                    // Each prefab is named "Supporter_" plus its index, and SupporterData must
                    // have at least supporterCount entries.
                    supporters[i] = Instantiate(SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<GameObject>(SingletonScriptableObject<GameConfig>.Instance.bundleSupporters, "Supporter_" + i)).GetComponent<Supporter>();
                    supporters[i].gameObject.SetActive(false);
                    supporters[i].SetSupporterData(DataCenter.Instance.SupporterManager.SupporterData[i]);
                    // In this mode, attacks and recovery go to GameController. The Siege and
                    // ClanDungeon branches send them to their own controllers.
                    supporters[i].onAttack += GameController.Instance.SupporterAttack;
                    DataCenter.Instance.SupporterManager.SupporterData[i].onRecoverSupporter += GameController.Instance.RecoverSupporter;

                    // Only supporters above level 0 are shown; the rest stay inactive.
                    if (DataCenter.Instance.SupporterManager.SupporterData[i].Level > 0)
                    {
                        supporters[i].Show();
                    }
                }

                Enemies = new Dictionary<int, Enemy>();
                // The chest is pooled like an enemy under GameConfig's chestId. If a location list
                // repeats that id, LoadEnemy skips the duplicate.
                LoadEnemy(SingletonScriptableObject<GameConfig>.Instance.chestId);
                LoadEnemis(DataCenter.Instance.StageManager.CurrentLocation.enemyIds);
                LoadEnemis(DataCenter.Instance.StageManager.CurrentLocation.bossEnemyIds);
                break;
            // Dungeon has no supporters, turret or robot, and it still loads boss enemies.
            case E_GameMode.Dungeon:
                hero = Instantiate(SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<GameObject>(SingletonScriptableObject<GameConfig>.Instance.bundlePrefabs, "Hero")).GetComponent<Hero>();
                hero.SetHeroData(DataCenter.Instance.HeroData);
                hero.Show();

                Enemies = new Dictionary<int, Enemy>();
                LoadEnemis(DataCenter.Instance.StageManager.CurrentLocation.enemyIds);
                LoadEnemis(DataCenter.Instance.StageManager.CurrentLocation.bossEnemyIds);
                break;
            // Siege sends supporter events to SiegeController and loads no boss enemies.
            case E_GameMode.Siege:
                hero = Instantiate(SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<GameObject>(SingletonScriptableObject<GameConfig>.Instance.bundlePrefabs, "Hero")).GetComponent<Hero>();
                hero.SetHeroData(DataCenter.Instance.HeroData);
                hero.Show();

                DataCenter.Instance.SupporterManager.HighestSupporterId = -1;
                supporters = new Supporter[SingletonScriptableObject<GameConfig>.Instance.supporterCount];

                for (int i = 0; i < supporters.Length; i++)
                {
                    supporters[i] = Instantiate(SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<GameObject>(SingletonScriptableObject<GameConfig>.Instance.bundleSupporters, "Supporter_" + i)).GetComponent<Supporter>();
                    supporters[i].gameObject.SetActive(false);
                    supporters[i].SetSupporterData(DataCenter.Instance.SupporterManager.SupporterData[i]);
                    supporters[i].onAttack += SingletonMonoBehaviour<SiegeController>.Instance.SupporterAttack;
                    DataCenter.Instance.SupporterManager.SupporterData[i].onRecoverSupporter += SingletonMonoBehaviour<SiegeController>.Instance.RecoverSupporter;

                    if (DataCenter.Instance.SupporterManager.SupporterData[i].Level > 0)
                    {
                        supporters[i].Show();
                    }
                }

                Enemies = new Dictionary<int, Enemy>();
                LoadEnemis(DataCenter.Instance.StageManager.CurrentLocation.enemyIds);
                break;
            // ClanDungeon matches Siege but sends supporter events to ClanDungeonController.
            case E_GameMode.ClanDungeon:
                hero = Instantiate(SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<GameObject>(SingletonScriptableObject<GameConfig>.Instance.bundlePrefabs, "Hero")).GetComponent<Hero>();
                hero.SetHeroData(DataCenter.Instance.HeroData);
                hero.Show();

                DataCenter.Instance.SupporterManager.HighestSupporterId = -1;
                supporters = new Supporter[SingletonScriptableObject<GameConfig>.Instance.supporterCount];

                for (int i = 0; i < supporters.Length; i++)
                {
                    supporters[i] = Instantiate(SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<GameObject>(SingletonScriptableObject<GameConfig>.Instance.bundleSupporters, "Supporter_" + i)).GetComponent<Supporter>();
                    supporters[i].gameObject.SetActive(false);
                    supporters[i].SetSupporterData(DataCenter.Instance.SupporterManager.SupporterData[i]);
                    supporters[i].onAttack += SingletonMonoBehaviour<ClanDungeonController>.Instance.SupporterAttack;
                    DataCenter.Instance.SupporterManager.SupporterData[i].onRecoverSupporter += SingletonMonoBehaviour<ClanDungeonController>.Instance.RecoverSupporter;

                    if (DataCenter.Instance.SupporterManager.SupporterData[i].Level > 0)
                    {
                        supporters[i].Show();
                    }
                }

                Enemies = new Dictionary<int, Enemy>();
                LoadEnemis(DataCenter.Instance.StageManager.CurrentLocation.enemyIds);
                break;
        }
    }

    public void LoadEnemis(int[] ids)
    {
        for (int i = 0; i < ids.Length; i++)
        {
            LoadEnemy(ids[i]);
        }
    }

    public void LoadEnemy(int id)
    {
        // An id that is already pooled keeps its existing instance, so repeated or overlapping id
        // lists add nothing.
        if (Enemies.ContainsKey(id)) return;
        
        // The prefab "Enemy_" plus the id comes from the enemies bundle, and the instance is kept
        // inactive until it is used.
        Enemy enemy = Instantiate(SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<GameObject>(SingletonScriptableObject<GameConfig>.Instance.bundleEnemies, "Enemy_" + id)).GetComponent<Enemy>();
        enemy.gameObject.SetActive(false);

        Enemies.Add(id, enemy);
    }

    public void UnloadEnemis(int[] ids)
    {
        for (int i = 0; i < ids.Length; i++)
        {
            UnloadEnemy(ids[i]);
        }
    }

    public void UnloadEnemy(int id)
    {
        // Ids that are not pooled are ignored. Unity destroys the object at the end of the frame,
        // but the dictionary entry is removed at once.
        if (!Enemies.ContainsKey(id)) return;

        Destroy(Enemies[id].gameObject);
        Enemies.Remove(id);
    }

    public void InitBackground()
    {
        SwapLocation(DataCenter.Instance.StageManager.CurrentLocationId);
    }

    public void UpdateBackgroundPlatforms()
    {
        // Before the first SwapLocation, no background exists and nothing happens.
        if (background == null) return;

        int plarformIndex = 0;
        int highestSupporterId = DataCenter.Instance.SupporterManager.HighestSupporterId;

        // Ids up to 5, including -1, give 0 platforms; 6 gives 1; 7 to 11 give 2; 12 gives 3; 13
        // to 15 give 4; 16 gives 5; 17 to 19 give 6; anything above 19 gives 0. Example: a highest
        // id of 14 shows platforms 0 to 3.
        switch (highestSupporterId)
        {
            case 6:
                plarformIndex = 1;
                break;
            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
                plarformIndex = 2;
                break;
            case 12:
                plarformIndex = 3;
                break;
            case 13:
            case 14:
            case 15:
                plarformIndex = 4;
                break;
            case 16:
                plarformIndex = 5;
                break;
            case 17:
            case 18:
            case 19:
                plarformIndex = 6;
                break;
        }

        // Platforms are only shown here, never hidden.
        for (int i = 0; i < plarformIndex; i++)
        {
            background.ShowPlatform(i);
        }
    }

    public void SwapLocation(int locationId)
    {
        Debug.Log("localID: " + locationId);
        DataCenter.Instance.StageManager.CurrentLocationId = locationId;
        // The location id is also the array index, so it must lie within the Locations range.
        DataCenter.Instance.StageManager.CurrentLocation = DataCenter.Instance.LocationManager.Locations[locationId];

        // The old background is destroyed before the new one is spawned. The prefab is chosen by
        // the location's backgroundIndex, so several locations can share one background.
        if (background != null) Destroy(background.gameObject);

        background = Instantiate(SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<GameObject>(SingletonScriptableObject<GameConfig>.Instance.bundleBackgrounds, "Background_" + DataCenter.Instance.StageManager.CurrentLocation.backgroundIndex)).GetComponent<Background>();
        background.Init();
        // Applies the platforms for the current highest supporter id to the new background.
        UpdateBackgroundPlatforms();
    }
}
