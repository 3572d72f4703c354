/*
 * Renders one chat message as a row with a time line and a body line, and reports which user a
 * click on the row refers to. Set stores the message and fills both texts, the button state and
 * the alignment from who sent it. UpdateTime later rebuilds only the time line from the stored
 * message. OnClickButton reads that same stored message, so Set must run before either of the
 * other two.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiChatCell : MonoBehaviour {
    [SerializeField] private Text timeText;
    [SerializeField] private Text messageText;
    [SerializeField] private Button button;
    [SerializeField] private bool isPremiumChat;

    /// <summary>
    /// Kept by Set so that UpdateTime and OnClickButton can work without being given the message
    /// again.
    /// </summary>
    private Response.Message message;

    /// <summary>
    /// Gets a user id: the recipient of the current user's own private message, otherwise the
    /// sender.
    /// </summary>
    public System.Action < int > onClickButton;

	public void Set (Response.Message message) {
        this.message = message;

        // A message the current user sent. A positive to_user_id marks it as private, so the
        // recipient's name is put in front of the time in the clan color. For example, a message
        // to "Bob" shows "<color=#RRGGBB>[Bob]</color> " followed by the formatted time.
        if (message.from_user_id == User.Id) {
            if (message.to_user_id > 0) {
                this.button.interactable = true;
                this.timeText.text = string.Format(
                    "<color=#{0}>[{1}]</color> {2}",
                    ColorUtility.ToHtmlStringRGB(SingletonScriptableObject < GameConfig >.Instance.clanColors[message.color_id]),
                    message.to_user_name,
                    SystemExtensions.ToDateTimeChatFormat(message.time)
                );
            }
            else {
                // An outgoing message that goes to no one in particular has no other user to open,
                // so the row cannot be clicked.
                this.button.interactable = false;
                this.timeText.text = SystemExtensions.ToDateTimeChatFormat(
                    message.time
                );
            }
            // Own messages and other users' messages use opposite sides, and isPremiumChat swaps
            // both.
            this.messageText.alignment = this.isPremiumChat ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft;
            // The leading newline keeps the body on the second line, matching incoming rows, whose
            // first line holds the sender's name.
            this.messageText.text = string.Format("\n{0}", message.text);
        }
        else {
            this.button.interactable = true;
            this.timeText.text = SystemExtensions.ToDateTimeChatFormat(
            message.time
            );
            this.messageText.alignment = this.isPremiumChat ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight;
            this.messageText.text = string.Format(
                "<color=#{0}>{1}</color>\n{2}",
                ColorUtility.ToHtmlStringRGB(SingletonScriptableObject < GameConfig >.Instance.clanColors[message.color_id]),
                message.from_user_name,
                message.text
            );
            // A non-empty short_name is put in brackets before the sender's name, as in "[TAG]
            // Name".
            this.messageText.text = string.IsNullOrEmpty(message.short_name) ? string.Format(
                "<color=#{0}>{1}</color>\n{2}",
                ColorUtility.ToHtmlStringRGB(SingletonScriptableObject < GameConfig >.Instance.clanColors[message.color_id]),
                message.from_user_name,
                message.text
            ) : string.Format(
                "<color=#{0}>[{1}] {2}</color>\n{3}",
                ColorUtility.ToHtmlStringRGB(SingletonScriptableObject < GameConfig >.Instance.clanColors[message.color_id]),
                message.short_name,
                message.from_user_name,
                message.text
            );
        }
        // message.color_id must be a valid index into clanColors. The same color also tints every
        // part of the body that has no color tag of its own.
        this.messageText.color = SingletonScriptableObject < GameConfig >.Instance.clanColors[message.color_id];
	}

    /// <summary>
    /// Rebuilds the time line with the same rules as Set, so the formatted time stays current. It
    /// leaves the body and the button as they are.
    /// </summary>
    public void UpdateTime () {
        if (this.message.from_user_id == User.Id) {
            if (this.message.to_user_id > 0) {
                this.timeText.text = string.Format(
                    "<color=#{0}>[{1}]</color> {2}",
                    ColorUtility.ToHtmlStringRGB(SingletonScriptableObject < GameConfig >.Instance.clanColors[message.color_id]),
                    this.message.to_user_name,
                    SystemExtensions.ToDateTimeChatFormat(
                        this.message.time
                    )
                );
            }
            else {
                this.timeText.text = SystemExtensions.ToDateTimeChatFormat(
                    this.message.time
                );
            }
        }
        else {
            this.timeText.text = SystemExtensions.ToDateTimeChatFormat(
                this.message.time
            );
        }
    }

    /// <summary>
    /// If no listener is assigned, only the click sound plays.
    /// </summary>
    public void OnClickButton () {
        SingletonMonoBehaviour < AudioManager >.Instance.PlaySound("Click");
        if (this.onClickButton != null) {
            if (this.message.from_user_id == User.Id && this.message.to_user_id > 0) {
                this.onClickButton(this.message.to_user_id);
            }
            else {
                this.onClickButton(this.message.from_user_id);
            }
        }
    }
}
