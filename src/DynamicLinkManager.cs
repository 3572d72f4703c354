/*
 * Builds and caches a short invite link through Firebase Dynamic Links, and turns incoming dynamic
 * links that carry an invite_code query into an onInviteCodeReceived event. The object survives
 * scene loads and listens for incoming links only while it is enabled. Start runs the Firebase
 * dependency check in the background and stores the result that IsAvailable exposes, but
 * GetShortLink does not consult that result. GetShortLink is a coroutine: it waits for the async
 * request by polling, then reports through the success or fail callback.
 */
using System;
using System.Collections;
using UnityEngine;
using Firebase;
using Firebase.DynamicLinks;

public class DynamicLinkManager : SingletonMonoBehaviour<DynamicLinkManager>
{
    public static event Action<string> onInviteCodeReceived;

    /// <summary>
    /// The {0} slot receives the invite code passed to GetShortLink.
    /// </summary>
    private const string BASE_LINK = "https://invite.example/?invite_code=user_{0}";
    private const string DYNAMIC_LINK_DOMAIN = "links.example";
    private const string IOS_BUNDLE_ID = "com.example.idlegame";
    private const string APP_STORE_ID = "YOUR_APP_STORE_ID";
    private const string ANDROID_BUNDLE_ID = "com.example.idlegame";
    /// <summary>
    /// Set after the first successful request and returned by every later call, whatever invite
    /// code those calls pass.
    /// </summary>
    private string shortLink;

    /// <summary>
    /// Counts as unavailable until the dependency check in Start finishes.
    /// </summary>
    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

    public bool IsAvailable => dependencyStatus == DependencyStatus.Available;

    protected override void Awake()
    {
        base.Awake();

        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        DynamicLinks.DynamicLinkReceived += DynamicLinks_Received;
    }

    void OnDisable()
    {
        DynamicLinks.DynamicLinkReceived -= DynamicLinks_Received;
    }

    private void Start()
    {
        // The continuation runs on a task scheduler thread, not Unity's main thread, so it only
        // stores the status and logs.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            dependencyStatus = task.Result;

            if (dependencyStatus != DependencyStatus.Available)
                Debug.LogWarningFormat("Could not resolve all Firebase dependencies: {0}", dependencyStatus);
        });
    }

    /// <summary>
    /// Must be run through StartCoroutine. When a link is already cached, success is called at once
    /// and no request is made.
    /// </summary>
    public IEnumerator GetShortLink(string inviteCode, Action<string> success, Action fail)
    {
        if (!string.IsNullOrEmpty(shortLink))
        {
            success?.Invoke(shortLink);
            yield break;
        }

        bool isComplete = false;

        DynamicLinkComponents components = new DynamicLinkComponents(
            new Uri(string.Format(BASE_LINK, inviteCode)), DYNAMIC_LINK_DOMAIN)
        {
            IOSParameters = new IOSParameters(IOS_BUNDLE_ID)
            {
                AppStoreId = APP_STORE_ID
            },
            AndroidParameters = new AndroidParameters(ANDROID_BUNDLE_ID),
            SocialMetaTagParameters = new SocialMetaTagParameters()
            {
                Title = Localization.Instance.Get("dynamic_link_meta_title"),
                Description = Localization.Instance.Get("dynamic_link_meta_description"),
                ImageUrl = new Uri(Localization.Instance.Get("dynamic_link_meta_image_url"))
            }
        };

        // Unguessable asks Firebase for a long random path suffix instead of a short one.
        DynamicLinkOptions options = new DynamicLinkOptions
        {
            PathLength = DynamicLinkPathLength.Unguessable,
        };

        // The continuation sets shortLink and isComplete from another thread. The loop below
        // checks isComplete once per frame, so the callbacks run in the coroutine. When the
        // request is canceled or fails, shortLink stays empty and fail is called.
        DynamicLinks.GetShortLinkAsync(components, options).ContinueWith(task =>
        {
            if (task.IsCanceled) Debug.LogWarning("Short link creation canceled");
            else if (task.IsFaulted)
                Debug.LogWarningFormat("Short link creation failed {0}", task.Exception.ToString());
            else
            {
                ShortDynamicLink link = task.Result;
                Debug.LogFormat("Generated short link {0}", link.Url);

                shortLink = link.Url.ToString();
            }

            isComplete = true;
        });

        while (!isComplete) yield return null;

        if (!string.IsNullOrEmpty(shortLink))
        {
            success?.Invoke(shortLink);
        }
        else
        {
            fail?.Invoke();
        }
    }

    void DynamicLinks_Received(object sender, EventArgs args)
    {
        ReceivedDynamicLinkEventArgs deepLinkArgs = args as ReceivedDynamicLinkEventArgs;

        Debug.LogFormat("Received dynamic link {0}",
            deepLinkArgs.ReceivedDynamicLink.Url.OriginalString);

        string rawQuery = deepLinkArgs.ReceivedDynamicLink.Url.Query;
        // Uri.Query starts with '?', which is stripped here. Example: "?invite_code=user_42"
        // becomes "invite_code=user_42", which gives the key invite_code and passes "user_42" on.
        // When there are several parameters, the text between the first and second '=' is passed
        // on.
        string query = rawQuery.Length > 0 ? rawQuery.Remove(0, 1) : string.Empty;

        if (!string.IsNullOrEmpty(query) && query.Split('=')[0].Equals("invite_code"))
        {
            onInviteCodeReceived?.Invoke(query.Split('=')[1]);
        }
    }
}
