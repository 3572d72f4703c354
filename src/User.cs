using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The stored account of this device, kept in prefs. Distinct from Response.User (the server
/// reply) and SocialHandler.User (the signed-in platform player).
/// </summary>
public static class User
{
    public static int Id
    {
        set => ObscuredPrefs.SetInt("user_id", value);
        get => ObscuredPrefs.GetInt("user_id", 0);
    }

    public static string SessionKey
    {
        set => ObscuredPrefs.SetString("user_session_key", value);
        get => ObscuredPrefs.GetString("user_session_key", "");
    }

    public static string Nickname
    {
        set => ObscuredPrefs.SetString("user_nickname", value);
        get => ObscuredPrefs.GetString("user_nickname", "");
    }

    public static string SocialName
    {
        set => ObscuredPrefs.SetString("user_social_name", value);
        get => ObscuredPrefs.GetString("user_social_name", "");
    }

    /// <summary>
    /// The E_SocialType name of the linked account; empty for a guest.
    /// </summary>
    public static string SocialType
    {
        set => ObscuredPrefs.SetString("user_social_type", value);
        get => ObscuredPrefs.GetString("user_social_type", "");
    }

    public static string SocialToken
    {
        set => ObscuredPrefs.SetString("user_social_token", value);
        get => ObscuredPrefs.GetString("user_social_token", "");
    }

    public static string Email
    {
        set => ObscuredPrefs.SetString("user_email", value);
        get => ObscuredPrefs.GetString("user_email", "");
    }

    public static string LastAppVersion
    {
        set => PlayerPrefs.SetString("last_app_version", value);
        get => PlayerPrefs.GetString("last_app_version", "");
    }

    /// <summary>
    /// The stars the player gave in the rate window; 0 while not rated.
    /// </summary>
    public static int RateApp
    {
        set => ObscuredPrefs.SetInt("user_rate_app", value);
        get => ObscuredPrefs.GetInt("user_rate_app", 0);
    }

    public static bool IsChatBanned
    {
        set => ObscuredPrefs.SetBool("user_is_chat_banned", value);
        get => ObscuredPrefs.GetBool("user_is_chat_banned", false);
    }

    public static bool IsCollectStarterPack
    {
        set => ObscuredPrefs.SetBool("user_is_collect_starter_pack", value);
        get => ObscuredPrefs.GetBool("user_is_collect_starter_pack", false);
    }
}
