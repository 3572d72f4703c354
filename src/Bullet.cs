using System.Collections;
using UnityEngine;

/// <summary>
/// A shot that flies in a straight line from one point to another and goes back to the pool.
/// </summary>
public class Bullet : MonoBehaviour
{
    public void Init(Vector3 from, Vector3 to, float duration)
    {
        transform.position = from;
        StartCoroutine(Fly(from, to, duration));
    }

    private IEnumerator Fly(Vector3 from, Vector3 to, float duration)
    {
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(from, to, time / duration);
            yield return null;
        }

        transform.position = to;
        ObjectPool.Recycle(gameObject);
    }
}
