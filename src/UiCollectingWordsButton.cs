/*
 * Highlights the collecting-words button when any word has letters available. OnLetterCountChanged
 * recomputes the flag from scratch over all words. OnLetterCollected checks only the words that
 * contain the new letter, and it can switch the flag on but never off. Both handlers apply the
 * flag to the Scale and the shine object.
 */
using UnityEngine;

public class UiCollectingWordsButton : MonoBehaviour
{
    [SerializeField]
    private Scale scale;
    [SerializeField]
    private GameObject shineGO;

    /// <summary>
    /// Shared by both handlers; only OnLetterCountChanged resets it to false.
    /// </summary>
    private bool isActive = false;

    private void OnEnable()
    {
        GameController.onLetterCollected += OnLetterCollected;
        GameController.onLettersCountChanged += OnLetterCountChanged;

        // Evaluates once on enable, so the highlight is correct before any event fires.
        OnLetterCountChanged();
    }

    private void OnDisable()
    {
        GameController.onLetterCollected -= OnLetterCollected;
        GameController.onLettersCountChanged -= OnLetterCountChanged;
    }

    private void OnLetterCollected(int letterID)
    {
        Letter letter = DataCenter.Instance.InventoryManager.Letters[letterID];

        for (int i = 0; i < DataCenter.Instance.CollectingWordsManager.Words.Length; i++)
        {
            bool contains = DataCenter.Instance.CollectingWordsManager.IsContainsLetter(letter, DataCenter.Instance.CollectingWordsManager.Words[i]);

            if (contains)
            {
                // Only the out flag is used; the returned letters are discarded.
                DataCenter.Instance.CollectingWordsManager.GetAvailibleLetters(DataCenter.Instance.CollectingWordsManager.Words[i], out bool availible);

                // Once true, the flag stays true until the next full recount.
                if (availible && !isActive)
                {
                    isActive = true;
                }
            }
        }

        SetHighlighted(isActive);
    }

    private void OnLetterCountChanged()
    {
        isActive = false;

        for (int i = 0; i < DataCenter.Instance.CollectingWordsManager.Words.Length; i++)
        {
            DataCenter.Instance.CollectingWordsManager.GetAvailibleLetters(DataCenter.Instance.CollectingWordsManager.Words[i], out bool availible);

            if (availible)
            {
                isActive = true;
            }
        }

        SetHighlighted(isActive);
    }

    private void SetHighlighted(bool value)
    {
        scale.SetEnabled(value);
        shineGO.SetActive(value);
    }
}
