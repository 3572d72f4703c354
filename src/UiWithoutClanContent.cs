/*
 * Create-clan and search-clan buttons that play a click and forward to owner-assigned callbacks.
 * Hide clears both callbacks, so they must be set again before each showing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiWithoutClanContent : UiContent
{
    public System.Action onClickCreateClanButton;
    public System.Action onClickSearchClanButton;

    public override void Hide()
    {
        base.Hide();

        this.onClickCreateClanButton = null;
        this.onClickSearchClanButton = null;
    }

    public void OnClickCreateClanButton()
    {
        AudioManager.Instance.PlaySound("Click");
        if (this.onClickCreateClanButton != null)
            this.onClickCreateClanButton();
    }

    public void OnClickSearchClanButton()
    {
        AudioManager.Instance.PlaySound("Click");
        if (this.onClickSearchClanButton != null)
            this.onClickSearchClanButton();
    }
}
