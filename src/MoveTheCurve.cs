/*
 * Moves the object along a path by adding per-axis curve values, scaled by distanceMultiplier, to
 * its starting local position every frame. Start builds preset curves for the chosen shape, or for
 * Custom keeps the curves set in the inspector, and Update samples all three at an accumulated,
 * speed-scaled time.
 */
using UnityEngine;

public class MoveTheCurve : MonoBehaviour
{
    enum AnimationType
    {
        Circle,
        Square,
        Horizontal,
        Vertical,
        Diagonal,
        Custom
    }



    [SerializeField] private AnimationType animationType;
    /// <summary>
    /// Applied only as the postWrapMode of preset curves that have keys, so it decides what happens
    /// once time passes 1, such as repeating or holding the last key.
    /// </summary>
    [SerializeField] private WrapMode wrapMode;

    [SerializeField] private float timeMultiplier = 1f;
    [SerializeField] private Vector3 distanceMultiplier = Vector3.one;

    [SerializeField] private AnimationCurve curveX;
    [SerializeField] private AnimationCurve curveY;
    [SerializeField] private AnimationCurve curveZ;

    private new Transform transform;

    private Vector3 startPosition;

    private Vector3 currPosition;

    private float time;



    void Start()
    {
        transform = GetComponent<Transform>();
        startPosition = transform.localPosition;

        // Preset curves span time 0 to 1 with values between -0.5 and 1, so distanceMultiplier
        // sets the real size; an axis a preset does not move gets a keyless curve.
        switch (animationType)
        {
            case AnimationType.Circle:
                curveX = 
                    new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1f, 0));
                curveX.postWrapMode = wrapMode;
                // Slopes of 2 at both ends make y rise and fall smoothly while x goes out to 1 and
                // back, so the object loops away and returns to its start at time 1.
                curveY =
                    new AnimationCurve(new Keyframe(0, 0, 0, 2), new Keyframe(0.25f, 0.5f), new Keyframe(0.75f, -0.5f),
                        new Keyframe(1f, 0, 2, 0));
                curveY.postWrapMode = wrapMode;
                curveZ = new AnimationCurve();
                break;

            case AnimationType.Square:
                // Zero tangents ease between corners: x and y reach (1,0), (1,1), (0,1) and (0,0)
                // at each quarter, tracing right, up, left, then down.
                curveX =
                    new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(0.25f, 1, 0, 0), new Keyframe(0.5f, 1, 0, 0),
                        new Keyframe(0.75f, 0, 0, 0), new Keyframe(1f, 0, 0, 0));
                curveX.postWrapMode = wrapMode;
                curveY =
                    new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(0.25f, 0, 0, 0), new Keyframe(0.5f, 1, 0, 0),
                        new Keyframe(0.75f, 1, 0, 0), new Keyframe(1f, 0, 0, 0));
                curveY.postWrapMode = wrapMode;
                curveZ = new AnimationCurve();
                break;

            case AnimationType.Horizontal:
                curveX = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1f, 1, 0, 0));
                curveX.postWrapMode = wrapMode;
                curveY = new AnimationCurve();
                curveZ = new AnimationCurve();
                break;

            case AnimationType.Vertical:
                curveX = new AnimationCurve();
                curveY = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1f, 1, 0, 0));
                curveY.postWrapMode = wrapMode;
                curveZ = new AnimationCurve();
                break;

            case AnimationType.Diagonal:
                curveX = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1f, 1, 0, 0));
                curveX.postWrapMode = wrapMode;
                curveY = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1f, 1, 0, 0));
                curveY.postWrapMode = wrapMode;
                curveZ = new AnimationCurve();
                break;
        }
    }

    void Update()
    {
        time += Time.deltaTime * timeMultiplier;

        // Starting from startPosition each frame keeps offsets from piling up; Diagonal at time
        // 0.5 with distanceMultiplier (2,3,1) gives an offset of (1,1.5,0).
        currPosition = startPosition;

        currPosition.x += curveX.Evaluate(time) * distanceMultiplier.x;
        currPosition.y += curveY.Evaluate(time) * distanceMultiplier.y;
        currPosition.z += curveZ.Evaluate(time) * distanceMultiplier.z;

        transform.localPosition = currPosition;
    }
}
