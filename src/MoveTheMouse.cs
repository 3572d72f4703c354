/*
 * Makes the object follow the cursor each frame, converting the mouse position through the main
 * camera and flattening it to z = 0.
 */
using UnityEngine;

public class MoveTheMouse : MonoBehaviour
{
    private new Transform transform;

    private new Camera camera;

    private Vector3 worldPosition;



    void Start()
    {
        transform = GetComponent<Transform>();

        camera = Camera.main;
    }

    void Update()
    {
        worldPosition = camera.ScreenToWorldPoint(Input.mousePosition);
        worldPosition.z = 0;

        transform.localPosition = worldPosition;
    }
}
