/*
 * Offers the ways to create a clan, chosen in Show. If creation was already purchased, only the
 * purchased-creation button is shown. Otherwise both the crystal group and the real-money group
 * appear, and the real-money option is enabled only when the store returns a product for store
 * item 24. Each button handler requires a non-empty name and passes it to its callback; an empty
 * name shows a name hint message instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CreateClanWindow : Window {
  public Action<string> onClickCreateButton;
  public Action onClickCloseButton;
  public Action<string> onClickCreateForRealButton;
  public Action<string> onClickPurchasedCreationButton;

  [SerializeField]
  private Text infoText = null;

  [SerializeField]
  private Text crystalsPriceText = null;

  [SerializeField]
  private Button createButton = null;

  [SerializeField]
  private InputField inputField = null;

  [SerializeField]
  private Text realPriceText = null;

  [SerializeField]
  private Button createForRealButton = null;

  [SerializeField]
  private Button purchasedCreationButton = null;

  [Space]
  [SerializeField]
  private GameObject createGroup = null;

  [SerializeField]
  private GameObject createForRealGroup = null;

  public override void Show(bool animation = true) {
    base.Show(animation);

    // The character limit comes from GameConfig and is cast to int.
    inputField.characterLimit = (int)SingletonScriptableObject<GameConfig>.Instance.clanNameCharacterLimit;
    
    if (DataCenter.Instance.IsClanCreationPurchased) {
      createGroup.SetActive(false);
      createForRealGroup.SetActive(false);

      purchasedCreationButton.gameObject.SetActive(true);

      infoText.text = Localization.Instance.Get("clan_create_info_purchased");
    } else {
      createGroup.SetActive(true);
      createForRealGroup.SetActive(true);

      purchasedCreationButton.gameObject.SetActive(false);

      // The store product looked up for item 24 supplies the localized price. That price is stored
      // back on the store item as DisplayPrice and used both in the info text and in the price
      // label.
      if (PurchaseHandler.Instance.GetProduct(DataCenter.Instance.StoreItemManager.StoreItems[24].productId) != null) {
        DataCenter.Instance.StoreItemManager.StoreItems[24].DisplayPrice = PurchaseHandler.Instance.GetProduct(DataCenter.Instance.StoreItemManager.StoreItems[24].productId).metadata.localizedPriceString;
        infoText.text = string.Format(Localization.Instance.Get("clan_create_info"), SingletonScriptableObject<GameConfig>.Instance.clanCreatePrice, DataCenter.Instance.StoreItemManager.StoreItems[24].DisplayPrice);
        realPriceText.text = DataCenter.Instance.StoreItemManager.StoreItems[24].DisplayPrice;
        createForRealButton.interactable = true;
      } else {
        // With no product available, the info text mentions only the crystal price, and the
        // real-money button is disabled with an empty price label.
        infoText.text = string.Format(Localization.Instance.Get("clan_create_info_rubies"), SingletonScriptableObject<GameConfig>.Instance.clanCreatePrice);
        realPriceText.text = "";
        createForRealButton.interactable = false;
      }

      crystalsPriceText.text = SingletonScriptableObject<GameConfig>.Instance.clanCreatePrice.ToString();
      // The crystal option is enabled when the balance meets or exceeds the configured price, so
      // 500 crystals against a price of 500 is enough.
      createButton.interactable = DataCenter.Instance.Crystals >= (int)SingletonScriptableObject<GameConfig>.Instance.clanCreatePrice;
    }  
  }

  public override void Hide(bool animation = true) {
    base.Hide(animation);

    onClickCreateButton = null;
    onClickCloseButton = null;
    onClickCreateForRealButton = null;
  }

  public void OnClickCreateButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

    // The name is only checked for being non-empty here; the window stays open and the callback
    // owner decides what happens next.
    if (!string.IsNullOrEmpty(inputField.text)) {
      if (onClickCreateButton != null) {
        onClickCreateButton(inputField.text);
      }
    } else {
      MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();         
      // The hint message only needs to close itself when confirmed.
      messageWindow.onClickOkButton += () => {
        messageWindow.Hide();
      };              
      messageWindow.Show(Localization.Instance.Get("msg_clan_name"), true);
    }    
  }

  public override void OnClickCloseButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

    if (onClickCloseButton != null) {
      onClickCloseButton();
    }
  }

  public void OnClickCreateForRealButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

    if (!string.IsNullOrEmpty(inputField.text)) {
      if (onClickCreateForRealButton != null) {
        onClickCreateForRealButton(inputField.text);
      }
    } else {
      MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();         
      messageWindow.onClickOkButton += () => {
        messageWindow.Hide();
      };              
      messageWindow.Show(Localization.Instance.Get("msg_clan_name"), true);
    }    
  }

  public void OnClickPurchasedCreationButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

    if (!string.IsNullOrEmpty(inputField.text)) {
      // Unlike the other create paths, this one hides the window itself before handing over the
      // name.
      Hide(true);
      if (onClickPurchasedCreationButton != null) {
        onClickPurchasedCreationButton(inputField.text);
      }
    } else {
      MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();         
      messageWindow.onClickOkButton += () => {
        messageWindow.Hide();
      };              
      messageWindow.Show(Localization.Instance.Get("msg_clan_name"), true);
    }    
  }
}
