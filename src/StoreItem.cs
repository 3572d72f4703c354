/*
 * The data for a store entry: currency and price, value, product id, consumable flag, group index
 * and sale amount, with DisplayPrice set at runtime.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "StoreItem", menuName = "ScriptableObject/StoreItem", order = 1)]
public class StoreItem : ScriptableObject
{
    public int id;
    public E_Currency currency;
    public ObscuredInt price;
    public ObscuredFloat value;
    public string productId;
    public bool isConsumable;
    public int groupIndex;
    public float saleAmount;

    public string DisplayPrice { get; set; }
}
