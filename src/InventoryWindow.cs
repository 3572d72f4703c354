/*
 * Shows the inventory tab content and makes its panel button call Use on the chosen item, setting
 * that handler anew on each Show; closing goes through onClickCloseButton, which Hide clears so
 * each opener must set its own.
 */
using System;
using UnityEngine;

/// <summary>
/// The player's inventory; the panel button of the selected item uses it.
/// </summary>
public class InventoryWindow : Window
{
    public Action onClickCloseButton;

    [SerializeField]
    private UiInventoryTabContent uiInventoryTabContent;

    public override void Show(bool animation = true)
    {
        base.Show(animation);

        uiInventoryTabContent.onClickPanelButton = (item) => { item.Use(); };
        uiInventoryTabContent.Show();
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        onClickCloseButton = null;
    }

    public override void OnClickCloseButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickCloseButton != null)
        {
            onClickCloseButton();
        }
    }
}
