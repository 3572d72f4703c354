/*
 * Highlights a quest button by turning its scale effect and shine object on together, or off
 * together.
 */
using UnityEngine;

public class UiQuestButton : MonoBehaviour
{
    [SerializeField] private Scale scale;
    [SerializeField] private GameObject shineGO;

    public void SetHighlighted(bool state)
    {
        scale.SetEnabled(state);
        shineGO.SetActive(state);
    }
}
