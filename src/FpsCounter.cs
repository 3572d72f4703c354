/*
 * Shows frames per second through IMGUI, averaged over windows of more than 0.4 seconds of real
 * time.
 */
using UnityEngine;

public class FpsCounter : MonoBehaviour {

    private const float UPDATE_INTERVAL = 0.4f;
    private double lastInterval;
    private int frames;
    [SerializeField]
    private GUIStyle guiStyle;
    private float timeNow, fps;

    void Start() {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    void Update() {
        ++frames;
        timeNow = Time.realtimeSinceStartup;
        // For example, 21 frames counted by a frame 0.42 s after the window start give 50 fps.
        if(timeNow > lastInterval + UPDATE_INTERVAL) {
            fps = (float)(frames / (timeNow - lastInterval));
            frames = 0;
            lastInterval = timeNow;
        }
    }

    void OnGUI() {
        GUILayout.Label(fps.ToString("f2"), guiStyle);
    }
}
