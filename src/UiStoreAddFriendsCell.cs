/*
 * Free store row that shares an invite link. Without a social login it shows a message offering to
 * log in instead. Otherwise it shows a loading window, requests a short link built from the user
 * id, and opens the native share sheet. The loading window is closed on both success and failure.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UiStoreAddFriendsCell : MonoBehaviour {
    [SerializeField] private Text descriptionText;
    [SerializeField] private Text priceText;
    [SerializeField] private Button buyButton;
    [SerializeField] private Text buyButtonText;

    public void Init() {
        this.descriptionText.text = Localization.Instance.Get("store_item_desc_add_friends");
        this.priceText.text = Localization.Instance.Get("store_free");
        this.buyButtonText.text = Localization.Instance.Get("get");
    }

    public void OnClickBuyButton() {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        // A null or empty SocialToken means there is no social login. OK closes the prompt and
        // starts login; Cancel only closes it.
        if (string.IsNullOrEmpty(User.SocialToken)) {
            MessageWindow window = WindowManager.Instance.GetWindow<MessageWindow>();

            window.onClickOkButton = () => {
                window.Hide(true);
                GameController.Instance.LoginService();
            };
            window.onClickCancelButton = () => {
                window.Hide(true);
            };
            window.Show(Localization.Instance.Get("msg_friend_need_social"), true, "");

            return;
        }

        this.StartCoroutine(this.SendInviteLink());
    }

    /// <summary>
    /// The link request runs as its own coroutine started from here, so this coroutine yields once
    /// and ends without waiting for it. Only the callbacks hide the loading window.
    /// </summary>
    private IEnumerator SendInviteLink() {
        LoadingWindow window = WindowManager.Instance.GetWindow<LoadingWindow>();
        window.Show(false);

        this.StartCoroutine(SingletonMonoBehaviour<DynamicLinkManager>.Instance.GetShortLink(User.Id.ToString(), (string shortLink) => {
            new NativeShare()
                .SetText(shortLink)
                .SetTitle(Localization.Instance.Get("msg_send_link"))
                .Share();

            window.Hide(false);
        }, () => {
            window.Hide(false);

            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () => {
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get("msg_create_link_error"), true, "");
        }));

        yield return null;
    }
}
