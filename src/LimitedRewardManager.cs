/*
 * Exposes the limited rewards assigned in the Inspector, unchanged.
 */
using UnityEngine;

public class LimitedRewardManager : MonoBehaviour
{
    [SerializeField] private LimitedReward[] limitedRewards;

    public LimitedReward[] LimitedRewards => limitedRewards;
}
