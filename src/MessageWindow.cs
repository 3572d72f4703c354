using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shared OK/Cancel message dialog. Callbacks are cleared on hide, so callers set them
/// before each Show; the cancel button appears only while a cancel callback is set.
/// </summary>
public class MessageWindow : Window
{
    public Action onClickOkButton;
    public Action onClickCancelButton;

    [SerializeField]
    private Text messageText;
    [SerializeField]
    private Text okButtonText;
    [SerializeField]
    private Button cancelButton;

    /// <summary>
    /// okText is the OK button caption; null or empty gives the usual "ok".
    /// </summary>
    public void Show(string text, bool animation = true, string okText = null)
    {
        base.Show(animation);

        messageText.text = text;
        okButtonText.text = string.IsNullOrEmpty(okText) ? Localization.Instance.Get("ok") : okText;
        cancelButton.gameObject.SetActive(onClickCancelButton != null);
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        onClickOkButton = null;
        onClickCancelButton = null;
    }

    public void OnClickOkButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickOkButton != null)
        {
            onClickOkButton();
        }
    }

    public void OnClickCancelButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickCancelButton != null)
        {
            onClickCancelButton();
        }
    }

    /// <summary>
    /// The back key cancels; a message with no cancel button stays until OK.
    /// </summary>
    public override void OnClickCloseButton()
    {
        if (onClickCancelButton != null)
        {
            OnClickCancelButton();
        }
    }
}
