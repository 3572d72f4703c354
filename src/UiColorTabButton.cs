/*
 * Tab button that keeps the base sprite swap, then tints both the background image and a separate
 * inner image with its on or off colours.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiColorTabButton : UiTabButton {

	[SerializeField]
	private Image sprite;

	[SerializeField]
	private Color onColor;
	[SerializeField]
	private Color offColor;
	[SerializeField]
	private Color onImageColor;
	[SerializeField]
	private Color offImageColor;

	public override void SetActive(bool value) {
		// The base call runs first, so the sprite is swapped before either tint is applied.
		base.SetActive(value);

		if(value) {
			this.image.color = onColor;
			this.sprite.color = onImageColor;
		}
		else {
			this.image.color = offColor;
			this.sprite.color = offImageColor;
		}
	}
}
