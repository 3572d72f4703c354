/*
 * A fixed row with a localized name and description whose button opens the time travel window. It
 * has no data of its own to refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiTimeTravelCell : UiScrollCell
{
    [SerializeField] Text nameText = default;
    [SerializeField] Text descriptionText = default;

    #region - Initialize -
    public void Init()
    {
        nameText.text = Localization.Instance.Get("time_travel_name");
        descriptionText.text = Localization.Instance.Get("time_travel_desc");
    }
    #endregion


    #region - UpdateCell -
    public override void UpdateCell()
    {
        // Adds nothing beyond the base update, because the texts are set once in Init.
        base.UpdateCell();
    }

    public void OnClickButton()
    {
        AudioManager.Instance.PlaySound("Click");
        InterfaceController.Instance.ShowTimeTravelWindow();
    }
    #endregion
}
