/*
 * Runs the loading scene's start-up sequence as one coroutine: it checks the app version, fetches
 * bundle sizes, downloads asset bundles, creates or restores the player account, signs in through
 * a platform service or VK, sets the nickname, then loads the next scene. Each network step is
 * started by a Query method whose callbacks set a private bool flag, and Start waits frame by
 * frame until that flag turns true. Error callbacks show a MessageWindow whose Ok button either
 * retries the same query or sets the flags by hand. All callbacks share these flags, so every
 * login path must end with isLogin, isAuthorizationComplete and isNicknameSet true, or Start keeps
 * waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using static Response;

public class LoadingControlller : MonoBehaviour
{
    [SerializeField] private UiProgressBar uiProgressBar;
    [SerializeField] private Text dowloadingText;
    /// <summary>
    /// From here down, each flag gates a wait loop in Start and is set true by a callback or a
    /// button when its step ends.
    /// </summary>
    private bool isBundleSizeRequested;
    private bool isCheckAppVersion;
    private bool isCreateUser;
    private bool isCodeUpdated;
    private bool isCheckUserInfo;
    private bool isLogin;
    private bool isAuthorizationComplete;
    /// <summary>
    /// Result of the last platform service sign-in, read by Start only after isLogin is true.
    /// </summary>
    private bool isLoginSuccess;
    private bool isNicknameSet;
    /// <summary>
    /// Per-platform bundle sizes from the server, filled by QueryBundleSize before DownloadBundles
    /// reads them.
    /// </summary>
    private Size[] allBundlesSizes;

    private void OnEnable()
    {
        // Platform service sign-in reports its result through this event, whether it was started
        // from a window or from the silent re-sign-in in Start.
        Singleton<SocialHandler>.Instance.onAuthenticated += LoginProcces;
    }

    private void OnDisable()
    {
        Singleton<SocialHandler>.Instance.onAuthenticated -= LoginProcces;
    }

    /// <summary>
    /// Handles the platform service result: setting isLogin releases the wait in Start, and a
    /// failure falls back to guest play by completing authorization and opening the nickname
    /// prompt, which sets isNicknameSet once a name is accepted.
    /// </summary>
    private void LoginProcces(bool success)
    {
        isLoginSuccess = success;
        isLogin = true;
        if (!success)
        {
            isAuthorizationComplete = true;
            SetNickname();
        }
    }

    private IEnumerator Start()
    {
        // Set Crypto
        if (!ComicsController.IsComplete || !string.IsNullOrEmpty(CryptoController.PrefsCryptoKey))
        {
            CryptoController.ApplyPrefsCryptoKey();
        }

        CryptoController.GenerateCryptoKeys();

        if (User.LastAppVersion != Application.version)
        {
            User.LastAppVersion = Application.version;
            PlayerPrefs.Save();
        }

        uiProgressBar.Progress = 1f;
        dowloadingText.text = Localization.Instance.Get("loading");

        // Version Check
        QueryGetAppVersion();
        // isCheckAppVersion is set only when the version check passes; on a mismatch the window's
        // Ok opens a fixed URL and sets no flag, so loading does not continue past this loop.
        while (!isCheckAppVersion)
        {
            yield return null;
        }

        
        // Get Bundle Size
        
        QueryBundleSize();
        while (!isBundleSizeRequested)
        {
            yield return null;
        }

        // Initialize Asset Bundle Manager
        SingletonScriptableObject<GameConfig>.Instance.AssetBundleVersion++;
        // AssetBundleVersion has just been increased, on every launch, and Init receives it
        // together with a base URL made of bundleUrl, a slash, the platform name and a trailing
        // slash.
        SingletonMonoBehaviour<BundleManager>.Instance.Init(SingletonScriptableObject<GameConfig>.Instance.bundleUrl +
                                                            "/" + SingletonMonoBehaviour<BundleManager>.Instance.
                                                                GetPlatformName() + "/",
            SingletonScriptableObject<GameConfig>.Instance.AssetBundleVersion);

        // Download Asset Bundles
        yield return DownloadBundles();

        yield return new WaitForSeconds(1);
        
        // Auth/Create Player
        
        dowloadingText.text = Localization.Instance.Get("authentication");

        // Unless both a nonzero id and a session key are stored, a new account is requested;
        // otherwise the creation step counts as done.
        if (User.Id == 0 || string.IsNullOrEmpty(User.SessionKey))
        {
            QueryCreateUser();
        }
        else
        {
            isCreateUser = true;
        }

        while (!isCreateUser)
        {
            yield return null;
        }

        // The session key is exchanged for a code; isCodeUpdated turns true on success or after
        // QueryUserCode has replaced the account.
        QueryUserCode();
        while (!isCodeUpdated)
        {
            yield return null;
        }

        // With no social link and no nickname, the player picks a platform service, VK or guest
        // play; each button hides the window and starts a path that must finish by setting all
        // three login flags.
        if (string.IsNullOrEmpty(User.SocialToken) && string.IsNullOrEmpty(User.Nickname))
        {
            var loginWindow = WindowManager.Instance.GetWindow<LoginWindow>();
            loginWindow.onClickServiceButton = () =>
            {
                loginWindow.Hide(true);
                Singleton<SocialHandler>.Instance.Authenticate();
            };
            loginWindow.onClickVkButton = () =>
            {
                loginWindow.Hide(true);
                LoginVk();
            };
            loginWindow.onClickGuestButton = () =>
            {
                loginWindow.Hide(true);
                isLogin = true;
                isAuthorizationComplete = true;
                SetNickname();
            };
            loginWindow.Show(true);
        }
        else if (User.SocialType == E_SocialType.vk.ToString() && !DataCenter.IsServiceAuthShowed)
        {
            // A VK-linked player is offered the platform service once, because IsServiceAuthShowed
            // stops the offer from repeating; Cancel keeps the VK account by setting all three
            // flags.
            DataCenter.IsServiceAuthShowed = true;
            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide();
                Singleton<SocialHandler>.Instance.Authenticate();
            };
            messageWindow.onClickCancelButton = () =>
            {
                messageWindow.Hide();
                isLogin = true;
                isAuthorizationComplete = true;
                isNicknameSet = true;
            };
            // The offer names Game Center on iPhone and Google Play Games on every other platform.
            messageWindow.Show(string.Format(Localization.Instance.Get("login_link_service"), (Application.platform == RuntimePlatform.IPhonePlayer ? Localization.Instance.Get("login_game_center") : Localization.Instance.Get("login_google_play_games"))));
        }
        else if (User.SocialType == E_SocialType.playGames.ToString())
        {
            // An account linked to Play Games signs in again without a window, and LoginProcces
            // receives the result.
            Singleton<SocialHandler>.Instance.Authenticate();
        }
        else
        {
            // Any other stored state, such as a nickname without a social link, needs no sign-in.
            isLogin = true;
            isAuthorizationComplete = true;
            isNicknameSet = true;
        }

        while (!isLogin)
        {
            yield return null;
        }

        // isLoginSuccess is true only after a successful platform service result in LoginProcces;
        // guest and VK paths leave it false and set the flags themselves.
        if (isLoginSuccess)
        {
            Debug.Log("LoginSuccess");
            // With no link yet or a VK link, the service account is added to the current player;
            // with the same service but a different id, QueryGetBySocial switches to the account
            // found for that id; the same service and id need nothing more.
            if (string.IsNullOrEmpty(User.SocialType) || User.SocialType == E_SocialType.vk.ToString())
            {
                yield return AddSocial(Singleton<SocialHandler>.Instance.AuthUser.SocialType, Singleton<SocialHandler>.Instance.AuthUser.Id, Singleton<SocialHandler>.Instance.AuthUser.Name, Singleton<SocialHandler>.Instance.AuthUser.Email);
            }
            else if (User.SocialType == Singleton<SocialHandler>.Instance.SocialType.ToString() && Singleton<SocialHandler>.Instance.AuthUser.Id != User.SocialToken)
            {
                yield return QueryGetBySocial(Singleton<SocialHandler>.Instance.SocialType, Singleton<SocialHandler>.Instance.AuthUser.Id);
            }
            else
            {
                isAuthorizationComplete = true;
                isNicknameSet = true;
            }
        }

        // These waits can still be pending here, because the nickname prompt and the error windows
        // release them later.
        while (!isAuthorizationComplete)
        {
            yield return null;
        }

        while (!isNicknameSet)
        {
            yield return null;
        }
        
        // Set User Info

        dowloadingText.text = Localization.Instance.Get("loading");
        // Waits for the user info request to end; its result is not checked.
        yield return QuerySetUserInfo();

        // Send Invite Code

        if (!string.IsNullOrEmpty(DataCenter.Instance.InviteCode))
        {
            // An invite code stored earlier, for example by MainController, is sent now and
            // cleared on success.
            yield return QuerySendInviteCode();
        }

        // ComicsController.IsComplete picks the next scene; QueryGetBySocial sets it true when an
        // existing account is restored.
        if (SceneController.Instance != null)
        {
            if (ComicsController.IsComplete)
            {
                SceneController.Instance.LoadScene("Scenes/GameScene");
            }
            else
            {
                SceneController.Instance.LoadScene("Scenes/ComicsScene");
            }
        }

        DataCenter.Instance.Init();
    }
    
    

    /// <summary>
    /// Downloads the bundle manifest, then every bundle it lists, one at a time, moving
    /// uiProgressBar from 0 to 1. A failed download shows an error and, after Ok, retries the same
    /// item with no limit, so the method returns only when all downloads have succeeded.
    /// allBundlesSizes must already be set by QueryBundleSize.
    /// </summary>
    private IEnumerator DownloadBundles()
    {
        const float fillAmountMin = 0;
        const float fillAmountMax = 1;
        uiProgressBar.Progress = fillAmountMin;
        dowloadingText.text = Localization.Instance.Get("check_assets");

        // Download Asset Bundle Manifest

        UnityWebRequest webRequest;
        while (true)
        {
            webRequest = BundleManager.Instance.DownloadAssetBundleManifest();
            while (!webRequest.isDone)
            {
                yield return null;
            }

            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                var message = WindowManager.Instance.GetWindow<MessageWindow>();
                message.onClickOkButton = () => { message.Hide(); };
                message.Show(
                    string.Format(Localization.Instance.Get("error_download_assets_bundle"), "manifest"));
                while (message.IsShow())
                {
                    yield return null;
                }

                continue;
            }

            break;
        }

        yield return null;


        // IsBundleCached returns bundle names from the manifest request, and their sizes are
        // summed from allBundlesSizes by name: for names ui and maps with sizes ui 100, maps 250
        // and fx 40, the total is 350.
        var bundleNames = BundleManager.Instance.IsBundleCached(webRequest);
        long requestedBundleSize = 0;
        
        foreach (var bundleName in bundleNames)
        {
            for (var i = 0; i < allBundlesSizes.Length; i++)
            {
                requestedBundleSize += bundleName == allBundlesSizes[i].bundle ? allBundlesSizes[i].size : 0;
            }
        }

        // A nonzero total is shown to the player before downloading; only Ok is wired, so
        // downloading goes on once the window closes.
        if (requestedBundleSize > 0)
        {
            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(string.Format(Localization.Instance.Get("msg_require_download_bundles"),
                requestedBundleSize.ToSizeDisplay()));
            while (messageWindow.IsShow())
            {
                yield return null;
            }
        }

        // Download Asset Bundles

        var assetBundleNames =
            new List<string>(BundleManager.Instance.AssetBundleManifest.GetAllAssetBundles());
        // Hashes are read once from the manifest and paired with the names by index for each
        // download.
        var assetBundleHashes = new Hash128[assetBundleNames.Count];
        for (var i = 0; i < assetBundleNames.Count; i++)
        {
            assetBundleHashes[i] = BundleManager.Instance.AssetBundleManifest.GetAssetBundleHash(assetBundleNames[i]);
        }

        // loop advances only after a successful download, so it counts finished bundles.
        var loop = 0;
        while (loop < assetBundleNames.Count)
        {
            webRequest = BundleManager.Instance.DownloadAssetBundle(assetBundleNames[loop],
                assetBundleHashes[loop]);
            while (!webRequest.isDone)
            {
                // Progress is finished bundles plus the current bundle's fraction: with 4 bundles,
                // the third one at half done gives (2 + 0.5) / 4 = 0.625.
                uiProgressBar.Progress = Mathf.Lerp(fillAmountMin, fillAmountMax,
                    (loop + webRequest.downloadProgress) / assetBundleNames.Count);
                // The counter text appears only when a download was announced; otherwise the
                // check_assets text stays.
                dowloadingText.text = requestedBundleSize > 0
                    ? string.Format(Localization.Instance.Get("dowloading_assets"), loop + 1,
                        assetBundleNames.Count)
                    : Localization.Instance.Get("check_assets");
                yield return null;
            }

            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                var message = WindowManager.Instance.GetWindow<MessageWindow>();
                message.onClickOkButton = () => { message.Hide(); };
                message.Show(
                    string.Format(Localization.Instance.Get("error_download_assets_bundle"),
                        assetBundleNames[loop]));
                while (message.IsShow())
                {
                    yield return null;
                }

                // Skipping loop++ repeats the same bundle after the error window closes.
                continue;
            }

            loop++;
        }

        dowloadingText.text = Localization.Instance.Get("loading");
        uiProgressBar.Progress = fillAmountMax;
    }

    #region QueryRequests

    /// <summary>
    /// GameConfig.CheckAppVersion compares the server data with Application.version. On a mismatch
    /// the message shows version_android, and its Ok opens a fixed URL without hiding the window. A
    /// request error shows the localized error_ text for its code, and Ok retries the query.
    /// </summary>
    private void QueryGetAppVersion()
    {
        NetworkController.Instance.GetAppVersion(value =>
        {
            if (!SingletonScriptableObject<GameConfig>.Instance.CheckAppVersion(value, Application.version))
            {
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    Application.OpenURL(
                        "market://details?id=com.example.app#details-reviews");
                };
                messageWindow.Show(string.Format(Localization.Instance.Get("error_app_version"),
                    value.version_android));
                return;
            }

            isCheckAppVersion = true;
        }, (code, message) =>
        {
            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide();
                QueryGetAppVersion();
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), false);
        });
    }

    /// <summary>
    /// The ios list is kept on iPhone and the android list on every other platform; errors retry
    /// after Ok.
    /// </summary>
    private void QueryBundleSize()
    {
        NetworkController.Instance.GetBundleSize(data =>
        {
            allBundlesSizes = Application.platform == RuntimePlatform.IPhonePlayer ? data.ios : data.android;
            isBundleSizeRequested = true;
        }, (code, message) =>
        {
            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide();
                QueryBundleSize();
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), false);
        });
    }

    /// <summary>
    /// Stores the new id and session key and empties the social fields, so no earlier link carries
    /// over, then saves; errors retry after Ok.
    /// </summary>
    private void QueryCreateUser()
    {
        NetworkController.Instance.CreateUser(value =>
        {
            User.Id = value.user_id;
            User.SessionKey = value.session_key;
            User.SocialType = "";
            User.SocialToken = "";
            PlayerPrefs.Save();
            isCreateUser = true;
        }, (code, message) =>
        {
            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide();
                QueryCreateUser();
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), false);
        });
    }

    /// <summary>
    /// Opens the name input. Ok with one character or fewer shows a length message and leaves the
    /// window open. Longer names go to SetName, and only its success stores the nickname, sets
    /// isNicknameSet and closes the window; a server error leaves the window open for another try.
    /// </summary>
    private void SetNickname()
    {
        var inputWindow = WindowManager.Instance.GetWindow<InputWindow>();
        inputWindow.onClickOkButton += value =>
        {
            if (value.Length <= 1)
            {
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(); };
                messageWindow.Show(Localization.Instance.Get("msg_nickname_characters_limit"), false);
            }
            else
            {
                NetworkController.Instance.SetName(value, () =>
                {
                    User.Nickname = value;
                    isNicknameSet = true;
                    inputWindow.Hide(true);
                }, (code, message) =>
                {
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () => { messageWindow.Hide(); };
                    messageWindow.Show(Localization.Instance.Get("error_" + code), false);
                });
            }
        };
        // The current nickname is prefilled; when longer than the limit L, Remove(L - 1, length -
        // L) keeps its first L - 1 characters plus its last one, so with L = 10 a 14-character
        // name becomes its first 9 characters and its 14th.
        inputWindow.Show(string.IsNullOrEmpty(User.Nickname)
            ? ""
            : User.Nickname.Length > SingletonScriptableObject<GameConfig>.Instance.nicknameCharactersLimit
                ? User.Nickname.Remove(SingletonScriptableObject<GameConfig>.Instance.nicknameCharactersLimit - 1,
                    User.Nickname.Length - SingletonScriptableObject<GameConfig>.Instance.nicknameCharactersLimit)
                : User.Nickname, SingletonScriptableObject<GameConfig>.Instance.nicknameCharactersLimit, true);
    }

    /// <summary>
    /// Ads pause is turned off before VK login. A failure falls back to guest play and opens the
    /// nickname prompt, and code -1 shows no message.
    /// </summary>
    private void LoginVk()
    {
        var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        AdsController.Instance.IsAvailablePauseAds = false;
        NetworkController.Instance.LoginVk((value) =>
        {
            loadingWindow.Hide();
            Debug.Log("VK SUCCESS: + " + value);
            // The VK token is linked to the current player, with nickname and email left null.
            StartCoroutine(AddSocial(E_SocialType.vk, value));
        }, (code, message) =>
        {
            loadingWindow.Hide();
            Debug.Log("VK FAIL + " + code);
            isLogin = true;
            isAuthorizationComplete = true;
            SetNickname();
            if (code != -1)
            {
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
                messageWindow.Show(Localization.Instance.Get("error_" + code));
            }
        });
    }

    /// <summary>
    /// SetUserInfo returns its request, which is polled each frame until isDone.
    /// </summary>
    private IEnumerator QuerySetUserInfo()
    {
        var request = NetworkController.Instance.SetUserInfo(null, null);
        while (!request.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Only success clears DataCenter.InviteCode, so a failed send leaves the code stored.
    /// </summary>
    private IEnumerator QuerySendInviteCode()
    {
        var request = NetworkController.Instance.SetInviteCode(DataCenter.Instance.InviteCode, () =>
        {
            DataCenter.Instance.InviteCode = null;
        }, null);
        while (!request.isDone)
        {
            yield return null;
        }
    }

    #endregion

    #region Web

    /// <summary>
    /// Switches the device to the account found for a social id in three sequential requests:
    /// GetBySocial finds the account, GetCode sets the network code from its session key, and
    /// GetProgress loads its progress. Only when progress arrives does it wipe local data, adopt
    /// the account's id, session key and names, save, and set the three flags. Error paths release
    /// the flags themselves or start account creation.
    /// </summary>
    private IEnumerator QueryGetBySocial(E_SocialType socialType, string socialToken)
    {
        Response.User responseUser = null;
        var getBySocial = NetworkController.Instance.GetBySocial(socialType, socialToken, (value) =>
        {
            responseUser = value;
            if (socialType == E_SocialType.playGames || socialType == E_SocialType.gameCenter)
            {
                User.Email = Singleton<SocialHandler>.Instance.AuthUser.Email;
            }

            User.SocialType = socialType.ToString();
            User.SocialToken = socialToken;
            // A found account counts as past the comics, so Start loads GameScene at the end.
            ComicsController.IsComplete = true;
        }, (code, message) =>
        {
            // user не нашёлся социальную сеть, просто заново запросить токен
            if (code == 0)
            {
                StartCoroutine(QueryCreateUserAndComplete());
                return;
            }

            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
                isCreateUser = true;
                isAuthorizationComplete = true;
                isNicknameSet = true;
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code));
        });
        while (!getBySocial.isDone)
        {
            yield return null;
        }

        yield return null;
        // A null user means GetBySocial failed, and its error callback has already released the
        // flags or started account creation.
        if (responseUser == null)
        {
            yield break;
        }

        isCodeUpdated = false;
        var getUserCode = NetworkController.Instance.GetCode(responseUser.session_key, (userCode) =>
        {
            NetworkController.Instance.SetNetworkCode(userCode.secret);
            isCodeUpdated = true;
        }, (code, message) =>
        {
            // Code 411 wipes local data and creates a new account; any other error's Ok reloads
            // LoadingScene.
            if (code == 411)
            {
                DataCenter.Instance.WipeAll(true, false);
                
                StartCoroutine(QueryNewUser());
            }
            else
            {
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    SceneController.Instance.LoadScene("Scenes/LoadingScene");
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code));
            }
        });
        while (!getUserCode.isDone)
        {
            yield return null;
        }

        yield return null;
        
        Progress progress = null;

        var getProgress = NetworkController.Instance.GetProgress(responseUser.session_key, (value) => { progress = value; },
            (code, message) =>
            {
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
                messageWindow.Show(Localization.Instance.Get("error_" + code));
            });
        
        while (!getProgress.isDone)
        {
            yield return null;
        }

        yield return null;
        
        // Tutorials are marked complete and removed once the progress request ends, whether or not
        // progress arrived.
        TutorialController.IsCompleteBasicTutorial = true;
        TutorialController.IsCompleteTutorialQuests = true;
        TutorialController.Instance.DestroyTutorial();

        // Without progress no flag is set here, since the error window's Ok only hides it; with
        // progress, local data is wiped before the found account's identity is written.
        if (progress != null)
        {
            DataCenter.Instance.WipeAll(true, false);
            User.Id = responseUser.user_id;
            User.SessionKey = responseUser.session_key;
            User.Nickname = responseUser.user_name;
            User.SocialName = responseUser.user_social_name;
            User.SocialType = socialType.ToString();
            User.SocialToken = socialToken;
            PlayerPrefs.Save();

            // Progress that fails CheckProgress is not applied, but the account switch still
            // completes.
            if (progress.CheckProgress())
            {
                DataCenter.Instance.SetProgress(progress);
            }

            isCreateUser = true;
            isAuthorizationComplete = true;
            isNicknameSet = true;
        }
    }

    /// <summary>
    /// Links a social account to the current player, waits for the request, then saves PlayerPrefs.
    /// Success stores the link, releases the creation, authorization and login waits, and prompts
    /// for a nickname if none is stored.
    /// </summary>
    private IEnumerator AddSocial(E_SocialType socialType, string socialToken, string nickname = null,
        string email = null)
    {
        var request = NetworkController.Instance.AddSocial(socialType, socialToken, () =>
        {
            if (socialType == E_SocialType.playGames || socialType == E_SocialType.gameCenter)
            {
                User.Email = Singleton<SocialHandler>.Instance.AuthUser.Email;
            }

            User.SocialToken = socialToken;
            User.SocialType = socialType.ToString();
            isCreateUser = true;
            isAuthorizationComplete = true;
            isLogin = true;

            if (string.IsNullOrEmpty(User.Nickname))
            {
                SetNickname();
            }
            else
            {
                isNicknameSet = true;
            }
        }, (code, message) =>
        {
            if (code == 471)
            {
                // Code 471 takes the message text after the first comma, then the piece between
                // its first and second colons with double quotes removed, and puts it into the
                // localized message; Ok keeps the current account by setting all three flags.
                var errorString = message.Split(',')[1].Split(':')[1].Replace("\"", "");
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                    isLogin = true;
                    isAuthorizationComplete = true;
                    isNicknameSet = true;
                };
                messageWindow.Show(string.Format(Localization.Instance.Get("error_" + code), errorString));
            }
            else if (code == 411)
            {
                // Code 411 releases isLogin and hands the remaining flags to QueryGetBySocial for
                // the same social id.
                isLogin = true;
                StartCoroutine(QueryGetBySocial(socialType, socialToken));
            }
            else
            {
                // Other errors release login and authorization on Ok, leaving isNicknameSet as it
                // is.
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    isLogin = true;
                    isAuthorizationComplete = true;
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code));
            }
        }, null, email);
        while (!request.isDone)
        {
            yield return null;
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Exchanges the stored session key for a code and passes its secret to SetNetworkCode. Code
    /// 400 wipes local data and replaces the account through QueryNewUser, which calls this method
    /// again. Code 483 shows an open_vk button whose Ok opens VK without hiding the window or
    /// setting isCodeUpdated; other codes retry on Ok.
    /// </summary>
    private void QueryUserCode()
    {
        NetworkController.Instance.GetCode(User.SessionKey, userCode =>
        {
            NetworkController.Instance.SetNetworkCode(userCode.secret);
            isCodeUpdated = true;
        }, (code, message) =>
        {
            if (code == 400)
            {
                DataCenter.Instance.WipeAll(true, false);
                StartCoroutine(QueryNewUser());
            }
            else if (code == 483)
            {
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    AdsController.Instance.IsAvailablePauseAds = false;
                    Application.OpenURL("vk://vk.com/example");
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code),true,Localization.Instance.Get("open_vk"));
            }
            else
            {
                var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    QueryUserCode();
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code));
            }
        });
    }

    /// <summary>
    /// Creates a new account and fetches its code, then releases the authorization and nickname
    /// waits.
    /// </summary>
    private IEnumerator QueryCreateUserAndComplete()
    {
        yield return QueryNewUser();

        isAuthorizationComplete = true;
        isNicknameSet = true;
    }

    /// <summary>
    /// Both flags are reset before their requests so the waits hold until the new account and its
    /// code exist, even if the flags were already true.
    /// </summary>
    private IEnumerator QueryNewUser()
    {
        isCreateUser = false;
        QueryCreateUser();
        while (!isCreateUser)
        {
            yield return null;
        }

        isCodeUpdated = false;
        QueryUserCode();
        while (!isCodeUpdated)
        {
            yield return null;
        }
    }

    #endregion
}
