using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of every dialog. Showing activates the window and puts it on WindowManager's stack; hiding
/// deactivates it and takes it off again. Nothing is animated: the show "animation" ends on the next
/// frame, after the caller has filled the window.
/// </summary>
public class Window : MonoBehaviour
{
    /// <summary>
    /// Runs once the window has been shown; cleared on hide.
    /// </summary>
    public Action onEndShowAnimation;

    private Coroutine showAnimation;

    public virtual void Show(bool animation = true)
    {
        gameObject.SetActive(true);

        if (WindowManager.Instance != null)
        {
            WindowManager.Instance.AddWindowToTurn(this);
        }

        if (showAnimation != null)
        {
            StopCoroutine(showAnimation);
        }
        showAnimation = StartCoroutine(EndShowAnimation());
    }

    public void Show(bool animation, Action callback)
    {
        Show(animation);

        if (callback != null)
        {
            callback();
        }
    }

    public virtual void Hide(bool animation = true)
    {
        gameObject.SetActive(false);
        onEndShowAnimation = null;

        WindowManager manager = WindowManager.Instance;
        if (manager == null)
        {
            return;
        }

        // The top window leaves the stack at once. A lower one leaves it on the next frame, so
        // HideAllWindows, which walks the stack from the bottom, is not disturbed.
        if (manager.CurrentWindow() == this)
        {
            manager.RemoveWindowOfTurn(this);
        }
        else
        {
            manager.StartCoroutine(RemoveOfTurn(manager));
        }
    }

    public void Hide(bool animation, Action callback)
    {
        Hide(animation);

        if (callback != null)
        {
            callback();
        }
    }

    public bool IsShow()
    {
        return gameObject.activeSelf;
    }

    public virtual void OnEndShowAnimation()
    {
        if (onEndShowAnimation != null)
        {
            onEndShowAnimation();
        }
    }

    /// <summary>
    /// The back key calls this on the top window. Windows with a close button override it.
    /// </summary>
    public virtual void OnClickCloseButton()
    {
    }

    private IEnumerator EndShowAnimation()
    {
        yield return null;

        if (IsShow())
        {
            OnEndShowAnimation();
        }
    }

    private IEnumerator RemoveOfTurn(WindowManager manager)
    {
        yield return null;

        // Shown again in the meantime: it stays.
        if (!IsShow())
        {
            manager.RemoveWindowOfTurn(this);
        }
    }
}
