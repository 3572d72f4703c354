/*
 * Replaces this GameObject's Text with the localized string for its key, or with the key itself
 * when no entry exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    [SerializeField] private string localizedKey = "INSERT_KEY_HERE";
    
    private void Start()
    {
        GetComponent<Text>().text = Localization.Instance.Get(localizedKey);
    }
}
