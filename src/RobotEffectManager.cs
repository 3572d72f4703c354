/*
 * Exposes the robot effects set in the Inspector; Init does nothing.
 */
using UnityEngine;

public class RobotEffectManager : MonoBehaviour
{
	[SerializeField]
	private RobotEffect[] robotEffects;

	public RobotEffect[] RobotEffects
	{
		get
		{
			return this.robotEffects;
		}
	}

	public void Init()
	{
		
	}
}
