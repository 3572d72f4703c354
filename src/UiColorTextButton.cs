/*
 * Tab button that keeps the base sprite swap, then tints the background image and a text label
 * with its on or off colours.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiColorTextButton : UiTabButton {

	[SerializeField]
	private Text text;

	[SerializeField]
	private Color onColor;
	[SerializeField]
	private Color offColor;
	[SerializeField]
	private Color onTextColor;
	[SerializeField]
	private Color offTextColor;

	public override void SetActive(bool value) {
		// The base call runs first, so the sprite is swapped before the colours change.
		base.SetActive(value);

		if(value) {
			this.image.color = onColor;
			this.text.color = onTextColor;
		}
		else {
			this.image.color = offColor;
			this.text.color = offTextColor;
		}
	}
}
