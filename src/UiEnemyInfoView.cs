/*
 * Enemy panel that shows a name, hit points as text and a fill bar, and an optional countdown bar.
 * Callers push every value in, and it keeps no state of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiEnemyInfoView : MonoBehaviour {

	[SerializeField]
	private Text nameText;
	[SerializeField]
	private Image hpFilledImage;
	[SerializeField]
	private Text hpText;
	[SerializeField]
	private Image timerFilledImage;
	[SerializeField]
	private GameObject timerGO;

	public void Show() {
		gameObject.SetActive(true);
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	public void SetName(string name) {
		nameText.text = name;
	}

	public void SetHp(double hp, double totalHp) {
		hpText.text = hp.ToDecimalDisplay() + " HP";
		// The fill is the remaining fraction, e.g. 250 of 1000 HP gives 0.25.
		hpFilledImage.fillAmount = (float)(hp / totalHp);
	}

	public void ShowTimer() {
		timerGO.SetActive(true);
	}

	public void HideTimer() {
		timerGO.SetActive(false);
	}

	public void SetTime(float time, float totalTime) {
		// The timer bar uses the same ratio, e.g. 3 of 10 seconds gives 0.3.
		timerFilledImage.fillAmount = time / totalTime;
	}
}
