/*
 * Loading window that shows and hides without animation by default.
 */
using UnityEngine.UI;

public class LoadingWindow : Window
{
    public override void Show(bool animation = false)
    {
        base.Show(animation);
    }

    public override void Hide(bool animation = false)
    {
        base.Hide(animation);
    }
}
