/*
 * Shows one collectable word with a letter view per letter and a reward view per run of equal
 * reward types, built once from prefabs in Init. UpdateViews asks the collecting words manager
 * which letters are available and whether the whole word is collected. It then marks each letter
 * and enables the exchange button only when the word is complete. Clicking exchange passes the
 * word to a caller-set action.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiWordView : MonoBehaviour
{
    [SerializeField] private UiLetterView uiLetterViewPrefab;
    [SerializeField] private UiRewardView uiRewardViewPrefab;

    [Space]

    [SerializeField] private Button exchangeButton;

    private List<UiLetterView> uiLetterViews;
    private List<UiRewardView> uiRewardViews;

    private bool[] lettersStatus;
    private Word word;

    public System.Action<Word> onClickExchangeButton;

    public void Init(Word word)
    {
        this.word = word;

        uiLetterViews = new List<UiLetterView>();
        uiRewardViews = new List<UiRewardView>();

        // Starting from RemoveEnemy means a first reward of that type gets no view. After that, a
        // view is made only when the type differs from the previous reward, so types A, A, B, A
        // give views A, B, A.
        E_GiftCurrency giftCurrency = E_GiftCurrency.RemoveEnemy;

        for (int i = 0; i < word.letters.Length; i++)
        {
            UiLetterView uiLetterView = Instantiate(uiLetterViewPrefab, uiLetterViewPrefab.transform.parent);

            uiLetterView.Init(word.letters[i]);

            uiLetterViews.Add(uiLetterView);
        }


        for (int i = 0; i < word.rewards.Length; i++)
        {
            if (word.rewards[i].rewardType != giftCurrency)
            {
                giftCurrency = word.rewards[i].rewardType;

                UiRewardView uiRewardView = Instantiate(uiRewardViewPrefab, uiRewardViewPrefab.transform.parent);
                
                uiRewardView.Init(word.id, giftCurrency);

                uiRewardViews.Add(uiRewardView);
            }
        }

        // The prefabs are templates under the same parents as their clones and are destroyed once
        // cloning is done.
        Destroy(uiLetterViewPrefab.gameObject);
        Destroy(uiRewardViewPrefab.gameObject);

        UpdateViews();
    }

    public void UpdateViews()
    {
        lettersStatus = new bool[word.letters.Length];

        bool wordCollected;

        // This replaces the array created just above. Its entries are indexed per letter, matching
        // uiLetterViews.
        lettersStatus = SingletonResources<DataCenter>.Instance.CollectingWordsManager.GetAvailibleLetters(word, out wordCollected);

        for (int i = 0; i < word.letters.Length; i++)
        {
            if (lettersStatus[i])
            {
                uiLetterViews[i].Available();
            }
            else
            {
                uiLetterViews[i].Unavailable();
            }
        }

        CheckWord(wordCollected);
    }

    private void CheckWord(bool wordCollected)
    {
        exchangeButton.interactable = wordCollected;
    }

    public void OnClickExchangeButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        if (onClickExchangeButton != null)
        {
            onClickExchangeButton(word);
        }
    }
}
