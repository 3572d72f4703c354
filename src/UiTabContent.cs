/*
 * Base tab page. Show activates it, puts any nested tab group on its default tab, and runs Init
 * the first time and UpdateContent after that; Hide also hides the nested group.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiTabContent : MonoBehaviour {

	[SerializeField]
	private UiTabs subUiTabs;

	protected bool isInit;

	public bool IsInit { get { return isInit; } }
	public UiTabs SubUiTabs { get { return subUiTabs; } }

	public virtual void Show() {
		gameObject.SetActive(true);

		if(subUiTabs != null) {
			if(!subUiTabs.IsInit) {
				subUiTabs.Init();
			}
			else {
				subUiTabs.SetActiveTabIndex(subUiTabs.DefaultActiveTabIndex);
			}
		}

		if(!isInit) {
			Init();
		}
		else {
			UpdateContent();
		}
	}

	public virtual void Hide() {
		gameObject.SetActive(false);

		// 같이 호출해야 들어갔을 때 하위 게시판으로부터 자유로울 수 있음
		if(subUiTabs != null) {
			subUiTabs.Hide();
		}
	}

	protected virtual void Init() {
		// Overrides must call base.Init so isInit is set; otherwise every show would run Init
		// again.
		isInit = true;
	}

	public virtual void UpdateContent() { }
}
