/*
 * Creates one T lazily on first Instance access and returns that same object afterwards.
 */
using System;

public class Singleton<T> where T : class, new()
{
    private static T instance;
    public static T Instance
    {
        get
        {
            if(instance == null) 
            { 
                instance = Activator.CreateInstance<T>();
            }

            return instance;
        }
    }
}
