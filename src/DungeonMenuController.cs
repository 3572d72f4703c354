/*
 * Runs the dungeon menu scene. Start initializes chat, ads and purchasing, then a coroutine
 * fetches the regular dungeon's opening time and, for clan members, the current clan dungeon
 * behind a loading window before the page tabs are built. Public methods start a regular dungeon
 * once the server accepts the dungeon time, open the clan dungeon scene, or trade a rewarded video
 * for a shorter clan attack cooldown. The clan button needs a linked social account: login goes
 * through SocialHandler, the account is then linked on the server, and a 411 reply can switch to
 * the existing account by fetching its user, secret code and progress before reloading the game
 * scene. Most failures are shown as the localized text keyed "error_" plus the server code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class DungeonMenuController : SingletonMonoBehaviour<DungeonMenuController>
{
    [SerializeField]
    private UiTabs pageUiTabs;
    [SerializeField]
    private UiTabs chatUiTabs;
    [SerializeField]
    private Button clanDungeonButton;

    /// <summary>
    /// Written by Authenticate and polled by Login; Login resets both before each attempt, so a
    /// result from an earlier attempt is never read.
    /// </summary>
    private bool isLoginFinished;
    private bool isLoginSuccess;

    public UiTabs PageUiTabs
    {
        get { return this.pageUiTabs; }
    }

    protected override void Awake()
    {
        base.Awake();

        if (SceneController.Instance == null)
        {
            CryptoController.ApplyPrefsCryptoKey();
        }
    }

    void Start()
    {
        this.chatUiTabs.Init();
        ChatController.Instance.Init();
        AdsController.Instance.Init("YOUR_ADMOB_APP_ID");

        if (!PurchaseHandler.Instance.IsInitialized())
        {
            PurchaseHandler.Instance.InitializePurchasing();
        }

        StartCoroutine(NetworkProcess());
    }

    /// <summary>
    /// Loads the data the menu tabs need, in order, and only then initializes the page tabs, so tab
    /// contents are built after DungeonManager.TimeToOpenDungeon and the clan dungeon are set. The
    /// loading window shown here is hidden on the normal path or by a request's error callback.
    /// </summary>
    private IEnumerator NetworkProcess()
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);

        // When the cheat flag is set nothing is loaded; the player only sees the message for code
        // 403, and its OK button returns to the game scene through OnClickHomeButton.
        if (CheatController.IsCheat == false)
        {
            // Each request coroutine ends when its web request is done, successful or not, so a
            // failed dungeon-time request still lets the clan request and the tab setup run.
            yield return GetDungeonTime();
            if (ClanManager.Instance.ClanMember != null)
            {
                yield return GetClanDungeon();
            }

            loadingWindow.Hide(false);
            this.pageUiTabs.Init();

            // Opens tab 1, the same tab OnClickClanDungeonButton selects, when the player is in a
            // clan, a clan dungeon was loaded and its start time is already behind network time.
            if (ClanManager.Instance.ClanMember != null && DataCenter.Instance.ClanDungeonManager.ClanDungeon != null && DataCenter.Instance.ClanDungeonManager.ClanDungeon.StartTime < TimeManager.Instance.NetworkDateTime)
            {
                this.pageUiTabs.SetActiveTabIndex(1);
            }

            yield break;
        }

        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () =>
        {
            messageWindow.Hide(true);
            OnClickHomeButton();
        };

        messageWindow.Show(Localization.Instance.Get("error_" + 403), true);        
    }

    /// <summary>
    /// Stores the server's time value in the static DungeonManager.TimeToOpenDungeon, which
    /// UiDungeonTabContent then counts down by one each second. On error the loading window is
    /// hidden and the localized message for that code is shown, for example key "error_500" for
    /// code 500.
    /// </summary>
    private IEnumerator GetDungeonTime()
    {
        UnityWebRequest request = NetworkController.Instance.GetDungeonTime(
            (Response.EventTime value) =>
            {
                DungeonManager.TimeToOpenDungeon = value.time;
            },
            (int code, string message) =>
            {
                WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);

                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };

                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });

        // Polled once per frame; the callbacks above set all state, and this loop only holds the
        // caller until the request completes.
        while (request.isDone == false)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Wraps the response in a new ClanDungeon and hands it to ClanDungeonManager, where
    /// NetworkProcess and UiClanDungeonTabContent read it back.
    /// </summary>
    private IEnumerator GetClanDungeon()
    {
        UnityWebRequest request = NetworkController.Instance.GetCurrentClanDungeon(
            (Response.ClanDungeon value) =>
            {
                DataCenter.Instance.ClanDungeonManager.SetClanDungeon(new ClanDungeon(value));
            },
            (int code, string message) =>
            {
                WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);

                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };

                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });

        while (request.isDone == false)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Records today's date as the last dungeon time, then asks the server to set the dungeon time;
    /// only on success are the dungeon id stored, the ad count reset, the dungeon statistic raised
    /// and the dungeon scene loaded.
    /// </summary>
    public void StartDungeon(int id)
    {                
        System.DateTime date = TimeManager.Instance.NetworkDateTime;
        // Truncating to the date keeps only midnight: a network time of 14:30 on some day is
        // stored as the ticks of 00:00 that same day.
        date = date.Date;
        DungeonManager.LastDungeonTime = date.Ticks;

        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);

        NetworkController.Instance.SetDungeonTime(
            () =>
            {
                loadingWindow.Hide(false);

                DungeonManager.CurrentDungeonId = id;
                DungeonManager.AdsUsedCount = 0;

                Statistics.DungeonCount++;

                SceneController.Instance.LoadScene("Scenes/DungeonScene");
            },
            (int code, string message) =>
            {
                loadingWindow.Hide(false);

                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);                
                };

                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });
    }

    public void StartClanDungeon()
    {
        SceneController.Instance.LoadScene("Scenes/ClanDungeonScene");
    }

    /// <summary>
    /// Does nothing unless an ad is ready. Otherwise it asks for confirmation, plays a video, and
    /// on a true result asks the server to shorten the clan attack cooldown; the returned cooldown
    /// and next attack time go into the shared ClanDungeon, where UiClanDungeonTabContent picks
    /// them up on its next tick.
    /// </summary>
    public void ReduceCooldown()
    {
        if (AdsController.Instance.IsReady())
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);

                AdsController.Instance.ShowVideo((bool value) =>
                {
                    // A false result ends the chain with no server call and no message.
                    if (value == true)
                    {
                        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                        loadingWindow.Show(false);

                        NetworkController.Instance.ClanDungeonReduceTime(
                            (Response.ClanDungeonTime time) =>
                            {
                                loadingWindow.Hide(false);

                                DataCenter.Instance.ClanDungeonManager.ClanDungeon.AttackCooldown = time.attack_cooldown;
                                // The server sends the next attack moment as Unix time; it is
                                // converted to DateTime so it can be compared with TimeManager's
                                // network time.
                                DataCenter.Instance.ClanDungeonManager.ClanDungeon.NextAttackTime = time.attack_next.UnixTimeToDateTime();
                            },
                            (int code, string message) =>
                            {
                                loadingWindow.Hide(false);

                                // The same message window is reused, so its OK handler is replaced
                                // here; otherwise pressing OK on the error would start another
                                // video.
                                messageWindow.onClickOkButton = () =>
                                {
                                    messageWindow.Hide(true);                                    
                                };

                                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                            });
                    }
                });
            };

            messageWindow.onClickCancelButton = () =>
            {
                messageWindow.Hide(true);
            };

            messageWindow.Show(Localization.Instance.Get("msg_clan_dungeon_ads"), true);
        }
    }

    /// <summary>
    /// Links a VK account: the string returned by the login call is passed to AddSocial as the
    /// social token. Pause ads are switched off before the login starts.
    /// </summary>
    private void LoginVk()
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);

        AdsController.Instance.IsAvailablePauseAds = false;

        NetworkController.Instance.LoginVk(
            (string value) =>
            {
                loadingWindow.Hide(false);

                AddSocial(E_SocialType.vk, value);
            },
            (int code, string message) =>
            {
                loadingWindow.Hide(false);

                // Code -1 closes the loading window without showing any message.
                if (code == -1)
                {
                    return;
                }

                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };

                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });
    }

    /// <summary>
    /// Authenticates with the platform social service, waits for the result through the
    /// Authenticate callback, then links the authenticated user with AddSocial or shows a login
    /// error naming Game Center on iPhone and Google Play Games elsewhere.
    /// </summary>
    private IEnumerator Login()
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);

        AdsController.Instance.IsAvailablePauseAds = false;

        this.isLoginFinished = false;
        this.isLoginSuccess = false;

        // Subscribing before calling Authenticate means the result is caught even if it is
        // reported during that call.
        SocialHandler.Instance.onAuthenticated += Authenticate;
        SocialHandler.Instance.Authenticate();

        while (this.isLoginFinished == false)
        {
            yield return null;
        }

        if (this.isLoginSuccess == true)
        {
            // The loading window stays up on this path; AddSocial shows it again and hides it when
            // its own request ends.
            AddSocial(SocialHandler.Instance.AuthUser.SocialType, SocialHandler.Instance.AuthUser.Id);
        }
        else
        {
            loadingWindow.Hide(false);

            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };

            messageWindow.Show(
                string.Format(
                    Localization.Instance.Get("msg_login_error"),
                    Application.platform == RuntimePlatform.IPhonePlayer ? Localization.Instance.Get("login_game_center") : Localization.Instance.Get("login_google_play_games")),
                true);
        }

        // The handler is removed on both paths, so repeated logins do not stack handlers.
        SocialHandler.Instance.onAuthenticated -= Authenticate;
    }

    private void Authenticate(bool result)
    {
        this.isLoginFinished = true;
        this.isLoginSuccess = result;
    }

    /// <summary>
    /// Links a social account to the current user on the server. On success the type and token are
    /// saved to User and PlayerPrefs is flushed; errors are split by code below.
    /// </summary>
    private void AddSocial(E_SocialType socialType, string socialToken)
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);

        NetworkController.Instance.AddSocial(socialType, socialToken,
            () =>
            {
                loadingWindow.Hide(false);

                User.SocialType = socialType.ToString();
                User.SocialToken = socialToken;
                PlayerPrefs.Save();
            },
            (int code, string message) =>
            {
                loadingWindow.Hide(false);

                // Code 476 re-sends the same request with the same arguments, showing the loading
                // window again.
                if (code == 476)
                {
                    AddSocial(socialType, socialToken);
                    return;
                }
                else if (code == 471)
                {
                    // Pulls the conflicting login out of the message: the second comma-separated
                    // field, the text after its first colon, quotes removed, first character
                    // dropped. For example a second field reading "login": "abc" gives a space
                    // followed by abc after the colon split and quote removal, and dropping that
                    // space leaves abc for the error_471 text.
                    string login = message.Split(',')[1].Split(':')[1].Replace("\"", "").Remove(0, 1);

                    MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };

                    messageWindow.Show(string.Format(Localization.Instance.Get("error_" + code), login), true);
                    return;
                }
                else if (code == 411)
                {
                    // Code 411 offers to switch to the account already bound to this social login;
                    // OK starts QueryGetBySocial, Cancel only closes the window.
                    MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickCancelButton = () =>
                    {
                        messageWindow.Hide(true);
                    };

                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);

                        StartCoroutine(QueryGetBySocial(socialType, socialToken));                        
                    };

                    messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                    return;
                }

                MessageWindow errorWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                errorWindow.onClickOkButton = () =>
                {
                    errorWindow.Hide(true);
                };

                errorWindow.Show(Localization.Instance.Get("error_" + code), true);
            });
    }

    /// <summary>
    /// Switches the device to an existing account in three sequential requests: the user bound to
    /// the social login, then the secret code for its session key, then its progress. Each step
    /// waits for its request, and a missing result afterwards stops the coroutine, the error
    /// callback having already shown the message.
    /// </summary>
    private IEnumerator QueryGetBySocial(E_SocialType socialType, string socialToken)
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);

        Response.User responseUser = null;

        UnityWebRequest getBySocialRequest = NetworkController.Instance.GetBySocial(
            socialType, 
            socialToken, 
            (Response.User value) => 
            {
                responseUser = value;
            },
            (int code, string message) => 
            {
                loadingWindow.Hide(false);

                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };

                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });

        while (getBySocialRequest.isDone == false)
        {
            yield return null;
        }

        // One more frame passes after the request reports done before the captured result is
        // checked.
        yield return null;

        if (responseUser == null)
        {
            yield break;
        }

        bool isCodeUpdated = false;

        UnityWebRequest getSecretRequest = NetworkController.Instance.GetCode(
            responseUser.session_key, 
            (Response.UserCode data) =>
            {
                // The secret is installed into NetworkController before the progress request is
                // sent.
                NetworkController.Instance.SetNetworkCode(data.secret);
                isCodeUpdated = true;
            },
            (int code, string message) => 
            {
                loadingWindow.Hide(false);

                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };

                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });

        while (getSecretRequest.isDone == false)
        {
            yield return null;
        }

        yield return null;

        if (isCodeUpdated == false)
        {
            yield break;
        }

        Progress progress = null;

        UnityWebRequest getProgressRequest = NetworkController.Instance.GetProgress(
            responseUser.session_key, 
            (Progress value) =>
            {
                loadingWindow.Hide(false);
                progress = value;
            },
            (int code, string message) => 
            {
                loadingWindow.Hide(false);

                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };

                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });

        while (getProgressRequest.isDone == false)
        {
            yield return null;
        }

        yield return null;

        if (progress == null)
        {
            yield break;
        }

        // The account swap runs in the preloader's in-animation end callback, registered before
        // the game scene load is requested: all data is wiped, the fetched user and social fields
        // are written and saved, and then the progress is applied.
        SceneController.Instance.Preloader.onEndInAnimation += () =>
        {
            DataCenter.Instance.WipeAll(true);

            User.Id = responseUser.user_id;
            User.SessionKey = responseUser.session_key;
            User.Nickname = responseUser.user_name;
            User.SocialName = responseUser.user_social_name;
            User.SocialType = socialType.ToString();
            User.SocialToken = socialToken;
            PlayerPrefs.Save();

            // Progress that fails CheckProgress is not applied, though the wipe and the new user
            // fields still take effect.
            if (progress.CheckProgress())
            {
                DataCenter.Instance.SetProgress(progress, true);
            }
        };

        SceneController.Instance.LoadScene("Scenes/GameScene");
    }

    /// <summary>
    /// Clan members go straight to tab 1, the tab NetworkProcess opens for a started clan dungeon;
    /// anyone else gets the unable message.
    /// </summary>
    public void OnClickClanDungeonButton()
    {
        if (ClanManager.Instance.ClanMember != null)
        {
            this.pageUiTabs.SetActiveTabIndex(1);
        }
        else
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };

            messageWindow.Show(Localization.Instance.Get("msg_clan_dungeon_unable"), true);
        }
    }

    public void OnClickHomeButton()
    {
        AudioManager.Instance.PlaySound("Click");
        SceneController.Instance.LoadScene("Scenes/GameScene");
    }

    /// <summary>
    /// Gates the clan scene: without a saved social token the player is offered a login, and OK
    /// runs Login; a non-member who has not finished the tutorial is blocked until the highest
    /// stage reaches 1000; otherwise prefs are saved and the clan scene loads.
    /// </summary>
    public void OnClickClanButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (string.IsNullOrEmpty(User.SocialToken))
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickCancelButton = () =>
            {
                messageWindow.Hide(true);
            };

            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);

                StartCoroutine(Login());
            };

            messageWindow.Show(Localization.Instance.Get("msg_clans_need_social"), true);
        }
        else if (TutorialController.IsTutorialComplete == false && ClanManager.Instance.IsClanMember == false && Statistics.HighestStage < 1000)
        {
            // All three conditions must hold to block: tutorial incomplete, not a clan member and
            // highest stage under 1000; a player at stage 999 is blocked, one at stage 1000
            // passes.
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };

            messageWindow.Show(Localization.Instance.Get("msg_clans_complete_tutorial"), true);
        }
        else
        {
            PlayerPrefs.Save();

            SceneController.Instance.LoadScene("Scenes/ClanScene");
        }
    }
}
