/*
 * Sizes an orthographic camera for a virtual screen 1920 wide at the device's aspect, and exposes
 * itself as a static instance.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
     
     public Camera currCamera;

     public static CameraController Instance { get; private set; }
     [HideInInspector]
     public float screenAspect;
     [HideInInspector]
     public int screenWidth;
     [HideInInspector]
     public int screenHeight;

     private void Awake() {
          Instance = this;
          UpdateSize();
     }

     /// <summary>
     /// At 16:9 the aspect is about 1.778, screenHeight becomes 1080 and orthographicSize 5.4.
     /// </summary>
     private void UpdateSize() {
          screenAspect = (float)Screen.width / Screen.height;
          screenWidth = 1920;
          screenHeight = Mathf.FloorToInt(1920 / screenAspect);

          currCamera.orthographicSize = screenHeight / 200f;
     }

}
