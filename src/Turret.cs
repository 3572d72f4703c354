/*
 * Shows and hides a turret through two animator states, arming attacks only when the show
 * animation finishes and deactivating the object when the hide animation finishes. The
 * isShowAnimation flag records which call came last, so an end event from an interrupted animation
 * does nothing.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
public class Turret : MonoBehaviour
{
    [SerializeField] Animator animator;
    [SerializeField] string sortingLayerName;
    public bool IsAttak { get; set; }
    private bool isShowAnimation;
    int showHash = Animator.StringToHash("ShowAnimation");
    int hideHash = Animator.StringToHash("HideAnimation");
    public ObscuredFloat DamageModifier { get; private set; }
    public ObscuredFloat DamageEffectCount { get;private set; }
    public void Awake()
    {
        // Passing true includes inactive children, so hidden parts also get the sorting layer.
        SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
        int sortingLayerID = SortingLayer.NameToID(sortingLayerName);
        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            spriteRenderer.sortingLayerID = sortingLayerID;
        }
    }
    public void Show(float power)
    {
        AudioManager.Instance.PlaySound("TurretShow");
        // For example, power 150 with slashAttackMax 100 gives a modifier of 1.5.
        DamageModifier = power / (int)GameConfig.Instance.slashAttackMax;
        //攻撃エフェクトを出す数
        DamageEffectCount = Mathf.Min(3, Mathf.RoundToInt(DamageModifier));
        gameObject.SetActive(true);
        IsAttak = false;
        isShowAnimation = true;
        // The show state restarts from normalized time 0, and Update(0) applies it immediately
        // rather than on the next frame.
        animator.Play(showHash, -1, 0);
        animator.Update(0);
    }
    public void Hide()
    {
        AudioManager.Instance.PlaySound("TurretHide");
        IsAttak = false;
        isShowAnimation = false;
        if (animator != null)
        {
            animator.Play(hideHash, -1, 0);
            animator.Update(0);
        }
    }
    public void OnShowEndAnimation()
    {
        // Ignored if Hide ran before the show clip ended.
        if (!isShowAnimation)
        {
            return;
        }
        IsAttak = true;
    }
    public void OnHideEndAnimation()
    {
        // Ignored if Show ran again during hiding, so a re-shown turret isn't switched off.
        if (isShowAnimation)
        {
            return;
        }
        gameObject.SetActive(false);
    }
}
