/*
 * Exposes inventory data set in the Inspector. Init must run before InventoryItems is read; it
 * fills the list with currencies and then quest items, and leaves skins and letters out.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryManager : MonoBehaviour
{
    [SerializeField] private Skin[] skins;
    [SerializeField] private CurrencyItem[] currencies;
    [SerializeField] private Letter[] letters;
    [SerializeField] private QuestItem[] questItems;

    public List<InventoryItem> InventoryItems { get; private set; }

    public Letter[] Letters => letters;

    public QuestItem[] QuestItems => questItems;

    public void Init()
    {
        InventoryItems = new List<InventoryItem>();

        InventoryItems.AddRange(currencies);
        InventoryItems.AddRange(questItems);
    }
}
