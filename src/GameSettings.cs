/*
 * Exposes game options as static boolean properties. The three audio toggles read their
 * AudioManager channel volume and count any nonzero volume as on. Setting one to true writes a
 * fixed volume of 0.5, and setting it to false writes 0. The other toggles are saved in
 * PlayerPrefs as 0 or 1 under their own keys, and the key stays in PlayerPrefs even though the
 * property is read as a boolean.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameSettings
{
    #region AudioSettings

    /// <summary>
    /// Volume written when Sound is turned on; Music and Voice have their own constants with the
    /// same value.
    /// </summary>
    private const float SOUND_VOLUME = 0.5f;
    public static bool Sound
    {
        get
        {
            // Example: a volume of 0.2 set elsewhere still reads as true, and setting true
            // afterwards replaces it with 0.5.
            if (AudioManager.Instance.GetVolume(AudioManager.E_AudioChanel.Sound) != 0) return true;
            else return false;
        }
        set
        {
            AudioManager.Instance.SetVolume(AudioManager.E_AudioChanel.Sound, value ? SOUND_VOLUME : 0);
        }
    }

    private const float MUSIC_VOLUME = 0.5f;
    public static bool Music
    {
        get
        {
            if (AudioManager.Instance.GetVolume(AudioManager.E_AudioChanel.Music) != 0) return true;
            else return false;
        }
        set
        {
            AudioManager.Instance.SetVolume(AudioManager.E_AudioChanel.Music, value ? MUSIC_VOLUME : 0);
        }
    }

    private const float VOICE_VOLUME = 0.5f;
    public static bool Voice
    {
        get
        {
            if (AudioManager.Instance.GetVolume(AudioManager.E_AudioChanel.Voice) != 0) return true;
            else return false;
        }
        set
        {
            AudioManager.Instance.SetVolume(AudioManager.E_AudioChanel.Voice, value ? VOICE_VOLUME : 0);
        }
    }

    #endregion

    #region Notifications settings

    public static bool Notification
    {
        get
        {
            // A missing key defaults to 1, so notifications start enabled, and any stored value
            // other than 0 reads as true.
            if (PlayerPrefs.GetInt("settings_notification", 1) == 0) return false;
            else return true;
        }
        set
        {
            PlayerPrefs.SetInt("settings_notification", value ? 1 : 0);
        }
    }

    #endregion

    #region Performance settings

    public static bool UnlockFrameRate
    {
        get
        {
            // This toggle and the ones after it check for exactly 1. A missing key therefore reads
            // as true, while any stored value other than 1 reads as false.
            if (PlayerPrefs.GetInt("settings_unlock_framerate", 1) != 1) return false;
            else return true;
        }
        set
        {
            PlayerPrefs.SetInt("settings_unlock_framerate", value ? 1 : 0);
        }
    }

    public static bool EnemiesAnimation
    {
        get
        {
            if (PlayerPrefs.GetInt("settings_enemies_animation", 1) != 1) return false;
            else return true;
        }
        set
        {
            PlayerPrefs.SetInt("settings_enemies_animation", value ? 1 : 0);
        }
    }

    public static bool DropCurrency
    {
        get
        {
            if (PlayerPrefs.GetInt("settings_gold_drop", 1) != 1) return false;
            else return true;
        }
        set
        {
            PlayerPrefs.SetInt("settings_gold_drop", value ? 1 : 0);
        }
    }

    public static bool FlyingTextPopUp
    {
        get
        {
            if (PlayerPrefs.GetInt("settings_flying_text", 1) != 1) return false;
            else return true;
        }
        set
        {
            PlayerPrefs.SetInt("settings_flying_text", value ? 1 : 0);
        }
    }

    #endregion
    
    #region Privacy settings

    public static bool ChangeLocation
    {
        get
        {
            if (PlayerPrefs.GetInt("settings_change_location", 1) != 1) return false;
            else return true;
        }
        set
        {
            PlayerPrefs.SetInt("settings_change_location", value ? 1 : 0);
        }
    }

    public static bool LockPrivateMessages
    {
        get
        {
            // Unlike the other toggles, this key defaults to 0, so a missing key reads as false
            // and only a stored 1 reads as true.
            if (PlayerPrefs.GetInt("settings_unlock_pm", 0) != 1) return false;
            else return true;
        }
        set
        {
            PlayerPrefs.SetInt("settings_unlock_pm", value ? 1 : 0);
        }
    }

    #endregion
}
