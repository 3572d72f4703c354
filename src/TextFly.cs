/*
 * Floating text: Play sets the text and colour, may nudge the start sideways, then a coroutine
 * raises it 3 units over about one second with alpha from the curve before returning it to the
 * pool.
 */
using System.Collections;
using UnityEngine;

public class TextFly : MonoBehaviour
{
    [SerializeField] private TextMesh textMesh;
    [SerializeField] private AnimationCurve alphaAnimationCurve;

    public void Play(string text, Vector3 fromPosition, Color color, bool isScatter = false)
    {
        textMesh.text = text;
        textMesh.color = color;

        if (isScatter)
            fromPosition += new Vector3(Random.Range(-0.1f, 0.1f), 0f);

        Vector3 toPosition = fromPosition;
        toPosition.y += 3f;

        StartCoroutine(Animation(fromPosition, toPosition));
    }

    private IEnumerator Animation(Vector3 fromPosition, Vector3 toPosition)
    {
        float factor = 0f;
        Color color = textMesh.color;

        while (factor < 1f)
        {
            // Adding deltaTime makes the flight last about one second. Vector3.Lerp clamps the
            // factor, so the last frame lands on toPosition even if it overshoots 1.
            factor += Time.deltaTime;
            transform.position = Vector3.Lerp(fromPosition, toPosition, factor);

            color.a = alphaAnimationCurve.Evaluate(factor);
            textMesh.color = color;

            yield return null;
        }

        ObjectPool.Recycle(gameObject);
    }
}
