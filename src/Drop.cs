using System.Collections;
using UnityEngine;

/// <summary>
/// A collectable drop: a share of gold, crystals, fragments, likes, event points, potions, or a
/// quest item or letter id. It scatters from where it fell and is collected by a tap on it, or by
/// itself after lifeTime; the amount is credited through GameController at that moment.
/// </summary>
public class Drop : MonoBehaviour
{
    [SerializeField] private float lifeTime = 5f;

    /// <summary>
    /// Starts collected, so a drop that was never given a value cannot be collected.
    /// </summary>
    private bool isCollected = true;

    public bool IsDigitShow { get; private set; }
    public double Value { get; private set; }
    public E_Currency Currency { get; private set; }

    public void Init(E_Currency currency, double value, bool isDigitShow)
    {
        Currency = currency;
        Value = value;
        IsDigitShow = isDigitShow;
        isCollected = false;

        Vector3 position = transform.position;
        StartCoroutine(Fall(position, position + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1f, -0.5f))));
    }

    private IEnumerator Fall(Vector3 from, Vector3 to)
    {
        yield return Move(from, to);
        yield return new WaitForSeconds(lifeTime);
        Collect();
    }

    /// <summary>
    /// Returns false for a drop already taken, so a drop still flying to its counter is not
    /// counted twice.
    /// </summary>
    public bool Collect()
    {
        if (isCollected)
        {
            return false;
        }
        isCollected = true;

        switch (Currency)
        {
            case E_Currency.Gold:
                GameController.Instance.ChangeGold(Value);
                break;
            case E_Currency.Crystal:
                GameController.Instance.ChangeCrystals((long)Value);
                break;
            case E_Currency.Fragment:
                GameController.Instance.ChangeFragments((long)Value);
                break;
            case E_Currency.TimeTravelPotion:
                GameController.Instance.ChangeTimeTravelPotion((int)Value);
                break;
            case E_Currency.EventPoint:
                GameController.Instance.ChangeEventPoint((int)Value);
                break;
            case E_Currency.Like:
                GameController.Instance.ChangeLike((int)Value);
                break;
            case E_Currency.QuestItem:
                GameController.Instance.CollectQuestItem((int)Value);
                break;
            case E_Currency.Letter:
                GameController.Instance.CollectLetter((int)Value);
                break;
        }

        StopAllCoroutines();
        StartCoroutine(FlyToCounter());
        return true;
    }

    private IEnumerator FlyToCounter()
    {
        yield return Move(transform.position, InterfaceController.Instance.GetCounterPosition(Currency));
        ObjectPool.Recycle(gameObject);
    }

    private IEnumerator Move(Vector3 from, Vector3 to)
    {
        for (float time = 0f; time < 0.5f; time += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(from, to, time / 0.5f);
            yield return null;
        }
        transform.position = to;
    }
}
