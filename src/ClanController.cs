/*
 * Runs clan scene start-up. It initialises the chat tabs, chat and purchasing, then starts a
 * coroutine that loads clan, alliance, pretender, skill, invite and siege data into the shared
 * managers, one request at a time. The page tabs are initialised only after that sequence, so
 * their contents read managers that are already filled. The button handlers gate the alliance page
 * on clan membership and ownership, and return to the game scene.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ClanController : SingletonMonoBehaviour<ClanController>
{
	[SerializeField]
	private UiTabs pageUiTabs;

	[SerializeField]
	private UiTabs chatUiTabs;

	public UiTabs PageUiTabs
	{
		get
		{
			return pageUiTabs;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Applies the prefs crypto key only when no SceneController instance exists.
		if (SceneController.Instance == null)
		{
			CryptoController.ApplyPrefsCryptoKey();
		}
	}

	private void Start()
	{
		chatUiTabs.Init();
		SingletonMonoBehaviour<ChatController>.Instance.Init();
		// Purchasing is initialised only if it is not already set up, so re-entering the scene
		// does not start it twice.
		if (!SingletonMonoBehaviour<PurchaseHandler>.Instance.IsInitialized())
		{
			SingletonMonoBehaviour<PurchaseHandler>.Instance.InitializePurchasing();
		}
		StartCoroutine(NetworkProcess());
	}

	private System.Collections.IEnumerator NetworkProcess()
	{
		// Shown without animation, this loading window stays up until the end of the sequence.
		LoadingWindow window = WindowManager.Instance.GetWindow<LoadingWindow>();
		window.Show(false);
		// When flagged as cheating, shows the error_403 text and stops all loading. OK on that
		// message loads the game scene.
		if (CheatController.IsCheat)
		{
			MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
			messageWindow.onClickOkButton = (() => {
				messageWindow.Hide(true);
				OnClickHomeButton();
			});
			messageWindow.Show(Localization.Instance.Get("error_403"));
			yield break;
		}
		// A clan id above 0 means the player belongs to a clan, and its owner flags, member record
		// and co-owner are stored. An id of 0 or less clears both flags and the member record.
		UnityWebRequest request = SingletonMonoBehaviour<NetworkController>.Instance.ClansMembersGetClan(delegate(Response.ClansMembersGetClanData value)
		{
			if (value.clan.id > 0)
			{
				SingletonMonoBehaviour<ClanManager>.Instance.IsOwner = value.is_owner;
				SingletonMonoBehaviour<ClanManager>.Instance.IsCoowner = value.is_co_owner;
				SingletonMonoBehaviour<ClanManager>.Instance.SetClanMember(value.clan);
				SingletonMonoBehaviour<ClanManager>.Instance.CoOwner = value.clan.co_owner;
			}
			else
			{
				SingletonMonoBehaviour<ClanManager>.Instance.IsOwner = false;
				SingletonMonoBehaviour<ClanManager>.Instance.IsCoowner = false;
				SingletonMonoBehaviour<ClanManager>.Instance.SetClanMember(null);
			}
		}, null);
		// Each request is followed by polling isDone once per frame plus one extra frame. Later
		// steps then read what the callback stored, such as the ClanMember check below.
		while (!request.isDone)
		{
			yield return null;
		}
		yield return null;
		request = SingletonMonoBehaviour<NetworkController>.Instance.AllianceGet(delegate(Response.Alliance value)
		{
			SingletonMonoBehaviour<AllianceManager>.Instance.SetAlliance(value);
		}, delegate(int code, string message)
		{
			// Codes 446 and 429 clear the alliance without a message. Any other code shows the
			// localized "error_" + code text; code 500, for example, looks up error_500.
			if (code == 446 || code == 429)
			{
				SingletonMonoBehaviour<AllianceManager>.Instance.SetAlliance(null);
			}
			else
			{
				MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
				if (messageWindow != null)
				{
					messageWindow.onClickOkButton = (() => {
						messageWindow.Hide(true);
					});
					messageWindow.Show(Localization.Instance.Get("error_" + code));
				}
			}
		});
		while (!request.isDone)
		{
			yield return null;
		}
		yield return null;
		// Without a clan, only the pretender clan is fetched. An id above 0 stores it; anything
		// else stores null.
		if (SingletonMonoBehaviour<ClanManager>.Instance.ClanMember == null)
		{
			request = SingletonMonoBehaviour<NetworkController>.Instance.ClansPretendersGet(delegate(Response.Clan value)
			{
				if (value.id > 0)
				{
					SingletonMonoBehaviour<ClanManager>.Instance.SetClanPretender(value);
				}
				else
				{
					SingletonMonoBehaviour<ClanManager>.Instance.SetClanPretender(null);
				}
			}, null);
			while (!request.isDone)
			{
				yield return null;
			}
			yield return null;
		}
		else
		{
			// With a clan, the pretender is cleared, skills are loaded, and the alliance is
			// fetched again, replacing the earlier result.
			SingletonMonoBehaviour<ClanManager>.Instance.SetClanPretender(null);
			request = SingletonMonoBehaviour<NetworkController>.Instance.ClansSkillGet(delegate(Response.ClanSkills value)
			{
				SingletonResources<DataCenter>.Instance.ClanSkillManager.SetData(value);
			}, delegate(int code, string message)
			{
				WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);
				MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
				if (messageWindow != null)
				{
					messageWindow.onClickOkButton = (() => {
						messageWindow.Hide(true);
					});
					messageWindow.Show(Localization.Instance.Get("error_" + code));
				}
			});
			while (!request.isDone)
			{
				yield return null;
			}
			request = SingletonMonoBehaviour<NetworkController>.Instance.AllianceGet(delegate(Response.Alliance value)
			{
				SingletonMonoBehaviour<AllianceManager>.Instance.SetAlliance(value);
			}, delegate(int code, string message)
			{
				if (code == 446 || code == 429)
				{
					SingletonMonoBehaviour<AllianceManager>.Instance.SetAlliance(null);
				}
				else
				{
					MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
					if (messageWindow != null)
					{
						messageWindow.onClickOkButton = (() => {
							messageWindow.Hide(true);
						});
						messageWindow.Show(Localization.Instance.Get("error_" + code));
					}
				}
			});
			while (!request.isDone)
			{
				yield return null;
			}
			yield return null;
			// Received invites are requested only when the clan has no alliance; otherwise they
			// are cleared.
			if (SingletonMonoBehaviour<AllianceManager>.Instance.Alliance == null)
			{
				request = SingletonMonoBehaviour<NetworkController>.Instance.AllianceGetInvites(delegate(Response.AllianceInvites value)
				{
					if (value == null)
					{
						SingletonMonoBehaviour<AllianceManager>.Instance.SetAllianceInvites(null);
					}
					else
					{
						SingletonMonoBehaviour<AllianceManager>.Instance.SetAllianceInvites(value);
					}
				}, null);
				while (!request.isDone)
				{
					yield return null;
				}
				yield return null;
			}
			else
			{
				SingletonMonoBehaviour<AllianceManager>.Instance.SetAllianceInvites(null);
			}
		}
		// The current siege is fetched only when SiegeManager holds none. An id above 0 is wrapped
		// in a new Siege; otherwise null is stored.
		if (SingletonResources<DataCenter>.Instance.SiegeManager.Siege == null)
		{
			request = SingletonMonoBehaviour<NetworkController>.Instance.ClansMembersSiegeGetCurrent(delegate(Response.Siege value)
			{
				if (value.id > 0)
				{
					SingletonResources<DataCenter>.Instance.SiegeManager.SetSiege(new Siege(value));
				}
				else
				{
					SingletonResources<DataCenter>.Instance.SiegeManager.SetSiege(null);
				}
			}, null);
			while (!request.isDone)
			{
				yield return null;
			}
			yield return null;
		}
		window.Hide(false);
		pageUiTabs.Init();
	}

	public void OnClickAllianceButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
		// A player with no clan record, or who is not a member, gets a not-in-clan message. With
		// an alliance, anyone reaches page tab 3. Without one, only the owner does, and others get
		// a not-allowed message.
		if (SingletonMonoBehaviour<ClanManager>.Instance.ClanMember == null || !SingletonMonoBehaviour<ClanManager>.Instance.IsClanMember)
		{
			MessageWindow window = WindowManager.Instance.GetWindow<MessageWindow>();
			if (window != null)
			{
				window.onClickOkButton = (() => {
					window.Hide(true);
				});
				window.Show(Localization.Instance.Get("msg_alliance_not_in_clan"));
			}
			return;
		}
		if (SingletonMonoBehaviour<AllianceManager>.Instance.Alliance == null)
		{
			if (!SingletonMonoBehaviour<ClanManager>.Instance.IsOwner)
			{
				MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
				if (messageWindow != null)
				{
					messageWindow.onClickOkButton = (() => {
						messageWindow.Hide(true);
					});
					messageWindow.Show(Localization.Instance.Get("msg_alliance_not_allow_create_alliance"));
				}
			}
			else
			{
				pageUiTabs.SetActiveTabIndex(3);
			}
		}
		else
		{
			pageUiTabs.SetActiveTabIndex(3);
		}
	}

	public void OnClickHomeButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
		SceneController.Instance.LoadScene("Scenes/GameScene");
	}
}
