/*
 * Tab button that, besides the base sprite swap, resizes and moves its rect between on and off
 * layouts.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiMenuTabButton : UiTabButton {

	[SerializeField]
	private RectTransform rectTransform;
	[SerializeField]
	private Vector2 onSize;
	[SerializeField]
	private Vector2 onPosition;
	[SerializeField]
	private Vector2 offSize;
	[SerializeField]
	private Vector2 offPosition;

	public override void SetActive(bool value) {
		base.SetActive(value);

		if(value) {
			rectTransform.sizeDelta = onSize;
			rectTransform.anchoredPosition = onPosition;
			// Moving the active tab to the end of its parent draws it over the neighbouring tabs.
			rectTransform.SetAsLastSibling();
		}
		else {
			rectTransform.sizeDelta = offSize;
			rectTransform.anchoredPosition = offPosition;
		}
	}
}
