/*
 * Plays the intro comic and then loads the game scene. On start it records the comic as complete
 * in player prefs and hides every slide. After one second it reveals the slides in order, waiting
 * for each show animation to end and then for its voice line, or four seconds if no voice plays.
 * Last, it waits for the music to stop. The skip button stops the sequence and the music and loads
 * the same scene.
 */
using System.Collections;
using UnityEngine;

public class ComicsController : MonoBehaviour
{
    [SerializeField]
    private Slide[] slides;

    public static bool IsComplete
    {
        get
        {
            if (PlayerPrefs.GetInt("comics_complete", 0) == 0) return false;
            else return true;
        }
        set
        {
            PlayerPrefs.SetInt("comics_complete", value ? 1 : 0);
        }
    }

    private IEnumerator Start()
    {
        AudioManager.Instance.PlayMusic("Comics", false, 0);
        // Set before playback, so skipping or quitting partway still leaves the comic marked
        // complete.
        IsComplete = true;

        for (int i = 0; i < slides.Length; i++)
            slides[i].Hide();
        
        yield return new WaitForSeconds(1);

        for (int loop = 0; loop < slides.Length; loop++)
        {
            slides[loop].Show(Localization.Instance.Get("comics_" + loop));
        
            while (!slides[loop].IsShow())
                yield return null;
                
            AudioManager.Instance.PlayVoice("Comics_" + loop);
            if (AudioManager.Instance.IsPlayVoice())
                while (AudioManager.Instance.IsPlayVoice())
                    yield return null;
            else
                yield return new WaitForSeconds(4);
        }

        while (AudioManager.Instance.IsPlayMusic())
            yield return null;
        
        if (SceneController.Instance != null)
            SceneController.Instance.LoadScene(Config.SCENE_GAME_PATH);
    }

    public void OnClickSkipButton()
    {
        StopAllCoroutines();
        AudioManager.Instance.StopMusic();
        
        if (SceneController.Instance != null)
            SceneController.Instance.LoadScene(Config.SCENE_GAME_PATH);
    }
}
