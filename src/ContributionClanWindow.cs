/*
 * Lets the player enter a crystal amount to give to the clan. Show records the current crystal
 * balance as the upper bound, and CheckInputField validates the typed text into currCrystals. The
 * contribute button stays disabled until a positive amount is accepted, and the contribute
 * callback receives that amount.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ContributionClanWindow : Window {
  public Action<long> onClickContributeButton;
  public Action onClickCloseButton;

  [SerializeField]
  private Text crystalsText = null;

  [SerializeField]
  private InputField inputField = null;

  [SerializeField]
  private Button contributeButton = null;

  private long maxCrystals;
  private long currCrystals;

  public override void Show(bool animation = true) {
    base.Show(animation);

    maxCrystals = DataCenter.Instance.Crystals;    
    crystalsText.text = maxCrystals.ToDecimalDisplay();    
    
    inputField.text = "";
    
    UpdateData();
  }

  public override void Hide(bool animation = true) {
    base.Hide(animation);

    onClickContributeButton = null;  
    onClickCloseButton = null;

    // Reset so a reopened window starts with no accepted amount.
    maxCrystals = 0;
    currCrystals = 0;
  }

  private void UpdateData() {
    // This is the only gate on contributing: the button is enabled exactly when an amount above
    // zero has been accepted.
    contributeButton.interactable = currCrystals > 0;
  }

  /// <summary>
  /// Only refreshes the button state; the slider value itself is not used.
  /// </summary>
  public void OnSliderValueChanged(float value) {
    UpdateData();
  }

  public void CheckInputField() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

    int parse;
    if (int.TryParse(inputField.text, out parse)) {
      // Accepts 1 up to one less than the balance: with 100 crystals, "99" is accepted, while
      // "100" or "0" shows the over-maximum message.
      if (parse > 0 && maxCrystals > parse) {
        currCrystals = parse;
      } else {
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        // Confirming the message resets the entry and disables contributing; until then
        // currCrystals keeps any amount accepted earlier.
        messageWindow.onClickOkButton = () => {
          inputField.text = "";
          currCrystals = 0;
          contributeButton.interactable = false;

          messageWindow.Hide();
        };
        messageWindow.Show(Localization.Instance.Get("msg_clan_donate_over_max"), true);
      }
    } else {
      // Text that is not a whole number within int range, including empty text, shows the parse
      // error instead.
      MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
      messageWindow.onClickOkButton = () => {
        inputField.text = "";
        currCrystals = 0;
        contributeButton.interactable = false;

        messageWindow.Hide();
      };
      messageWindow.Show(Localization.Instance.Get("msg_clan_donate_parse"), true);
    }

    UpdateData();
  }

  public void OnClickContributeButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

    if (onClickContributeButton != null) {
      onClickContributeButton(currCrystals);
    }
  }

  public override void OnClickCloseButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

    if (onClickCloseButton != null) {
      onClickCloseButton();
    }
  }
}
