/*
 * Asset that pairs a clan gift id with its gifts.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ClanGift", menuName = "ScriptableObject/ClanGift", order = 1)]
public class ClanGift : ScriptableObject
{
	public int id;

	public Gift[] gifts;
}
