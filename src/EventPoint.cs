/*
 * A pooled marker that, once shown, wanders by repeatedly lerping from its current position to a
 * random target inside a circle of twice the configured base weak-point radius around (0, -0.5).
 * It hides itself once its duration has passed. Show resets the timer and picks the first target,
 * and Update advances the lerp and picks a new target each time one is reached.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class EventPoint : MonoBehaviour
{
    public const string TAG = "EventPoint";

    private Vector3 fromPosition;
    private Vector3 toPosition;
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private TextMesh text;
    private float duration = 0;
    private float size = 0;
    private float speed = 0;
    private float time;
    private float modifier;
    private float factor;
    private readonly Vector2 weakPointCenterPosition = new Vector2(0, -0.5f);

    public bool IsShow
    {
        get
        {
            return gameObject.activeSelf;
        }
    }

    public int Index { get; set; }

    public void Show(Vector3 position, Vector3 scale, float duration, float speed, int index, bool changeColor = false)
    {
        this.duration = duration;
        this.speed = speed;

        if (changeColor)
        {
            spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            spriteRenderer.color = UnityEngine.Random.ColorHSV(0, 1, 0, 0.1f, 0.95f, 1f);
            text.text = (index + 1).ToString();
        }

        transform.position = position;
        transform.localScale = scale;
        Index = index;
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
        toPosition = UnityEngine.Random.insideUnitCircle * ((float)SingletonScriptableObject<GameConfig>.Instance.baseWeakPointRadius * 2) + weakPointCenterPosition;

        // Turns speed into a lerp fraction per second: a distance of 2 at speed 2.3 gives 1.15 per
        // second, so each leg takes about 0.87 s.
        modifier = 1 / Vector3.Distance(fromPosition, toPosition) * speed;
        factor = 0f;
    }

    private void Update()
    {
        time += Time.deltaTime;
        // Hiding stops later Update calls, but the rest of this frame still moves the point.
        if (time >= duration) 
        {
            Hide();
        }

        factor += (Time.deltaTime * modifier);
        transform.position = Vector3.Lerp(fromPosition, toPosition, factor);

        if (factor >= 1)
        {
            Refresh();
        }
    }
}
