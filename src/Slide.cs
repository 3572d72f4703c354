/*
 * One comic panel. Show activates it, sets its text, clears the shown flag and restarts the show
 * animation from its first frame. OnEndShowAnimation disables the animator and makes IsShow true,
 * which ComicsController polls.
 */
using UnityEngine;
using UnityEngine.UI;

public class Slide : MonoBehaviour
{
    [SerializeField]
    private Text message;
    [SerializeField]
    private Animator animator;

    private bool isShow;
    private int showHash = Animator.StringToHash("ShowAnimation");

    public void Show(string text)
    {
        gameObject.SetActive(true);

        message.text = text;
        isShow = false;
        
        animator.enabled = true;

        animator.Play(showHash, -1, 0f);
        // Update(0) applies the first animation frame at once, before the next render.
        animator.Update(0f);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public bool IsShow()
    {
        return this.isShow;
    }

    public void OnEndShowAnimation()
    {
        animator.enabled = false;
        this.isShow = true;
    }
}
