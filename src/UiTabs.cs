/*
 * Tab group that pairs buttons with content pages by index. Selecting a tab shows its page and
 * hides all the others, and Init picks the default tab only once. uiTabContents needs at least as
 * many entries as uiTabButtons, since the button loop indexes both.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiTabs : MonoBehaviour {
	[SerializeField]
	protected int defaultActiveTabIndex;
	[SerializeField]
	protected UiTabButton[] uiTabButtons;
	[SerializeField]
	protected UiTabContent[] uiTabContents;

	protected bool isInit;

	public bool IsInit { get { return isInit; } }

	public int DefaultActiveTabIndex { get { return defaultActiveTabIndex; } }
	public int ActiveTabIndex { get; private set; }
	public UiTabContent[] TabContents { get { return uiTabContents; } }
	public UiTabContent ActiveTabContent { get { return uiTabContents[ActiveTabIndex]; } }

	public virtual void Init() {
		if(!isInit) {
			isInit = true;

			SetActiveTabIndex(DefaultActiveTabIndex);
		}
	}

	public virtual void SetActiveTabIndex(int index) {

		ActiveTabIndex = index;

		for(int i = 0; i < uiTabButtons.Length; i++) {
			if(index == i) {
				uiTabButtons[i].SetActive(true);
				uiTabContents[i].Show();
			}
			else {
				uiTabButtons[i].SetActive(false);
				uiTabContents[i].Hide();
			}
		}
	}

	public void Hide() {
		// Leaves ActiveTabIndex unchanged, so UpdateActiveTabContent still targets the last
		// selected page.
		for(int i = 0; i < uiTabButtons.Length; i++) {
			uiTabButtons[i].SetActive(false);
			uiTabContents[i].Hide();
		}
	}
	
	public void UpdateActiveTabContent() {
		uiTabContents[ActiveTabIndex].UpdateContent();
	}

	public void OnClickTabButton(int index) {
		// Clicking the tab that is already active returns with no sound and no reshow.
		if(ActiveTabIndex == index)
			return;

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

		SetActiveTabIndex(index);
	}
}
