using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rewards of a finished event for the rank reached, with a get button.
/// </summary>
public class EventRewardWindow : Window
{
    public Action onClickGetButton;

    [SerializeField]
    private Text rankText;
    [SerializeField]
    private UiGiftView uiGiftViewPrefab;
    [SerializeField]
    private Text getButtonText;

    private UiGiftView[] uiGiftViews;

    public void Show(int rank, Gift[] gifts, bool animation = true)
    {
        base.Show(animation);

        rankText.text = rank.ToString();
        getButtonText.text = Localization.Instance.Get("get");

        // The prefab is a hidden template; the views of an earlier showing are replaced.
        uiGiftViewPrefab.gameObject.SetActive(false);
        if (uiGiftViews != null)
        {
            for (int i = 0; i < uiGiftViews.Length; i++)
            {
                Destroy(uiGiftViews[i].gameObject);
            }
        }

        uiGiftViews = new UiGiftView[gifts.Length];
        for (int i = 0; i < gifts.Length; i++)
        {
            uiGiftViews[i] = Instantiate(uiGiftViewPrefab, uiGiftViewPrefab.transform.parent);
            uiGiftViews[i].gameObject.SetActive(true);
            uiGiftViews[i].Init(gifts[i]);
        }
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        onClickGetButton = null;
    }

    public void OnClickGetButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickGetButton != null)
        {
            onClickGetButton();
        }
    }
}
