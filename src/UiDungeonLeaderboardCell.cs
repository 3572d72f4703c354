/*
 * Leaderboard row that shows a name and damage total and keeps the player id, so a click can open
 * that player's profile; the profile's message button closes the profile and event windows and
 * passes its id to the chat tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiDungeonLeaderboardCell : MonoBehaviour
{
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text scoreText;

    private int id;

    public void Init(int id, string name, double damage)
    {
        this.id = id;


        this.nameText.text = name;
        this.scoreText.text = damage.ToDecimalDisplay();
    }

    public void OnClickItem()
    {
        ProfileWindow profileWindow = WindowManager.Instance.GetWindow<ProfileWindow>();
        profileWindow.onClickCloseButton = () =>
        {
            profileWindow.Hide(true);
        };

        profileWindow.onClickMessageButton = (int id) =>
        {
            profileWindow.Hide(true);
            WindowManager.Instance.GetWindow<EventWindow>().Hide(true);
            ChatController.onChatTabReady(id);
        };

        profileWindow.Show(this.id);
    }
}
