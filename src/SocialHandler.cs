using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialHandler: Singleton<SocialHandler>
{
    public bool IsAuthenticated { get; private set; }
    public User AuthUser { get; private set; }

    public E_SocialType SocialType
    {
        get
        {
    #if UNITY_IOS
            return E_SocialType.gameCenter;
    #else
            return E_SocialType.playGames;
    #endif
        }
    }

    public event Action<bool> onAuthenticated;

    public SocialHandler()
    {
        var config = new PlayGamesClientConfiguration.Builder()
            .RequestEmail()
            .Build();
        
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        
        PlayGamesPlatform.Activate();        
    }
    
    public void Authenticate()
    {
        Social.localUser.Authenticate((success) =>
        {
            Debug.Log("Authenticate: " + success);
            Debug.Log("Social.localUser: " + Social.localUser);

            IsAuthenticated = success;

            if (success)
            {
                var playGamesLocal = (PlayGamesLocalUser)Social.localUser;
                Debug.Log("Social.localUser.id: " + Social.localUser.id);
                Debug.Log("playGamesLocal.id: " + playGamesLocal.id);
                Debug.Log("playGamesLocal.Email: " + playGamesLocal.Email);
                Debug.Log("playGamesLocal.AvatarURL: " + playGamesLocal.AvatarURL);
                Debug.Log("playGamesLocal.userName: " + playGamesLocal.userName);
                
                AuthUser = new User(playGamesLocal.id, playGamesLocal.userName, playGamesLocal.Email, SocialType);
            }
            else
            {
                AuthUser = null;
            }

            onAuthenticated?.Invoke(IsAuthenticated);
        });
    }
    
    public class User
    {
        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Email { get; private set; }
        public E_SocialType SocialType { get; private set; }
        
        public User(string id, string name, string email, E_SocialType socialType)
        {
            Id = id;
            Name = name;
            Email = email;
            SocialType = socialType;
        }
    }
}
