/*
 * A siege entry button. While the siege runs it shows a cooldown timer or a highlight, updated
 * once per second; after the siege ends it shows a loading state. Show must run before the first
 * tick, since OnTimerUpdate reads the siege it stores.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiSiegeButton : MonoBehaviour
{
    [SerializeField] private Scale scale;
    [SerializeField] private Text timerText;
    [SerializeField] private GameObject shineGO;
    [SerializeField] private GameObject loadingGO;
    [SerializeField] private Button button;

    private Siege siege;

    private void OnEnable()
    {
        TimeManager.onEverySecondUpdate += OnTimerUpdate;
    }

    private void OnDisable()
    {
        TimeManager.onEverySecondUpdate -= OnTimerUpdate;
    }

    private void OnTimerUpdate()
    {
        // Only Start is handled; in Wait and End, the look set by ApplyStatus stays.
        if (siege.Status == E_SiegeStatus.Start)
        {
            // The timer shows only during a cooldown with attacks left in either pool. Otherwise
            // the button is highlighted.
            if (TimeManager.Instance.NetworkDateTime < siege.AttackCooldown && (siege.RemainsAttack > 0 || siege.AllianceRemainsAttack > 0))
            {
                timerText.gameObject.SetActive(true);
                timerText.text = siege.AttackCooldown.Subtract(TimeManager.Instance.NetworkDateTime).TotalSeconds.ToTimeFormat();
                SetHighlighted(false);
            }
            else
            {
                timerText.gameObject.SetActive(false);
                SetHighlighted(true);
            }
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        siege = DataCenter.Instance.SiegeManager.Siege;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ApplyStatus(E_SiegeStatus status)
    {
        // Resets everything first, so only End adds loading. Wait and Start begin plain, and the
        // ticks add the timer or highlight.
        SetShowTimer(false);
        SetShowLoading(false);
        SetHighlighted(false);

        switch (status)
        {
            case E_SiegeStatus.Wait:
            case E_SiegeStatus.Start:
                break;

            case E_SiegeStatus.End:
                SetShowLoading(true);
                break;
        }
    }

    private void SetShowTimer(bool value)
    {
        timerText.gameObject.SetActive(value);
    }

    private void SetShowLoading(bool value)
    {
        loadingGO.SetActive(value);
        // While loading, the button cannot be pressed.
        button.interactable = !value;
    }

    private void SetHighlighted(bool value)
    {
        scale.SetEnabled(value);
        shineGO.SetActive(value);
    }
}
