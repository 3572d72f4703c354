/*
 * Leaderboard row showing a name and damage. It switches between a wide clan layout and a member
 * layout with an attack-count column. An attackCount of -1, the default, selects the clan layout.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiSiegeTableCell : MonoBehaviour {

	// 텍스트
	[SerializeField]
	private Text nameText;
	[SerializeField]
	private Text damageText;
	[SerializeField]
	private Text attackText;

	// 레이트
	[Space]
	[SerializeField]
	private RectTransform nameRect;
	[SerializeField]
	private RectTransform damageRect;
	[SerializeField]
	private RectTransform attackCountRect;
	[Space]
	[SerializeField]
	private Vector2 nameNormalSize;
	[SerializeField]
	private Vector2 nameWideSize;
	[SerializeField]
	private Vector2 damageNormalPosition;
	[SerializeField]
	private Vector2 damageWidePosition;

	// 컨텐츠
	[Space]
	[SerializeField]
	private GameObject separator;

	public void Set(string name, double damage, int attackCount = -1, bool isCountlessAttacks = false) {
		nameText.text = name;
		damageText.text = damage.ToDecimalDisplay();

		// 클랜
		if (attackCount == -1) {
			attackCountRect.gameObject.SetActive(false);
			nameRect.sizeDelta = nameWideSize;
			damageRect.anchoredPosition = damageWidePosition;
		}

		// 멤버
		else {
			attackCountRect.gameObject.SetActive(true);
			nameRect.sizeDelta = nameNormalSize;
			damageRect.anchoredPosition = damageNormalPosition;

			// Countless attacks show just the count; otherwise the count is shown against the
			// configured limit, e.g. 3 attacks with a limit of 5 read 3/5.
			if (isCountlessAttacks) {
				attackText.text = attackCount.ToString();
			}
			else {
				attackText.text = string.Format("{0}/{1}", attackCount, SingletonScriptableObject<GameConfig>.Instance.siegeAttakLimit);
			}
		}
    }

    public void SetSeparator(bool isActive) {
        separator.gameObject.SetActive(isActive);
    }

}
