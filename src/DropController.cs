using UnityEngine;

/// <summary>
/// Throws drops out of a point: count drops of value each, the first one also carrying the
/// remainder of an uneven split, so together they make the whole amount.
/// </summary>
public class DropController : SingletonMonoBehaviour<DropController>
{
    [SerializeField] private Drop dropPrefab;

    protected override void Awake()
    {
        base.Awake();
        // The template stays off; ObjectPool turns its copies on.
        dropPrefab.gameObject.SetActive(false);
    }

    public void Drop(E_Currency currency, double value, int count, Vector3 position, double remain = 0, bool isDigitShow = true)
    {
        for (int i = 0; i < count; i++)
        {
            ObjectPool.Spawn(dropPrefab.gameObject, position).GetComponent<Drop>().Init(currency, i == 0 ? value + remain : value, isDigitShow);
        }
    }
}
