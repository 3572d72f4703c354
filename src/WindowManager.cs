/*
 * A singleton set in Awake that collects every Window in the loaded scenes, hides them all and
 * serves them by type. turnWindows works like a stack: the last window added is the current one,
 * and HideAllWindows hides every window in it and empties it.
 */
using UnityEngine;

using System.Collections.Generic;

public class WindowManager : MonoBehaviour
{
    public static WindowManager Instance { get; private set; }

    private Window[] windows = new Window[0];

    private List<Window> turnWindows = new List<Window>();

    public WindowManager()
    {

    }

    void OnDisable()
    {
        // Cleared on disable, so Instance reads null until another Awake runs.
        Instance = null;
    }

    void Awake()
    {
        Instance = this;

        // FindObjectsOfTypeAll also returns inactive objects and assets; keeping only those in a
        // valid scene drops prefabs and other assets.
        windows = System.Array.FindAll(Resources.FindObjectsOfTypeAll<Window>(), w => w.gameObject.scene.IsValid());

        for (int i = 0; i < windows.Length; i++)
        {
            windows[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Get window
    /// </summary>
    public T GetWindow<T>() where T : Window
    {
        // Returns the first match in array order, and a subclass matches a base type; when none
        // matches, it logs an error and returns null.
        for (int i = 0; i < windows.Length; i++)
        {
            if (windows[i] is T)
            {
                return (T)windows[i];
            }
        }
        Debug.LogError("Window not found: ");
        return default(T);
    }

    /// <summary>
    /// Add window to turn.
    /// </summary>
    public void AddWindowToTurn(Window value)
    {
        // A window already queued keeps its place and is not moved to the top.
        if (!turnWindows.Contains(value))
        {
            turnWindows.Add(value);
        }
    }

    /// <summary>
    /// Remove window of turn.
    /// </summary>
    public void RemoveWindowOfTurn(Window value)
    {
        if (turnWindows.Contains(value))
        {
            turnWindows.Remove(value);
        }
    }

    public int TurnCount()
    {
        return turnWindows.Count;
    }

    public Window CurrentWindow()
    {
        if (turnWindows.Count <= 0)
            return null;
        // The most recently added window is the current one.
        return turnWindows[turnWindows.Count - 1];
    }

    public void HideAllWindows()
    {
        for (int i = 0; i < turnWindows.Count; i++)
        {
            // Unity's overloaded null check skips windows whose objects were destroyed.
            if (turnWindows[i].gameObject != null)
            {
                turnWindows[i].Hide(false);
            }
        }
        turnWindows.Clear();
    }
}
