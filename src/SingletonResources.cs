/*
 * On first use or after destruction, Instance instantiates a copy of the Resources prefab named
 * after T; Awake registers existing components.
 */
using UnityEngine;

public class SingletonResources<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;
	public static T Instance
	{
		get
		{
			if (!instance)
			{
				instance = Instantiate(Resources.Load<T>(typeof(T).Name));
			}

			return instance;
		}
	}

	protected virtual void Awake()
	{
		if (instance == null)
		{
			instance = GetComponent<T>();
		}
	}
}
