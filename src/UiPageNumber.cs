/*
 * One page-number button. Index is its fixed slot position, Number the page it currently shows,
 * and Active swaps to the highlighted sprite. A click plays a sound and reports the slot index,
 * not the page number, to onClickButton.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class UiPageNumber : MonoBehaviour {

	public Action<int> onClickButton;

	[SerializeField]
	private Image image;
	[SerializeField]
	private Text text;

	[Space]
	[SerializeField]
	private Sprite onSprite;
	[SerializeField]
	private Sprite offSprite;

	private int index;
	private int number;
	private bool active;

	public int Index {
		get { return index; }
        set {
			index = value;
		}
	}

	public int Number {
		get { return number; }
		set {
			text.text = value.ToString();
			number = value;
		}
	}

	public bool Active {
		get { return active; }
		set {
			if(value) {
				image.sprite = onSprite;
			}
			else {
				image.sprite = offSprite;
			}

			active = value;
		}
	}

	public void OnClickButton() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

		if(onClickButton != null)
			onClickButton(index);
	}
}
