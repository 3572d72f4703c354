/*
 * Holds the current siege in a static field and advances its status by the network clock once per
 * second: from Wait to Start after StartTime, and from Start to End after EndTime. Each change
 * goes through SetSiegeStatus, which updates the Siege and then raises the static
 * onSiegeStatusChanged event. End has no case, so it is final.
 */
using System;
using UnityEngine;

public class SiegeManager : MonoBehaviour
{
    public static System.Action<E_SiegeStatus> onSiegeStatusChanged;
    /// <summary>
    /// Static, so every SiegeManager instance and the Siege property share one siege.
    /// </summary>
    private static Siege siege;
    [SerializeField] private Gift[] siegeRewards;

    public Siege Siege
    {
        get
        {
            return siege;
        }
        private set
        {
            siege = value;
        }
    }

    public Gift[] SiegeRewards
    {
        get
        {
            return siegeRewards;
        }
    }

    private void OnEnable()
    {
        TimeManager.onEverySecondUpdate += OnEverySecondUpdate;
    }

    private void OnDisable()
    {
        TimeManager.onEverySecondUpdate -= OnEverySecondUpdate;
    }

    private void OnEverySecondUpdate()
    {
        // Ticks do nothing until SetSiege supplies a siege.
        if (siege == null)
        {
            return;
        }

        switch (siege.Status)
        {
            case E_SiegeStatus.Wait:
                if (TimeManager.Instance.NetworkDateTime > siege.StartTime)
                {
                    SetSiegeStatus(E_SiegeStatus.Start);
                }
                break;

            case E_SiegeStatus.Start:
                if (TimeManager.Instance.NetworkDateTime > siege.EndTime)
                {
                    SetSiegeStatus(E_SiegeStatus.End);
                }
                break;
        }
    }

    /// <summary>
    /// Replaces the siege without raising onSiegeStatusChanged.
    /// </summary>
    public void SetSiege(Siege value)
    {
        siege = value;
    }

    public int GetLocationId()
    {
        var building = DataCenter.Instance.BuildingManager.GetBuilding(siege.Building.id);
        // The star count picks the location: 1 star reads index 0, so stars must be between 1 and
        // the array length.
        var locationId = GameConfig.Instance.siegeLocationIds[building.buildingInfo.stars - 1];
        return locationId;
    }

    public void SetSiegeStatus(E_SiegeStatus siegeStatus)
    {
        Siege.SetStatus(siegeStatus);

        // Raised after the status is stored, so listeners read the new status from Siege.
        onSiegeStatusChanged?.Invoke(siegeStatus);
    }
    public bool CheckIsJoin()
    {
        // Returns false when no siege is set, rather than throwing.
        return Siege != null && Siege.IsJoin;
    }
}
