/*
 * Tab header button. Its base SetActive swaps between the on and off sprites, and Interactable
 * passes straight through to the wrapped Button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiTabButton : MonoBehaviour {

	[SerializeField]
	private Button button;
	[SerializeField]
	protected Image image;
	[SerializeField]
	private Sprite onSprite;
	[SerializeField]
	private Sprite offSprite;

	public bool Interactable {
		get {
			return button.interactable;
		}

		set {
			button.interactable = value;
		}
	}

	public virtual void SetActive(bool value) {
		if(value) {
			image.sprite = onSprite;
		}
		else {
			image.sprite = offSprite;
		}
	}
}
