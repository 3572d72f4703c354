/*
 * Sets the Image on this GameObject to the sprite found through its localization key, then resizes
 * it to the sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedImage : MonoBehaviour
{
    [SerializeField] private string localizedKey = "INSERT_KEY_HERE";
    
    private void Start()
    {
        var image = GetComponent<Image>();
        var sprite = Localization.Instance.GetSprite(localizedKey);
        image.sprite = sprite;
        image.SetNativeSize();
    }
}
