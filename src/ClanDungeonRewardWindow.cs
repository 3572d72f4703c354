/*
 * Shows a skin reward with its localized name, its icon and a fixed border, and passes the get
 * button on to whatever callback the caller set. Hide clears that callback, so each new showing
 * needs it set again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ClanDungeonRewardWindow : Window
{
    public Action onClickGetButton;

    [SerializeField] private Text titleText;
    [SerializeField] private Image iconImage;
    [SerializeField] private Image borderImage;
    [SerializeField] private Text valueText;
    [SerializeField] private Text getButtonText;

    public void Show(Skin reward, string title, bool animation = true)
    {
        base.Show(animation);
        titleText.text = title;
        getButtonText.text = Localization.Instance.Get("get");
        valueText.text = Localization.Instance.Get($"skin_name_{reward.skinId}");
        // The icon is looked up in the UI bundle by skin id, so skinId 7 loads "SkinIcon_7".
        iconImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(
            SingletonScriptableObject<GameConfig>.Instance.bundleUi, $"SkinIcon_{reward.skinId}");
        
        borderImage.gameObject.SetActive(true);
        borderImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(
            SingletonScriptableObject<GameConfig>.Instance.bundleUi, "Border_2");
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        onClickGetButton = null;
    }

    public void OnClickGetButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        onClickGetButton?.Invoke();
    }
}
