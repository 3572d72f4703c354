/*
 * Shows one friend in an invite list with a name, avatar and invite button. A click reports the
 * friend's id through onClickInviteButton.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiInviteFriendCell : MonoBehaviour
{
    public Action<long> onClickInviteButton;

    public long Id { get; private set; }

    [SerializeField] private Renderer renderer;
    [SerializeField] private RawImage iconRawImage;
    [SerializeField] private Text nameText;
    [SerializeField] private Button inviteButton;
    [SerializeField] private Text inviteButtonText;

    public void Init(long id, string iconUrl, string name)
    {
        Id = id;

        nameText.text = name;
        inviteButtonText.text = Localization.Instance.Get("invite_friend_btn");

        // Cleared first so a reused cell does not keep the previous friend's avatar while the new
        // one loads.
        iconRawImage.texture = null;

        // StartCoroutine cannot run on an inactive object. The avatar loads only when a URL exists
        // and the cell is active; otherwise it stays empty.
        if (!string.IsNullOrEmpty(iconUrl) && gameObject.activeInHierarchy)
        {
            Action<Texture2D> action = (texture2D) =>
            {
                this.iconRawImage.texture = texture2D;
            };

            StartCoroutine(CacheManager.Instance.LoadTexture2D(iconUrl, action));
        }
    }

    public void OnClickInviteButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        if (onClickInviteButton != null)
        {
            onClickInviteButton.Invoke(Id);
        }
    }
}
