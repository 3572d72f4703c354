/// <summary>
/// One reward of a word: what it gives, how much (for a skin, the skin id) and its chance.
/// </summary>
[System.Serializable]
public class RewardItem
{
    public E_GiftCurrency rewardType;
    public int value;
    public float chance;

    public bool IsSkin => rewardType == E_GiftCurrency.SkinHead || rewardType == E_GiftCurrency.SkinBody || rewardType == E_GiftCurrency.SkinWeapon;

    public string GetValueDisplay()
    {
        // A skin shows its name; anything else is shown as the same gift would be.
        return IsSkin ? Localization.Instance.Get("skin_name_" + value) : new Gift(rewardType, value).GetValueDisplay();
    }
}
