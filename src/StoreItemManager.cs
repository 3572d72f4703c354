/*
 * Holds the store items set in the Inspector and finds one by product id with a linear scan,
 * returning null when none matches; Init does nothing.
 */
using UnityEngine;

public class StoreItemManager : MonoBehaviour
{
	[SerializeField]
	private StoreItem[] storeItems;

	public StoreItem[] StoreItems
	{
		get
		{
			return this.storeItems;
		}
	}
    
	public void Init()
	{
    
    }

    public StoreItem GetByPoductId(string productId)
    {
        foreach(var item in storeItems)
        {
            if(item.productId == productId)
            {
                return item;
            }
        }
        return null;
    }
}
