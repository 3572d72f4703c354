/*
 * Shows one leaderboard row and opens that player's profile when the row is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiLeaderboardCell : MonoBehaviour
{
    [SerializeField] private GameObject selectGO;
    [SerializeField] private Image image;
    [SerializeField] private Text rangText;
    [SerializeField] private Text nameText;
    [SerializeField] private Text scoreText;

    private int user_id;

    private Color normalColor = new Color32(69, 56, 63, 255);
    private Color selectColor = new Color32(196, 31, 22, 255);

    public void Set(int id, int rang, string name, string short_name, int score, bool isSelect)
    {
        user_id = id;
        rangText.text = rang.ToString();
        // A short name, when present, is prefixed in brackets: short name X with name N gives "[X]
        // N".
        nameText.text = string.IsNullOrEmpty(short_name) ? name : string.Format("[{0}] {1}", short_name, name);
        scoreText.text = score.ToString();

        // The selected row shows its marker on the red background, and other rows get the dark
        // colour.
        if (isSelect)
        {
            selectGO.SetActive(true);
            image.color = selectColor;
        }
        else
        {
            selectGO.SetActive(false);
            image.color = normalColor;
        }
    }

    public void OnClickItem()
    {
        ProfileWindow profileWindow = WindowManager.Instance.GetWindow<ProfileWindow>();

        // The profile window's callbacks are replaced on every click, so the last row clicked owns
        // them.
        profileWindow.onClickCloseButton = () =>
        {
            profileWindow.Hide();
        };

        // The message button closes both the profile and the event window, then hands the id to
        // the chat's static handler.
        profileWindow.onClickMessageButton = (id) =>
        {
            profileWindow.Hide();
            WindowManager.Instance.GetWindow<EventWindow>().Hide();

            ChatController.onClickProfileMessageButton(id);
        };

        profileWindow.Show(user_id);
    }
}
