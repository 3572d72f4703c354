/*
 * Pair of buy buttons. The second, batch button appears when the first is clicked while batches
 * are allowed and the batch button is interactable. It hides after SHOW_DURATION seconds without
 * clicks, because a click on either button restarts the timer. Clicks are then forwarded to the
 * onClick actions.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class UiMultiButton : MonoBehaviour {
	private const float SHOW_DURATION = 1.5f;

	public Action onClickFirstButton;
	public Action onClickSecondButton;

	[SerializeField]
	private Button[] buyButtons;
	[SerializeField]
	private Text[] buyButtonTexts;

	private bool allowMultipleButton;
	private Timer timer;

	/// <summary>
	/// Dropping the timer here means the next first-button click creates a fresh one.
	/// </summary>
	private void OnDisable() {
		if(timer != null) {
			timer.Stop();
		}

		timer = null;
	}

	public void Init() {
		SetAllowMultipleButton(false);
	}

	public void SetAllowMultipleButton(bool value) {
		allowMultipleButton = value;

		// Turning batches off hides the batch button at once and cancels any pending hide.
		if(!allowMultipleButton) {
			buyButtons[1].gameObject.SetActive(false);

			if(timer != null) {
				timer.Stop();
				timer = null;
			}
		}
	}

	public void SetInteractable(int index, bool value) {
		buyButtons[index].interactable = value;
	}

	public void SetText(int index, string value) {
		buyButtonTexts[index].text = value;
	}

	private void OnTimerComplete() {
		buyButtons[1].gameObject.SetActive(false);

		if(timer != null) {
			timer.Stop();
			timer = null;
		}
	}

	public void OnClickFirstButton() {
		if(allowMultipleButton) {
			// 타이머가 돌고 있으면
			if(timer != null) {
				timer.Restart();
			}
			// 안 돌고 있는데 한번에 여러개 살 수 있으면
			else if(buyButtons[1].interactable) {
				buyButtons[1].gameObject.SetActive(true);
				timer = new Timer(SHOW_DURATION, OnTimerComplete);
			}
		}

		if(onClickFirstButton != null)
			onClickFirstButton();
	}

	public void OnClickSecondButton() {
		if(timer != null) {
			timer.Restart();
		}

		if(onClickSecondButton != null)
			onClickSecondButton();
	}
}
