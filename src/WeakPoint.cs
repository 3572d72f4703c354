/*
 * A target that Show places, scales and activates for a set time, drifting toward random points
 * near (0, 1.5) until Update hides it.
 */
using UnityEngine;

public class WeakPoint : MonoBehaviour
{
    public const string TAG = "WeakPoint";


    private Vector3 fromPosition;
    private Vector3 toPosition;

    private SpriteRenderer spriteRenderer;

    private float duration;
    private float size;
    private float speed;

    private float time;
    private float modifier;
    private float factor;

    private readonly Vector2 weakPointCenterPosition = new Vector2(0f, 1.5f);


    public bool IsShow
    {
        get { return gameObject.activeSelf; }
    }


    public void Show(Vector3 position, Vector3 scale, float duration, float speed, bool changeColor = false)
    {
        this.duration = duration;
        this.speed = speed;

        if (changeColor)
        {
            spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            // Random hue with saturation at most 0.1 and brightness at least 0.95, giving only a
            // faint tint.
            spriteRenderer.color = Random.ColorHSV(0f, 1f, 0f, 0.1f, 0.95f, 1f);
        }

        transform.position = position;
        transform.localScale = scale;
        gameObject.SetActive(true);

        time = 0f;
        Refresh();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void Refresh()
    {
        fromPosition = transform.position;
        toPosition = 
            Random.insideUnitCircle * (float)SingletonScriptableObject<GameConfig>.Instance.baseWeakPointRadius + weakPointCenterPosition;

        // factor gains speed/distance per second, so each leg takes distance/speed seconds: a
        // 2-unit leg at speed 1 lasts 2 seconds.
        modifier = 1f / Vector3.Distance(fromPosition, toPosition) * speed;
        factor = 0f;
    }

    private void Update()
    {
        // time counts the whole showing, while factor counts only the current leg.
        time += Time.deltaTime;

        if (time >= duration)
        {
            Hide();
        }

        factor += Time.deltaTime * modifier;
        transform.position = Vector3.Lerp(fromPosition, toPosition, factor);

        // Reaching the target starts a new leg from where the point stopped.
        if (factor >= 1f)
        {
            Refresh();
        }
    }
}
