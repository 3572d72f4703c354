/*
 * Exposes a currency as an inventory item whose Count is read live from DataCenter.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CurrencyItem", menuName = "ScriptableObject/CurrencyItem", order = 1)]
public class CurrencyItem : InventoryItem
{
	public E_Currency currencyType;

	/// <summary>
	/// Only the time travel potion and event point currencies have a source; every other type
	/// reports 0.
	/// </summary>
	public override int Count => currencyType switch
	{
		E_Currency.TimeTravelPotion => SingletonResources<DataCenter>.Instance.TimeTravelPotion, 
		E_Currency.EventPoint => SingletonResources<DataCenter>.Instance.EventPoint, 
		_ => 0, 
	};
}
