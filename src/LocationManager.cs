/*
 * Exposes the Inspector-assigned locations, which callers index by location id.
 */
using UnityEngine;

public class LocationManager : MonoBehaviour
{
    [SerializeField] private Location[] locations;

    public Location[] Locations => locations;
}
