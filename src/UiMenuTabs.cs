using UnityEngine;
using UnityEngine.UI;

public class UiMenuTabs : UiTabs {

	private void OnEnable() {
		ChatController.onClickProfileMessageButton += OnClickProfileButton;
	}

	private void OnDisable() {
		ChatController.onClickProfileMessageButton -= OnClickProfileButton;
	}

	/// <summary>
	/// Tab index 3 is assumed to be the chat tab. Switching to it first lets the chat content exist
	/// before onChatTabReady fires.
	/// </summary>
	private void OnClickProfileButton(int id) {
		// 채팅에 가면
		SetActiveTabIndex(3);

		// 해당 셀 유저 정보에 대한 버튼 누르도록
		ChatController.onChatTabReady.Invoke(id);
	}
}
