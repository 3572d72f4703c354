/*
 * Lets a clan member preview colour slots, then buy a locked one or select an owned one. Show
 * binds each slot button to its index and to the config colour at that index, starts the preview
 * at the member's current color_id, and calls UpdateData. UpdateData runs again on every slot
 * click to redraw highlights, locks and the action button. Buy and select only pass the previewed
 * id to whoever assigned the callbacks. Hide clears those callbacks, so they must be set again for
 * each opening.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanColorsWindow : Window
{
	[SerializeField]
	private UiClanColorButton[] uiClanColorButtons;

	public System.Action<int> onClickBuyButton;

	public System.Action<int> onClickSelectButton;

	public System.Action onClickCloseButton;

	[SerializeField]
	private Text crystalsPriceText;

	[SerializeField]
	private Button buyButton;

	[SerializeField]
	private Button selectButton;

	/// <summary>
	/// Index of the previewed slot, which can differ from the member's saved color_id.
	/// </summary>
	private int currClanColorId;

	public override void Show(bool animation = true)
	{
		base.Show(animation);
		// Button index i is also used to read clanColors, so the config list needs at least as
		// many entries as there are buttons.
		for (int i = 0; i < uiClanColorButtons.Length; i++)
		{
			uiClanColorButtons[i].onClickButton = OnClickClanColorButton;
			uiClanColorButtons[i].Set(i, SingletonScriptableObject<GameConfig>.Instance.clanColors[i]);
		}
		currClanColorId = SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.color_id;
		UpdateData();
	}

	public void UpdateData()
	{
		System.Collections.Generic.List<int> availableClanColorIds = SingletonMonoBehaviour<ClanManager>.Instance.AvailableClanColorIds;
		for (int i = 0; i < uiClanColorButtons.Length; i++)
		{
			uiClanColorButtons[i].SetActive(currClanColorId == i);
			uiClanColorButtons[i].SetOpen(availableClanColorIds.Contains(i));
		}
		// An owned colour shows Select, which is disabled when it already matches the member's
		// color_id. A locked colour shows the price and Buy, which is enabled only when
		// total_rubies is at least ClanColorPrice; for example, 500 rubies against a price of 500
		// enables it.
		if (availableClanColorIds.Contains(currClanColorId))
		{
			crystalsPriceText.gameObject.SetActive(false);
			buyButton.gameObject.SetActive(false);
			selectButton.gameObject.SetActive(true);
			selectButton.interactable = currClanColorId != SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.color_id;
		}
		else
		{
			crystalsPriceText.gameObject.SetActive(true);
			crystalsPriceText.text = SingletonMonoBehaviour<ClanManager>.Instance.ClanColorPrice.ToDecimalDisplay();
			buyButton.gameObject.SetActive(true);
			buyButton.interactable = SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.total_rubies >= SingletonMonoBehaviour<ClanManager>.Instance.ClanColorPrice;
			selectButton.gameObject.SetActive(false);
		}
	}

	public override void Hide(bool animation = true)
	{
		base.Hide(animation);
		onClickBuyButton = null;
		onClickSelectButton = null;
		onClickCloseButton = null;
	}

	private void OnClickClanColorButton(int clanColorId)
	{
		currClanColorId = clanColorId;
		UpdateData();
	}

	public void OnClickBuyButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
		if (onClickBuyButton != null)
		{
			onClickBuyButton(currClanColorId);
		}
	}

	public void OnClickSelectButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
		if (onClickSelectButton != null)
		{
			onClickSelectButton(currClanColorId);
		}
	}

	public override void OnClickCloseButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
		if (onClickCloseButton != null)
		{
			onClickCloseButton();
		}
	}
}
