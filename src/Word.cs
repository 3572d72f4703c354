/*
 * A word asset: an id, its letters and its rewards.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Word", menuName = "ScriptableObject/Word", order = 1)]
public class Word : ScriptableObject
{
    public int id;
    public Letter[] letters;
    public RewardItem[] rewards;
}
