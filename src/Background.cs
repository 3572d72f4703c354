using UnityEngine;

/// <summary>
/// A location's background. Its platforms stand under the supporters and are shown as higher
/// supporters join (ObjectManager.UpdateBackgroundPlatforms).
/// </summary>
public class Background : MonoBehaviour
{
    [SerializeField] private GameObject[] platforms;

    public void Init()
    {
        // A fresh background starts with every platform hidden.
        for (int i = 0; i < platforms.Length; i++)
        {
            platforms[i].SetActive(false);
        }
    }

    public void ShowPlatform(int index)
    {
        // A background with fewer platforms than asked for shows the ones it has.
        if (index < platforms.Length)
        {
            platforms[index].SetActive(true);
        }
    }
}
