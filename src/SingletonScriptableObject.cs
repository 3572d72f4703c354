/*
 * Instance loads the Resources asset named after T, and loads it again whenever the cached
 * reference is missing or destroyed.
 */
using UnityEngine;

public abstract class SingletonScriptableObject<T> : ScriptableObject where T : ScriptableObject
{
    private static T instance;
    public static T Instance
    {
        get
        {
            if (!instance)
            {
                instance = Resources.Load<T>(typeof(T).Name);
            }

            return instance;
        }
    }
}
