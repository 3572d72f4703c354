/*
 * Controls the stage header: localized stage and enemy counters, or in their place a boss button
 * with a countdown. ShowResumeBossButton, ShowPauseBossButton and HideBossButton switch between
 * these layouts. The button's click picks pause or resume based on the data center's IsPauseBoss
 * flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiStageInfoView : MonoBehaviour
{
    [SerializeField] Text stageText = default;
    [SerializeField] Text enemyText = default;
    [SerializeField] Button bossButton = default;
    [SerializeField] Text bossButtonText = default;
    [SerializeField] Text bossTimeText = default;
    [SerializeField] Text bossStageText = default;

    public void SetStage(int value)
    {
        // The number is turned into a string and goes through the string overload, so both texts
        // are formatted one way.
        SetStage(value.ToString());
    }

    public void SetStage(string value)
    {
        stageText.text = string.Format(Localization.Instance.Get("info_stage"), value);

        // The short boss stage label is optional, so it is updated only when it is assigned.
        if (bossStageText != null)
            bossStageText.text = string.Format(Localization.Instance.Get("info_stage_short"), value);
    }

    public void SetEnemy(int value, int max)
    {
        enemyText.text = string.Format(Localization.Instance.Get("info_enemy"), value, max);
    }

    public void ShowResumeBossButton()
    {
        stageText.gameObject.SetActive(false);
        enemyText.gameObject.SetActive(false);
        bossButton.gameObject.SetActive(true);
        // In the resume layout the countdown is hidden; the pause layout shows it.
        bossTimeText.gameObject.SetActive(false);
        bossButtonText.text = Localization.Instance.Get("resume_boss");
    }

    public void ShowPauseBossButton()
    {
        stageText.gameObject.SetActive(false);
        enemyText.gameObject.SetActive(false);
        bossButton.gameObject.SetActive(true);
        bossTimeText.gameObject.SetActive(true);
        bossButtonText.text = Localization.Instance.Get("pause_boss");
    }

    public void HideBossButton()
    {
        stageText.gameObject.SetActive(true);
        enemyText.gameObject.SetActive(true);
        // The stage and enemy texts come back, and the boss countdown text keeps its last
        // visibility.
        bossButton.gameObject.SetActive(false);
    }

    public void SetBossTime(float time)
    {
        // Casting to int truncates, and then 1 is added: 2.3 shows "3", and 0 shows "1".
        bossTimeText.text = ((int)time + 1).ToString();
    }

    public void OnClickBossButton()
    {
        AudioManager.Instance.PlaySound("Click");

        // If the boss is paused the click resumes it; otherwise it pauses it.
        if (DataCenter.Instance.IsPauseBoss)
            GameController.Instance.ResumeBoss();
        else
            GameController.Instance.PauseBoss();
    }
}
