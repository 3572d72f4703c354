using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Keeps per-channel chat history and unread buffers. History lists hold everything received and
/// feed a tab's first fill. Buffer lists hold only what arrived after the first poll and feed later
/// incremental updates of an open tab.
/// </summary>
public class ChatController : SingletonMonoBehaviour < ChatController > {
    private List < Response.Message > worldMessages = new List < Response.Message >();
    private List < Response.Message > clanMessages = new List < Response.Message >();
    private List < Response.Message > privateMessages = new List < Response.Message >();
    private List < Response.Message > allianceMessages = new List < Response.Message >();
    private List < Response.Message > premiumMessages = new List < Response.Message >();

    private List < Response.Message > worldBufferMessages = new List < Response.Message >();
    private List < Response.Message > clanBufferMessages = new List < Response.Message >();
    private List < Response.Message > privateBufferMessages = new List < Response.Message >();
    private List < Response.Message > allianceBufferMessages = new List < Response.Message >();
    private List < Response.Message > premiumBufferMessages = new List < Response.Message >();

    public static System.Action < int > onTimeReceived;
    public static System.Action onWorldMessageReceived;
    public static System.Action onClanMessageReceived;
    public static System.Action onPrivateMessageReceived;
    public static System.Action onAllianceMessageReceived;
    public static System.Action onPremiumMessageReceived;
    public static System.Action < int > onClickProfileMessageButton;
    public static System.Action < int > onChatTabReady;
    public static System.Action onVipOnline;

    /// <summary>
    /// Drives polling. Its duration switches between the normal and premium intervals after every
    /// successful poll.
    /// </summary>
    private Timer timer;

    /// <summary>
    /// Sent with each poll and set from the last response's is_vip_online, so the next request
    /// knows whether premium data is wanted.
    /// </summary>
    public static bool IsNeedPremiumUpdate { get; set; }
    /// <summary>
    /// Id of the newest message seen. Zero means no poll has succeeded yet, so the next response is
    /// treated as initial history and kept out of the buffers.
    /// </summary>
    public static int LastMessageId { get; set; }

    /// <summary>
    /// Stored in ObscuredPrefs so the world-message price window survives restarts. Holds a value
    /// that SystemExtensions.ToDateTime converts back to a DateTime.
    /// </summary>
    public static long LastSendWorldMessageTime {
        get { return ObscuredPrefs.GetLong("last_send_world_message_time", 0); }
        set { ObscuredPrefs.SetLong("last_send_world_message_time", value); }
    }

