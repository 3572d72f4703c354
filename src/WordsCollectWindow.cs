using System;
using UnityEngine;

/// <summary>
/// The words to collect. A word whose letters are all held is exchanged for a random reward, which
/// spends one of each of its letters.
/// </summary>
public class WordsCollectWindow : Window
{
    public Action onClickCloseButton;

    [SerializeField]
    private UiWordView uiWordViewPrefab;

    private UiWordView[] uiWordViews;

    public override void Show(bool animation = true)
    {
        base.Show(animation);

        if (uiWordViews == null)
        {
            Word[] words = DataCenter.Instance.CollectingWordsManager.Words;
            uiWordViews = new UiWordView[words.Length];

            for (int i = 0; i < words.Length; i++)
            {
                uiWordViews[i] = Instantiate(uiWordViewPrefab, uiWordViewPrefab.transform.parent);
                uiWordViews[i].Init(words[i]);
                uiWordViews[i].onClickExchangeButton = OnClickExchangeButton;
            }

            // The template is destroyed after cloning, so the views are built only once.
            Destroy(uiWordViewPrefab.gameObject);
        }
        else
        {
            UpdateViews();
        }
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        onClickCloseButton = null;
    }

    private void UpdateViews()
    {
        for (int i = 0; i < uiWordViews.Length; i++)
        {
            uiWordViews[i].UpdateViews();
        }
    }

    private void OnClickExchangeButton(Word word)
    {
        // Null when nothing is left to win; the letters are then kept.
        RewardItem reward = DataCenter.Instance.CollectingWordsManager.GetReward(word);
        if (reward == null)
        {
            return;
        }

        for (int i = 0; i < word.letters.Length; i++)
        {
            word.letters[i].Count--;
        }

        GameController.Instance.CollectReward(reward);
        UpdateViews();

        RewardWindow rewardWindow = WindowManager.Instance.GetWindow<RewardWindow>();
        rewardWindow.onClickGetButton = () => { rewardWindow.Hide(true); };
        rewardWindow.Show(reward, Localization.Instance.Get("got_gift_title"));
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
