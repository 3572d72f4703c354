/*
 * Draws the HUD button for one active skill and keeps it matched to the skill's state. Init writes
 * three callbacks into the skill's delegate fields and draws the current status, and OnDisable
 * clears those fields again. The skill calls the callbacks to switch looks and to report timer
 * progress. While the skill is in Rollback, an ads badge follows AdsController video availability.
 * A click uses the skill when it is Available and opens the ads window when it is in Rollback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiActiveSkillView : MonoBehaviour
{
    [SerializeField]
    private Image image;
    [SerializeField]
    private Image timerImage;
    [SerializeField]
    private Text timerText;
    [SerializeField]
    private GameObject adsGO;

    [SerializeField]
    private Sprite onSprite;
    [SerializeField]
    private Sprite offSprite;
    [SerializeField]
    private Sprite onTimerSprite;
    [SerializeField]
    private Sprite offTimerSprite;

    /// <summary>
    /// Timer text is yellow while the skill executes and white during rollback.
    /// </summary>
    private Color onColor = new Color32(255, 217, 42, 255);
    private Color offColor = new Color32(255, 255, 255, 255);

    private ActiveSkill activeSkill;

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so the view reacts to video changes only while it
        // is enabled.
        AdsController.onVideoAvailableChanged += OnVideoAvailabilityChanged;
    }

    private void OnDisable()
    {
        AdsController.onVideoAvailableChanged -= OnVideoAvailabilityChanged;

        // Setting the fields to null stops the skill from calling into a disabled view. It also
        // drops any other handler stored in those fields.
        activeSkill.onChangeStatus = null;
        activeSkill.onDurationTimerUpdate = null;
        activeSkill.onRollbackUpdate = null;
    }

    public void Init(ActiveSkill activeSkill)
    {
        this.activeSkill = activeSkill;

        // These are plain assignments, not +=, so this view replaces any earlier listener on the
        // skill.
        activeSkill.onChangeStatus = OnChangeStatus;
        activeSkill.onDurationTimerUpdate = OnDurationTimerUpdate;
        activeSkill.onRollbackUpdate = OnRollbackTimerUpdate;

        // Draws the current status right away, so the view matches the skill without waiting for a
        // status change.
        OnChangeStatus(activeSkill.Status);
    }

    private void OnChangeStatus(E_ActiveSkillStatus activeSkillStatus)
    {
        switch (activeSkillStatus)
        {
            case E_ActiveSkillStatus.Available:
                image.enabled = true;
                image.sprite = onSprite;

                timerText.gameObject.SetActive(false);

                timerImage.gameObject.SetActive(true);
                timerImage.sprite = onTimerSprite;
                // Resizes the image to the pixel size of the timer sprite just assigned.
                timerImage.rectTransform.sizeDelta = timerImage.sprite.rect.size;
                // The ring stays full until the first timer update arrives.
                timerImage.fillAmount = 1f;

                adsGO.SetActive(false);
                break;
            case E_ActiveSkillStatus.Executing:
                image.enabled = true;
                image.sprite = onSprite;

                timerText.gameObject.SetActive(true);
                timerText.color = onColor;

                timerImage.gameObject.SetActive(true);
                timerImage.sprite = onTimerSprite;
                timerImage.rectTransform.sizeDelta = timerImage.sprite.rect.size;
                timerImage.fillAmount = 1f;

                adsGO.SetActive(false);
                break;
            case E_ActiveSkillStatus.Rollback:
                image.enabled = true;
                image.sprite = offSprite;

                timerText.gameObject.SetActive(true);
                timerText.color = offColor;

                timerImage.gameObject.SetActive(true);
                timerImage.sprite = offTimerSprite;
                timerImage.rectTransform.sizeDelta = timerImage.sprite.rect.size;
                timerImage.fillAmount = 1f;

                // The badge shows only if an ad is ready at this moment; later changes arrive
                // through OnVideoAvailabilityChanged.
                adsGO.SetActive(AdsController.Instance.IsReady());
                break;
            case E_ActiveSkillStatus.Unavailable:
                // Unavailable hides the icon and both timer elements entirely.
                image.enabled = false;

                timerText.gameObject.SetActive(false);
                timerImage.gameObject.SetActive(false);

                adsGO.SetActive(false);
                break;
            default:
                break;
        }
    }

    private void OnDurationTimerUpdate(float time, float totalTime)
    {
        // Fill is the complement of time/totalTime, so time 3 of totalTime 10 gives 0.7.
        timerImage.fillAmount = 1f - time / totalTime;
        timerText.text = time.ToTimeFormat();
    }

    private void OnRollbackTimerUpdate(float time, float totalTime)
    {
        // Rollback fill is the plain ratio and runs opposite to the duration fill: 3 of 10 gives
        // 0.3.
        timerImage.fillAmount = time / totalTime;
        timerText.text = time.ToTimeFormat();
    }

    private void OnVideoAvailabilityChanged(bool value)
    {
        // Availability changes outside Rollback are ignored, because the other states keep the
        // badge off.
        if (activeSkill.Status == E_ActiveSkillStatus.Rollback)
        {
            adsGO.SetActive(value);
        }
    }

    public void OnClickButton()
    {
        AudioManager.Instance.PlaySound("Click");

        // In Executing and Unavailable, a click only plays the sound.
        switch (activeSkill.Status)
        {
            case E_ActiveSkillStatus.Available:
                GameController.Instance.UseActiveSkill(activeSkill.id, false, false);
                break;
            case E_ActiveSkillStatus.Rollback:
                InterfaceController.Instance.ShowActiveSkillAdsWindow(activeSkill.id);
                break;
        }
    }
}
