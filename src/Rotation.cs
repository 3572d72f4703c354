/*
 * Turns the object around Z by a fixed angle each time accumulated frame time reaches deltaTime,
 * then restarts the count.
 */
using UnityEngine;

public class Rotation: MonoBehaviour
{
	[SerializeField]
	private float angle;
	[SerializeField]
	private float deltaTime;

	private Transform transform;
	private float factor;
    private void Awake()
    {
		transform = GetComponent<Transform>();
	}

	private void Update()
    {
		factor += Time.fixedDeltaTime;
		
		if(factor >= deltaTime)
        {
			transform.Rotate(0, 0, angle);
			factor = 0;
        }
    }
}
