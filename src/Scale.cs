/*
 * Pulses uniform scale by evaluating a curve at a phase that grows by speed each frame and wraps
 * from 1 back to 0; SetEnabled resets scale and phase when toggling.
 */
using UnityEngine;

public class Scale: MonoBehaviour
{
	[SerializeField]
	private AnimationCurve scaleCurve;
	[SerializeField]
	private float speed;

	private Transform transform;
	private float factor;

	private void Awake()
	{
		transform = GetComponent<Transform>();
	}

	private void Update()
	{
		factor += Time.fixedDeltaTime * speed;

		if (factor >= 1)
		{
			factor = 0;
		}

		transform.localScale = Vector3.one * scaleCurve.Evaluate(factor);
	}

	public void SetEnabled(bool value)
	{
		if(enabled == value)
		{
			return;
		}

		transform.localScale = Vector3.one;
		factor = 0;
		enabled = value;
	}
}
