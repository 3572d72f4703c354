/*
 * Shows a single RewardItem with a title, its display value and an icon. Skin rewards load a skin
 * icon by value from the UI bundle and show a border. Other rewards load an icon named after the
 * lowercased reward type from the event bundle and hide the border. The Get button invokes
 * onClickGetButton, which Hide clears.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RewardWindow : Window
{
	public Action onClickGetButton;

	[SerializeField]
	private Text titleText;
	[SerializeField]
	private Image iconImage;
	[SerializeField]
	private Image borderImage;
	[SerializeField]
	private Text valueText;
	[SerializeField]
	private Text getButtonText;

	public void Show(RewardItem reward, string title, bool animation = true)
	{
		base.Show(animation);
		titleText.text = title;
		getButtonText.text = Localization.Instance.Get("get");

		valueText.text = reward.GetValueDisplay();

		if (reward.IsSkin)
		{
			iconImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, $"SkinIcon_{reward.value}");
			borderImage.gameObject.SetActive(true);
			// The border is activated in the skin branch and hidden in the other branch, so a
			// reused window never keeps a stale border.
			borderImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, $"Border_2");
		}
		else
		{
			iconImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleEvent, $"reward_icon_{reward.rewardType.ToString().ToLower()}");
			borderImage.gameObject.SetActive(false);
		}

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
