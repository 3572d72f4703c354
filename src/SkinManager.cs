/*
 * Holds the skins set in the Inspector, filters them by type and sums skin effects into six
 * modifiers. AddSkinEffect only adds, so applying one skin twice counts it twice, and values
 * return to zero only through Clear. Rebuilding totals means calling Clear and then adding each
 * skin again.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class SkinManager : MonoBehaviour
{
    [SerializeField]
    private Skin[] skins;
    public Skin[] Skins
    {
        get
        {
            return this.skins;
        }
    }

    public ObscuredFloat AllDamageModifier { get; private set; }

    public ObscuredFloat CriticalDamageModifier { get; private set; }

    public ObscuredFloat TapDamageModifier { get; private set; }

    public ObscuredFloat GoldModifier { get; private set; }

    public ObscuredFloat BossGoldModifier { get; private set; }

    public ObscuredFloat ChestGoldModifier { get; private set; }

    public void Init()
    {
        // Assumes at least three skins; the first three in the Inspector array are opened.
        skins[0].IsOpen = true;
        skins[1].IsOpen = true;
        skins[2].IsOpen = true;
    }

    public Skin[] GetSkins(E_SkinType skinType)
    {
        // A new array is built on each call, in Inspector order, and is empty when no skin
        // matches.
        List<Skin> listSkins = new List<Skin>();
        for (int i = 0; i < skins.Length; i++)
        {
            if (skins[i].skinType == skinType)
            {
                listSkins.Add(skins[i]);
            }
        }

        return listSkins.ToArray();
    }

    public void AddSkinEffect(int skinId)
    {
        // skinId is used as an index into the Inspector array.
        AddSkinEffect(skins[skinId]);
    }

    public void AddSkinEffect(Skin skin)
    {
        switch (skin.effectType)
        {
            case E_EffectType.AllDamage:
                // Values add up, e.g. AllDamage skins of 0.1 and 0.25 give 0.35.
                this.AllDamageModifier += (float)skin.effectValue;
                break;
            case E_EffectType.CriticalDamage:
                this.CriticalDamageModifier += (float)skin.effectValue;
                break;
            case E_EffectType.TapDamage:
                this.TapDamageModifier += (float)skin.effectValue;
                break;
            case E_EffectType.GoldAmount:
                this.GoldModifier += (float)skin.effectValue;
                break;
            case E_EffectType.BossGoldAmount:
                this.BossGoldModifier += (float)skin.effectValue;
                break;
            case E_EffectType.ChestGoldAmount:
                this.ChestGoldModifier += (float)skin.effectValue;
                break;
            case E_EffectType.CriticalChance:
                // CriticalChance changes no modifier, and any other effect type is ignored.
                break;
        }
    }

    public void Clear()
    {
        AllDamageModifier = 0;
        CriticalDamageModifier = 0;
        TapDamageModifier = 0;
        GoldModifier = 0;
        BossGoldModifier = 0;
        ChestGoldModifier = 0;
    }
}
