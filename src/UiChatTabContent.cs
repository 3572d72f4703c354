/*
 * Shows one chat channel, picked by chatType, as a scrolling list of pooled UiChatCell rows.
 * UpdateContent runs on Init and whenever the ChatController event for that channel fires. The
 * first fill takes the full message history, and later fills take only the buffered new messages,
 * which are then cleared. Rows beyond the configured maximum are recycled oldest first. Clicking a
 * row opens that user's profile window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiChatTabContent : UiTabContent {
    /// <summary>
    /// Ordered from oldest to newest, so index 0 is always the first row to be recycled.
    /// </summary>
    private List < UiChatCell > uiChatCells = new List < UiChatCell >();

    [SerializeField] private E_ChatType chatType;
    [SerializeField] private GameObject uiChatCellPrefab;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private Transform contentTransform;

    public System.Action < int > onClickMessage;
    public E_ChatType ChatType {
        get { return this.chatType; }
    }

    /// <summary>
    /// Subscribes only to the event that matches chatType; a type outside these four receives no
    /// updates. OnDisable must remove the same handler.
    /// </summary>
    private void OnEnable () {
        switch (this.chatType) {
            case E_ChatType.World : {
                ChatController.onWorldMessageReceived += this.OnMessageReceived;
                break;
            }
            case E_ChatType.Clan : {
                ChatController.onClanMessageReceived += this.OnMessageReceived;
                break;
            }
            case E_ChatType.Private : {
                ChatController.onPrivateMessageReceived += this.OnMessageReceived;
                break;
            }
            case E_ChatType.Alliance : {
                ChatController.onAllianceMessageReceived += this.OnMessageReceived;
                break;
            }
        }
    }

    private void OnDisable () {
        switch (this.chatType) {
            case E_ChatType.World : {
                ChatController.onWorldMessageReceived -= this.OnMessageReceived;
                break;
            }
            case E_ChatType.Clan : {
                ChatController.onClanMessageReceived -= this.OnMessageReceived;
                break;
            }
            case E_ChatType.Private : {
                ChatController.onPrivateMessageReceived -= this.OnMessageReceived;
                break;
            }
            case E_ChatType.Alliance : {
                ChatController.onAllianceMessageReceived -= this.OnMessageReceived;
                break;
            }
        }
    }

    private void OnMessageReceived () {
        this.UpdateContent();
    }

    protected override void Init () {
        base.Init();

        this.UpdateContent();
    }

    public override void UpdateContent () {
        base.UpdateContent();

        UiChatCell uiChatCell;
        
        // Existing rows refresh their time first, so they update even when there are no new
        // messages.
        for (int index = 0; index < this.uiChatCells.Count; index++) {
            this.uiChatCells[index].UpdateTime();
        }
        
        List < Response.Message > messages;
        // No rows means nothing has been shown yet, so the whole history is loaded. After that,
        // only the buffer is read, so messages already shown are not added twice.
        if (this.uiChatCells.Count == 0) {
            messages = SingletonMonoBehaviour < ChatController >.Instance.GetMessages(this.chatType);
        }
        else {
            messages = SingletonMonoBehaviour < ChatController >.Instance.GetBufferMessages(this.chatType);
        }   
        
        // Returning here skips both the buffer clear and the scroll.
        if (messages == null || messages.Count == 0) {
            return;
        }

        for (int index = 0; index < messages.Count; index++) {
            // Keeps the row count at chatMessagesMax. For example, with a maximum of 50, 50 rows
            // and 3 new messages, the three oldest rows are recycled and the count stays at 50.
            if (this.uiChatCells.Count >= SingletonScriptableObject < GameConfig >.Instance.chatMessagesMax) {
                ObjectPool.Recycle(this.uiChatCells[0].gameObject);
                this.uiChatCells.RemoveAt(0);
            }
            uiChatCell = ObjectPool.Spawn(
                this.uiChatCellPrefab,
                this.contentTransform
            ).GetComponent < UiChatCell >();
            // Forces unit local scale on the spawned row after it is placed under
            // contentTransform.
            uiChatCell.transform.localScale = Vector3.one;
            uiChatCell.Set(messages[index]);
            // Assigned on every spawn because a pooled row can come back from an earlier use.
            uiChatCell.onClickButton = this.OnClickMessage;
            this.uiChatCells.Add(
                uiChatCell
            );
        }

        // Emptying the buffer makes the next update append only messages that arrive later.
        SingletonMonoBehaviour < ChatController >.Instance.ClearBufferMessages(this.chatType);

        StartCoroutine(
            this.ScrollToBottom()
        );
    }

    private void OnClickMessage (int value) {
        ProfileWindow profileWindow = WindowManager.Instance.GetWindow < ProfileWindow >();
        // Both handlers are assigned with "=", so each click replaces whatever handlers the shared
        // window held before.
        profileWindow.onClickCloseButton = delegate () {
            profileWindow.Hide(true);
        };
        profileWindow.onClickMessageButton = delegate (int id) {
            profileWindow.Hide(true);

            ChatController.onClickProfileMessageButton(id);
        };
        profileWindow.Show(value, true);
    }

    /// <summary>
    /// Waits until the end of two frames before moving to the bottom (position 0), so the move
    /// happens after the new rows have gone through layout.
    /// </summary>
    private IEnumerator ScrollToBottom () {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        this.scrollRect.verticalNormalizedPosition = 0;

        yield return null;
    }
}
