/*
 * Controls a robot that cycles between hidden and shown on a Timer. Show plays the show clip and
 * starts a timeout that calls Hide. Finishing the hide, through the clip's event or immediately,
 * deactivates the object and starts a RobotFrequency timer that calls Show again. Interactable
 * turns true only when the show clip reports its end, and false on Hide or Idle. Awake keeps the
 * robot off during the early tutorial; otherwise it hides at once, which starts the cycle.
 */
using UnityEngine;

public class Robot : MonoBehaviour
{
    public bool Interactable { get; private set; }

    [SerializeField] private Animator animator;
    [SerializeField] private GameObject bodyGO;

    private int showHash = Animator.StringToHash("ShowAnimation");
    private int hideHash = Animator.StringToHash("HideAnimation");
    private int idleHash = Animator.StringToHash("IdleAnimation");

    public const string TAG = "Robot";

    /// <summary>
    /// The one pending timer; each new timer is created only after the previous one is stopped or
    /// cleared.
    /// </summary>
    private Timer timer;

    #region MonoBehaviour functions

    private void Awake()
    {
        // don't show when tutorial not complete basic
        if (!TutorialController.IsCompleteBasicTutorial && TutorialController.Step < 7)
        {
            // The object is turned off and no timer is started, so the robot stays away until
            // something calls Show.
            gameObject.SetActive(false);
        }
        else
        {
            // A hide without animation runs OnEndHideAnimation directly, so the first appearance
            // waits one RobotFrequency interval.
            Hide(false);
        }
    }

    private void OnDestroy()
    {
        if (timer != null)
            timer.Stop();

        timer = null;
    }

    public void Show()
    {
        gameObject.SetActive(true);

        if (timer != null)
            timer.Stop();

        timer = new Timer(SingletonScriptableObject<GameConfig>.Instance.robotTimeout, OnShowingTimerComplete);

        animator.enabled = true;
        // Restarts the clip at normalized time 0 on the default layer, and Update(0) applies its
        // first frame in this same frame.
        animator.Play(showHash, -1, 0f);
        animator.Update(0f);

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("ShowRobot");
    }

    public void Hide(bool animation = true)
    {
        Interactable = false;

        if (timer != null)
        {
            timer.Stop();
            timer = null;
        }

        if (animation)
        {
            animator.enabled = true;
            animator.Play(hideHash, -1, 0f);
            animator.Update(0f);
        }
        else
        {
            // Skips the clip and runs the end-of-hide step now, which also starts the next show
            // timer.
            OnEndHideAnimation();
        }
    }

    /// <summary>
    /// Stops the timer without starting a new one, so the robot stays idle until Show or Hide is
    /// called.
    /// </summary>
    public void Idle()
    {
        Interactable = false;

        if (timer != null)
        {
            timer.Stop();
            timer = null;
        }

        animator.enabled = true;
        animator.Play(idleHash, -1, 0f);
        animator.Update(0f);
    }

    public Vector3 GetPosition()
    {
        return bodyGO.transform.position;
    }

    #endregion

    private void OnShowingTimerComplete()
    {
        Hide(true);
    }

    private void OnHidingTimerComplete()
    {
        Show();
    }

    #region Animation functions

    public void OnEndShowAnimation()
    {
        Interactable = true;
    }

    public void OnEndHideAnimation()
    {
        // The Animator stays disabled while hidden and is re-enabled by Show, Hide or Idle.
        animator.enabled = false;
        gameObject.SetActive(false);

        // Started with the current RobotFrequency; Hide has already stopped and cleared the
        // previous timer.
        timer = new Timer(SingletonResources<DataCenter>.Instance.RobotFrequency, OnHidingTimerComplete);
    }

    #endregion
}