    protected override void Awake () {
        base.Awake();
        // The controller and its history must outlive scene loads, or chat would restart from
        // empty on every scene change.
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Safe to call repeatedly. Only the first call creates the timer and polls at once, and later
    /// calls only reset the premium flag.
    /// </summary>
    public void Init() {
        if(this.timer == null) {
            this.timer = new Timer(SingletonScriptableObject < GameConfig >.Instance.chatUpdateTime, this.QueryMessage);
            this.QueryMessage();
        }
        IsNeedPremiumUpdate = false;
    }

    public void QueryMessage() {
        // Polling without a session would only fail on the server. The timer is not restarted
        // here, so polling resumes only through another call.
        if (string.IsNullOrEmpty(User.SessionKey)) {
            return;
        }
        SingletonMonoBehaviour < NetworkController >.Instance.MessagesGetList(
            ChatController.LastMessageId, 
            delegate (Response.MessagesData value) {
                // Polls faster while a premium player is online. Restart is called on both
                // branches, so the next poll is always scheduled from this response.
                if (value.is_vip_online) {
                    this.timer.ChangeDuration(SingletonScriptableObject<GameConfig>.Instance.chatPremiumUpdateTime);
                    this.timer.Restart();
                }
                else {
                    this.timer.ChangeDuration(SingletonScriptableObject<GameConfig>.Instance.chatUpdateTime);
                    this.timer.Restart();
                }

                if (value.all_chat != null) {
                    // On the first poll (id still 0) messages go only to history, so a tab's first
                    // fill from history does not show them again from the buffer.
                    if (
                        ChatController.LastMessageId > 0
                    ) {
                        foreach (Response.Message message in value.all_chat) {
                            this.worldMessages.Add(message);
                            this.worldBufferMessages.Add(message);
                        }
                    }
                    else {
                        foreach (Response.Message message in value.all_chat) {
                            this.worldMessages.Add(message);
                        }
                    }
                    // Trims the oldest entries so history never exceeds chatMessagesMax. For
                    // example, with a max of 50 and 53 entries, the first 3 are removed.
                    if (this.worldMessages.Count > SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax) {
                        this.worldMessages.RemoveRange(0, this.worldMessages.Count - SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax);
                    }
                    // Buffers are capped the same way, so an unopened tab cannot grow its buffer
                    // without bound.
                    if (this.worldBufferMessages.Count > SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax) {
                        this.worldBufferMessages.RemoveRange(0, this.worldBufferMessages.Count - SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax);
                    }

                    // Listeners are notified only when this channel actually brought messages. A
                    // present but empty array changes nothing visible.
                    if (value.all_chat.Length > 0 && ChatController.onWorldMessageReceived != null) {
                        ChatController.onWorldMessageReceived();
                    }
                }
                if (value.clan_chat != null) {
                    if (
                        ChatController.LastMessageId > 0
                    ) {
                        foreach (Response.Message message in value.clan_chat) {
                            this.clanMessages.Add(message);
                            this.clanBufferMessages.Add(message);
                        }
                    }
                    else {
                        foreach (Response.Message message in value.clan_chat) {
                            this.clanMessages.Add(message);
                        }
                    }
                    if (this.clanMessages.Count > SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax) {
                        this.clanMessages.RemoveRange(0, this.clanMessages.Count - SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax);
                    }
                    if (this.clanBufferMessages.Count > SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax) {
                        this.clanBufferMessages.RemoveRange(0, this.clanBufferMessages.Count - SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax);
                    }

                    if (value.clan_chat.Length > 0 && ChatController.onClanMessageReceived != null) {
                        ChatController.onClanMessageReceived();
                    }
                }
                if (value.alliance_chat != null) {
                    if (
                        ChatController.LastMessageId > 0
                    ) {
                        foreach (Response.Message message in value.alliance_chat) {
                            this.allianceMessages.Add(message);
                            this.allianceBufferMessages.Add(message);
                        }
                    }
                    else {
                        foreach (Response.Message message in value.alliance_chat) {
                            this.allianceMessages.Add(message);
                        }
                    }
                    if (this.allianceMessages.Count > SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax) {
                        this.allianceMessages.RemoveRange(0, this.allianceMessages.Count - SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax);
                    }
                    if (this.allianceBufferMessages.Count > SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax) {
                        this.allianceBufferMessages.RemoveRange(0, this.allianceBufferMessages.Count - SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax);
                    }

                    if (value.alliance_chat.Length > 0 && ChatController.onAllianceMessageReceived != null) {
                        ChatController.onAllianceMessageReceived();
                    }
                }
                if (value.private_chat != null) {
                    if (
                        ChatController.LastMessageId > 0
                    ) {
                        foreach (Response.Message message in value.private_chat) {
                            this.privateMessages.Add(message);
                            this.privateBufferMessages.Add(message);
                        }
                    }
                    else {
                        foreach (Response.Message message in value.private_chat) {
                            this.privateMessages.Add(message);
                        }
                    }
                    if (this.privateMessages.Count > SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax) {
                        this.privateMessages.RemoveRange(0, this.privateMessages.Count - SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax);
                    }
                    if (this.privateBufferMessages.Count > SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax) {
                        this.privateBufferMessages.RemoveRange(0, this.privateBufferMessages.Count - SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax);
                    }

                    if (value.private_chat.Length > 0 && ChatController.onPrivateMessageReceived != null) {
                        ChatController.onPrivateMessageReceived();
                    }
                }
                if (value.premium_chat != null) {
                    if (
                        ChatController.LastMessageId > 0
                    ) {
                        foreach (Response.Message message in value.premium_chat) {
                            this.premiumMessages.Add(message);
                            this.premiumBufferMessages.Add(message);
                        }
                    }
                    else {
                        foreach (Response.Message message in value.premium_chat) {
                            this.premiumMessages.Add(message);
                        }
                    }
                    if (this.premiumMessages.Count > SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax) {
                        this.premiumMessages.RemoveRange(0, this.premiumMessages.Count - SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax);
                    }
                    if (this.premiumBufferMessages.Count > SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax) {
                        this.premiumBufferMessages.RemoveRange(0, this.premiumBufferMessages.Count - SingletonScriptableObject<GameConfig>.Instance.chatMessagesMax);
                    }

                    if (value.premium_chat.Length > 0 && ChatController.onPremiumMessageReceived != null) {
                        ChatController.onPremiumMessageReceived();
                    }
                }
                // Advanced only after every channel is merged, so the next request asks for
                // messages after this response.
                ChatController.LastMessageId = value.last_message_id;
                ChatController.IsNeedPremiumUpdate = value.is_vip_online;
                if (value.is_vip_online && ChatController.onVipOnline != null) {
                    ChatController.onVipOnline();
                }
                if (ChatController.onTimeReceived != null) {
                    ChatController.onTimeReceived(value.last_update_time);
                }
            }, 
            delegate (int code, string message) {
                // Polling continues after any error. A second poll started from the OK button
                // below also restarts this same timer.
                this.timer.Restart();
                // This code is ignored silently: no dialog, no pause.
                if (code == 476) {
                    return;
                }
                LoadingWindow loadingWindow = WindowManager.Instance.GetWindow < LoadingWindow >();
                loadingWindow.Show(false);

                // Game time is paused while the error dialog is shown.
                SingletonMonoBehaviour < TimeManager >.Instance.IsPauseTime = true;
                Time.timeScale = 0;

                MessageWindow messageWindow = WindowManager.Instance.GetWindow < MessageWindow >();
                messageWindow.onClickOkButton = delegate () {
                    messageWindow.Hide(false);
                    loadingWindow.Hide(false);

                    // Code 400 unpauses and logs out. Any other code retries the poll immediately,
                    // but leaves IsPauseTime set while only timeScale is restored.
                    if (code == 400) {
                        SingletonMonoBehaviour < TimeManager >.Instance.IsPauseTime = false;
                        Time.timeScale = 1;

                        if (GameController.Instance != null) {
                            GameController.Instance.LogoutUser();
                        }
                    }
                    else {
                        SingletonMonoBehaviour < TimeManager >.Instance.IsPauseTime = true;
                        Time.timeScale = 1;

                        this.QueryMessage();
                    }
                };
                // The dialog text comes from the localization key "error_" plus the numeric code.
                messageWindow.Show(Localization.Instance.Get("error_" + code), false);
            },
            ChatController.IsNeedPremiumUpdate
        );
    }

    /// <summary>
    /// Returns the live list, not a copy. Callers see later appends and trims. Returns null for any
    /// chat type not listed here.
    /// </summary>
    public List < Response.Message > GetMessages (E_ChatType chatType) {
        switch (chatType) {
            case E_ChatType.World : {
                return this.worldMessages;
            }
            case E_ChatType.Private : {
                return this.privateMessages;
            }
            case E_ChatType.Clan : {
                return this.clanMessages;
            }
            case E_ChatType.Alliance : {
                return this.allianceMessages;
            }
            case E_ChatType.Premium : {
                return this.premiumMessages;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the live buffer list, or null for any chat type not listed here.
    /// </summary>
    public List < Response.Message > GetBufferMessages (E_ChatType chatType) {
        switch (chatType) {
            case E_ChatType.World : {
                return this.worldBufferMessages;
            }
            case E_ChatType.Private : {
                return this.privateBufferMessages;
            }
            case E_ChatType.Clan : {
                return this.clanBufferMessages;
            }
            case E_ChatType.Alliance : {
                return this.allianceBufferMessages;
            }
            case E_ChatType.Premium : {
                return this.premiumBufferMessages;
            }
        }
        return null;
    }

    public void ClearBufferMessages (E_ChatType chatType) {
        switch (chatType) {
            case E_ChatType.World : {
                this.worldBufferMessages.Clear();
                return;
            }
            case E_ChatType.Private : {
                this.privateBufferMessages.Clear();
                return;
            }
            case E_ChatType.Clan : {
                this.clanBufferMessages.Clear();
                return;
            }
            case E_ChatType.Alliance : {
                this.allianceBufferMessages.Clear();
                return;
            }
            case E_ChatType.Premium : {
                this.premiumBufferMessages.Clear();
                return;
            }
        }
    }

    /// <summary>
    /// Only clan, private and alliance buffers count. World and premium unread messages do not make
    /// this true.
    /// </summary>
    public bool ContainsBufferMessage () {
        if (
            this.clanBufferMessages.Count > 0 ||
            this.privateBufferMessages.Count > 0 ||
            this.allianceBufferMessages.Count > 0
        ) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// World posts cost chatWorldMessagePrice2 until chatPrice2Time seconds have passed since the
    /// last world send. For example, with 60 seconds and a last send at 12:00:00, a post at
    /// 12:00:30 costs the higher price. This method does not update the last send time.
    /// </summary>
    public int GetWorldMessagePrice () {
        DateTime currentTime = SingletonMonoBehaviour < TimeManager >.Instance.NetworkDateTime;
        DateTime saveTime = SystemExtensions.ToDateTime(ChatController.LastSendWorldMessageTime).AddSeconds(SingletonScriptableObject < GameConfig >.Instance.chatPrice2Time);
        if (currentTime < saveTime) {
            return SingletonScriptableObject < GameConfig >.Instance.chatWorldMessagePrice2;
        }
        return SingletonScriptableObject < GameConfig >.Instance.chatWorldMessagePrice;
    }

    public void SendMassage (E_ChatType chatType, int toUserId, string message, System.Action success, System.Action < int, string > fail) {
        SingletonMonoBehaviour < NetworkController >.Instance.MessagesSend(
            chatType, 
            toUserId,
            message, 
            delegate () {
                // Fires the poll timer so the sent message comes back from the server right away
                // instead of after the interval.
                this.timer.Fire();
                if (success != null) {
                    success();
                }
            }, 
            fail
        );
    }

    /// <summary>
    /// Resets state on logout. Zeroing LastMessageId makes the next poll load history again without
    /// filling buffers.
    /// </summary>
    public void Wipe () {
        ChatController.LastMessageId = 0;
        ChatController.LastSendWorldMessageTime = 0;

        this.worldMessages.Clear();
        this.clanMessages.Clear();
        this.privateMessages.Clear();
        this.allianceMessages.Clear();
        this.premiumMessages.Clear();

        this.worldBufferMessages.Clear();
        this.clanBufferMessages.Clear();
        this.privateBufferMessages.Clear();
        this.allianceBufferMessages.Clear();
        this.premiumBufferMessages.Clear();
    }
}
