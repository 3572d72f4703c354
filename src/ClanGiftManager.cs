/*
 * Holds clan gift assets set in the inspector. GetClanGift scans them in order and returns the
 * first matching id, or null.
 */
using UnityEngine;

public class ClanGiftManager : MonoBehaviour
{
	[SerializeField]
	private ClanGift[] clanGifts;

	public ClanGift[] ClanGifts
	{
		get
		{
			return clanGifts;
		}
	}

	public ClanGift GetClanGift(int id)
	{
		for (int i = 0; i < clanGifts.Length; i++)
		{
			if (clanGifts[i].id == id)
			{
				return clanGifts[i];
			}
		}
		return null;
	}
}
