/*
 * Colour swatch button. Set stores its index and tint. SetOpen shows the lock overlay when the
 * colour is closed. SetActive swaps the background between the on and off sprites. A click plays a
 * sound and reports the stored index to onClickButton.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiClanColorButton : MonoBehaviour
{
    public Action<int> onClickButton;

    [SerializeField] private Image colorImage;
    [SerializeField] private GameObject lockGO;
    [SerializeField] private Image bgImage;
    [SerializeField] private Sprite onSprite;
    [SerializeField] private Sprite offSprite;

    private int index;

    public void Set(int index, Color color)
    {
        this.index = index;
        colorImage.color = color;
    }

    public void SetOpen(bool value)
    {
        lockGO.SetActive(!value);
    }

    public void SetActive(bool value)
    {
        bgImage.sprite = value ? onSprite : offSprite;
    }

    public void OnClickButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickButton != null)
            onClickButton(index);
    }
}
