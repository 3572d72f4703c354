/*
 * Exposes the fill amount of a filled Image as a progress value, where 0 is empty and 1 is full.
 */
using UnityEngine;
using Image = UnityEngine.UI.Image;

public class UiProgressBar : MonoBehaviour
{
    [SerializeField] private Image filledImage;

    public float Progress
    {
        get
        {
            return filledImage.fillAmount;
        }
        set
        {
            filledImage.fillAmount = value;
        }
    }

}
