/*
 * Asks for an alliance name and confirms it before creating the alliance. Show caps the name
 * length and enables the create button only when the clan's rubies cover the configured price.
 * OnClickCreateButton opens a confirmation message and calls onClickCreateButton with the name
 * only after OK is pressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CreateAllianceWindow : Window {
  public Action<string> onClickCreateButton;
  public Action onClickCloseButton;

  [SerializeField]
  private Text infoText = null;

  [SerializeField]
  private Text crystalsPriceText = null;

  [SerializeField]
  private Button createButton = null;

  [SerializeField]
  private InputField inputField = null;

  public override void Show(bool animation = true) {
    base.Show(animation);

    inputField.characterLimit = (int)SingletonScriptableObject<GameConfig>.Instance.clanNameCharacterLimit;

    crystalsPriceText.text = SingletonScriptableObject<GameConfig>.Instance.allianceCreatePrice.ToString();
    // Reads the rubies from the player's clan membership, so Show requires ClanManager.ClanMember
    // to be set.
    createButton.interactable = ClanManager.Instance.ClanMember.total_rubies >= (int)SingletonScriptableObject<GameConfig>.Instance.allianceCreatePrice;
  }

  public override void Hide(bool animation = true) {
    base.Hide(animation);

    onClickCreateButton = null;
    onClickCloseButton = null;
  }

  public void OnClickCreateButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

    if (!string.IsNullOrEmpty(inputField.text)) {
      MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
      // The name is read at the moment OK is pressed, and the message is hidden without animation
      // before the callback runs.
      messageWindow.onClickOkButton = () => {
        messageWindow.Hide(false);

        if (onClickCreateButton != null) {
          onClickCreateButton(inputField.text);
        }
      };
      // Cancelling clears the typed name, so the player must enter it again.
      messageWindow.onClickCancelButton = () => {
        messageWindow.Hide();
        inputField.text = "";
      };
      messageWindow.Show(string.Format(Localization.Instance.Get("msg_alliance_create"), inputField.text), true);
    } else {
      // An empty name only shows a hint and creates nothing.
      MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
      messageWindow.onClickOkButton += () => {
        messageWindow.Hide();
      };
      messageWindow.Show(Localization.Instance.Get("msg_alliance_name"), true);
    }
  }

  public override void OnClickCloseButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

    if (onClickCloseButton != null) {
      onClickCloseButton();
    }
  }
}
