/*
 * Drives one chest widget through its Animator. Init holds the open clip at its first frame and
 * clears particles. DropAndOpen and Open restart the drop or open clip from the beginning.
 * OnStartParticle and OnEndOpenAnimation start the particles and announce the end of opening
 * through onEndOpenAnimation. Clicks report the chest's index through onClickButton.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiChest : MonoBehaviour
{
    [SerializeField]
    private Button button;
    [SerializeField]
    private ParticleSystem particleSystem;
    [SerializeField]
    private Image rewardImage;

    [SerializeField]
    private Animator animator;

    public bool Interactable
    {
        get => button.interactable;
        set => button.interactable = value;
    }

    public Action<int> onClickButton;
    public Action onEndOpenAnimation;

    private int index;

    /// <summary>
    /// Hashed once per instance, so Play is called with ints rather than state names.
    /// </summary>
    private int openHash = Animator.StringToHash("OpenAnimation");
    private int dropHash = Animator.StringToHash("DropAnimation");

    /// <summary>
    /// Used as the reward image's local scale, not as a position; the Vector2 converts with z set
    /// to 0.
    /// </summary>
    private Vector3 scrollPosition = new Vector2(0.55f, 1f);

    public void Init(int index = 0)
    {
        this.index = index;

        // Speed 0 plus Update(0) applies the open clip's first frame immediately and holds it
        // there until Open or DropAndOpen sets speed back to 1.
        animator.speed = 0f;
        // Layer -1 with normalized time 0 restarts the named state from its start.
        animator.Play(openHash, -1, 0f);
        animator.Update(0f);

        particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

    public void DropAndOpen(Sprite sprite = null)
    {
        if (sprite != null)
        {
            rewardImage.sprite = sprite;
            // Only a newly supplied sprite gets this scale; a null argument keeps the current
            // sprite and scale.
            rewardImage.rectTransform.localScale = scrollPosition;
        }

        // Clears leftover particles before the drop starts.
        particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

        animator.speed = 1f;
        animator.Play(dropHash, -1, 0f);
        animator.Update(0f);
    }

    public void Open(Sprite sprite = null)
    {
        AudioManager.Instance.PlaySound("OpenChest");

        if (sprite != null)
        {
            rewardImage.sprite = sprite;
        }

        animator.speed = 1f;
        animator.Play(openHash, -1, 0f);
        animator.Update(0f);
    }

    public void OnClickButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickButton != null)
        {
            // The index stored by Init tells the listener which chest was clicked.
            onClickButton(index);
        }
    }

    public void OnEndDropAnimation()
    {
    }

    public void OnStartParticle()
    {
        particleSystem.Play(true);
    }

    public void OnEndOpenAnimation()
    {
        AudioManager.Instance.PlaySound("BuyArtifact");

        if (onEndOpenAnimation != null)
        {
            onEndOpenAnimation();
        }
    }
}
