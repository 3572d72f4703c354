/*
 * Holds the supporter data set in the Inspector. It picks a random supporter that is both alive
 * and available, sums all levels and refreshes each supporter's info. HighestSupporterId is only
 * stored here.
 */
using System.Collections.Generic;
using UnityEngine;

public class SupporterManager : MonoBehaviour
{
    [SerializeField]
    private SupporterData[] supporterData;

    public SupporterData[] SupporterData
    {
        get
        {
            return this.supporterData;
        }
    }

    public int HighestSupporterId { get; set; }

    /// <summary>
    /// Draws uniformly among supporters that are alive and available and returns the id field, not
    /// the array index; -1 when none qualify.
    /// </summary>
    public int GetRandomAliveSupporterId()
    {
        List<int> idList = new List<int>();
        for (int i = 0;i < this.SupporterData.Length; i++)
        {
            if(this.SupporterData[i].IsAlive && this.SupporterData[i].IsAvaliable)
            {
                idList.Add(this.SupporterData[i].id);
            }
        }
        if(idList.Count > 0)
        {
            return idList[Random.Range(0, idList.Count)];
        }
        return -1;
    }

    public int GetSumSupporterLevel()
    {
        int level = 0;
        for (int i = 0; i < this.SupporterData.Length; i++)
        {
            // Counts every supporter's level, dead or unavailable ones included.
            level += this.SupporterData[i].Level;
        }
        return level;
    }

    public void UpdateData()
    {
        for (int i = 0; i < this.SupporterData.Length; i++)
        {
            this.SupporterData[i].UpdateInfo();
        }
    }
}
