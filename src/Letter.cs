/*
 * An inventory letter whose count is saved in ObscuredPrefs under a key built from its letter
 * string, so assets with the same letter share one count. Both of its icons load from the event
 * bundle by that letter.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "Letter", menuName = "ScriptableObject/Letter", order = 1)]
public class Letter : InventoryItem
{
    public string letter;
    public override int Count
    {
        set => ObscuredPrefs.SetInt($"letter_{letter}", value);
        get => ObscuredPrefs.GetInt($"letter_{letter}");
    }
    public override Sprite ItemIcon => BundleManager.Instance.GetAsset<Sprite>(GameConfig.Instance.bundleEvent, $"letter_icon_{letter}");
    public Sprite SmallIcon => BundleManager.Instance.GetAsset<Sprite>(GameConfig.Instance.bundleEvent, $"letter_small_icon_{letter}");
}
