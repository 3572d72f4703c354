/*
 * Panel whose Show and Hide toggle its GameObject. Hide also clears the back callback, so the
 * owner must set it again before each showing.
 */
using System;
using UnityEngine;

public class UiClanChangeCoOwnerPanel : MonoBehaviour
{
    public Action onClickBackButton;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        onClickBackButton = null;
    }

    public void OnClickBackButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickBackButton != null)
            onClickBackButton();
    }
}
