/*
 * Holds the hero's level, skin choices, damage and price figures. Level and skin ids are saved
 * through ObscuredPrefs, but the damage and price values live only in memory. UpdateInfo
 * recomputes the base figures from Level, and SetDamage stores values computed elsewhere.
 * GetUpgradableLevel finds how many levels an amount of currency buys, using GetPrice as the cost
 * test.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "HeroData", menuName = "ScriptableObject/HeroData")]
public class HeroData : ScriptableObject
{
    public int Level
    {
        set => ObscuredPrefs.SetInt("hero_level", value);
        // A hero with no saved level starts at level 1.
        get => ObscuredPrefs.GetInt("hero_level", 1);
    }
    public ObscuredDouble BaseDamage { get; protected set; }
    public ObscuredDouble BaseUpgradePrice { get; protected set; }
    public ObscuredDouble BossDamage { get; protected set; }
    public ObscuredDouble Damage { get; protected set; }
    public ObscuredDouble DamageIncrease { get; protected set; }
    public ObscuredDouble NextBaseDamage { get; protected set; }
    public ObscuredDouble WeakPointDamage { get; set; }
    public int HeadSkinId
    {
        set => ObscuredPrefs.SetInt("head_skin_id", value);
        get => ObscuredPrefs.GetInt("head_skin_id");
    }
    public int BodySkinId
    {
        set => ObscuredPrefs.SetInt("body_skin_id", value);
        get => ObscuredPrefs.GetInt("body_skin_id", 1);
    }
    public int WeaponSkinId
    {
        set => ObscuredPrefs.SetInt("weapon_skin_id", value);
        get => ObscuredPrefs.GetInt("weapon_skin_id", 2);
    }

    public int GetSkinId(E_SkinType skinType)
    {
        switch (skinType)
        {
            case E_SkinType.Head:
                return HeadSkinId;

            case E_SkinType.Body:
                return BodySkinId;

            case E_SkinType.Weapon:
                return WeaponSkinId;

            default:
                return -1;
        }
    }

    public void SetSkinId(int skinId)
    {
        // Looks up the skin by id in the skin manager's collection, then saves and applies it
        // through SetSkin.
        var skin = DataCenter.Instance.SkinManager.Skins[skinId];

        SetSkin(skin);
    }

    public void SetSkin(Skin skin)
    {
        switch (skin.skinType)
        {
            case E_SkinType.Head:
                HeadSkinId = skin.skinId;
                break;

            case E_SkinType.Body:
                BodySkinId = skin.skinId;
                break;

            case E_SkinType.Weapon:
                WeaponSkinId = skin.skinId;
                break;
        }

        // After the id is saved, the skin is applied to the hero object in the scene.
        ObjectManager.Instance.Hero.ApplySkin(skin);
    }

    protected double GetBaseDamage(int level)
    {
        // level / 50 is integer division, so the power of two steps up every 50 levels: level 120
        // gives 120 / 50 = 2, which is a factor of 4 on top of 120 * 1.05^120.
        return level * System.Math.Pow(1.05, level) * System.Math.Pow(2, System.Math.Round((float)(level / 50)));
    }

    public double GetPrice(double amount)
    {
        // Buying exactly one level costs the cached BaseUpgradePrice. Any other amount uses a
        // closed form: one expression evaluated at b = a + amount minus the same expression at a =
        // Level + 1, then floored.
        if (amount == 1f)
        {
            return BaseUpgradePrice;
        }
        else
        {
            double a = Level + 1;
            double b = a + amount;

            return System.Math.Floor(13.5135 * (System.Math.Exp(0.07139 * b) * (b - 12.5135) - System.Math.Exp(0.07139 * a) * (a - 12.5135)));
        }
    }

    public double GetPriceAtLevel(int targetLevel)
    {
        // The price grows by 7.4% per target level and is scaled by the current Level + 2;
        // UpdateInfo uses it for the price of the next level.
        return (Level + 2) * System.Math.Pow(1.074, targetLevel);
    }

    /// <summary>
    /// Returns 0 when not even one level is affordable. Otherwise the upper bound starts at
    /// currency divided by the one-level price, rounded up. Bisection over fractional amounts then
    /// narrows low and target until they are within 1 of each other, keeping low at an amount that
    /// GetPrice says is affordable.
    /// </summary>
    public int GetUpgradableLevel(double currency)
    {
        if (currency < BaseUpgradePrice)
        {
            return 0;
        }
        else
        {
            double target = System.Math.Ceiling(currency / (double)BaseUpgradePrice);
            double low = 1f;
            double mid;

            while (target - low > 1)
            {
                mid = (low + target) * 0.5f;

                if (GetPrice(mid) > currency)
                {
                    target = mid;
                }
                else
                {
                    low = mid;
                }
            }

            // low is rounded up and reduced by 1 to give the count returned; a rounded value at
            // either int limit returns 1000 instead.
            int result = (int)System.Math.Ceiling(low);

            if (result == int.MinValue || result == int.MaxValue)
            {
                return 1000;
            }

            return result - 1;
        }
    }

    public void SetDamage(double damage, double bossDamage, double weakPointDamage, double increase)
    {
        Damage = damage;
        BossDamage = bossDamage;
        WeakPointDamage = weakPointDamage;
        DamageIncrease = increase;
    }

    public void UpdateInfo()
    {
        // Must run after Level changes, because the price and damage properties are cached from
        // it.
        BaseUpgradePrice = System.Math.Floor(GetPriceAtLevel(Level + 1));
        BaseDamage = GetBaseDamage(Level);
        NextBaseDamage = GetBaseDamage(Level + 1);
    }
}
