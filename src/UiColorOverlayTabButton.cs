/*
 * Tab button that shows its state only by tinting the image, without swapping sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiColorOverlayTabButton : UiTabButton {

	[SerializeField]
	private Color onColor;
	[SerializeField]
	private Color offColor;

	public override void SetActive(bool value) {
		image.color = value ? onColor : offColor;
	}
}
