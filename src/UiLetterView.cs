/*
 * Shows one letter's small icon and switches between a locked look and a look that shows how many
 * of that letter are held.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiLetterView : MonoBehaviour
{
    [SerializeField] private Image letterImage;
    [SerializeField] private GameObject unableGO;
    [SerializeField] private GameObject letterCountGO;
    [SerializeField] private Text letterCount;

    private Letter letter;

    public void Init(Letter letter)
    {
        this.letter = letter;

        letterImage.sprite = letter.SmallIcon;
    }

    public void Unavailable()
    {
        unableGO.SetActive(true);
        letterCountGO.SetActive(false);
    }

    public void Available()
    {
        unableGO.SetActive(false);
        letterCountGO.SetActive(true);

        // The count is read from the letter when Available is called, so Init must come first.
        letterCount.text = letter.Count.ToString();
    }
}
