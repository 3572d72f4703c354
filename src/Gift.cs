/*
 * Serializable reward made of a currency kind and an amount stored as an obscured double;
 * GetValueDisplay turns the amount into UI text based on the currency.
 */
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class Gift
{
    public Gift(E_GiftCurrency currency, double value)
    {
        this.currency = currency;
        this.value = value;
    }

    public E_GiftCurrency currency;
    public ObscuredDouble value;
    public string GetValueDisplay()
    {
        // Crystals, Fragments and Golds use the decimal display formatter. Count-like currencies
        // are truncated toward zero to an int. TotalDPS and GoldMultipier are fractions shown as
        // percentages, so 0.25 is shown as "25".
        switch (currency)
        {
            case E_GiftCurrency.Crystals:
                return value.ToDecimalDisplay();
            case E_GiftCurrency.TimeTravelPotion:
                return ((int)value).ToString();
            case E_GiftCurrency.Fragments:
                return value.ToDecimalDisplay();
            case E_GiftCurrency.GainPoint:
                return ((int)value).ToString();
            case E_GiftCurrency.EventPoint:
                return ((int)value).ToString();
            case E_GiftCurrency.RemoveEnemy:
                return ((int)value).ToString();
            case E_GiftCurrency.ClanPoint:
                return ((int)value).ToString();
            case E_GiftCurrency.Golds:
                return value.ToDecimalDisplay();
            case E_GiftCurrency.TotalDPS:
                return ((float)value * 100f).ToString();
            case E_GiftCurrency.GoldMultipier:
                return ((float)value * 100f).ToString();
            // Any other currency gives null rather than text.
            default:
                return null;
        }
    }
}
