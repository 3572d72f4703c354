/*
 * Shows a league panel. Show localizes the header and description, reveals only the league entries
 * reachable under the configured maximum stage, and then UpdateContent marks the player's current
 * league. Each button plays a click sound and runs a callback the caller assigned. Hide clears
 * every callback, so the caller must assign them again after each Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LeagueWindow : Window
{
    public Action onClickCloseButton;
    public Action onClickOKButton;
    public Action onClickDontShowButton;

    [SerializeField] private Text headerText;
    [SerializeField] private Text descriptionText;
    [SerializeField] private Text currentLeagueText;
    [SerializeField] private GameObject[] leagueGO;
    [SerializeField] private GameObject[] selectedGO;
    [SerializeField] private GameObject dontShowAgainButton;

    public override void Show(bool animation = true)
    {
        base.Show(animation);

        headerText.text = Localization.Instance.Get("league_header");
        descriptionText.text = Localization.Instance.Get("league_description");

        // Entry i stays visible only while i is at most maxStage / 1000, using integer division;
        // with a maxStage of 2500 the limit is 2, so entries 0 to 2 show.
        for (int i = 0; i < leagueGO.Length; i++)
        {
            if (i > (int)SingletonScriptableObject<GameConfig>.Instance.maxStage / 1000)
            {
                leagueGO[i].SetActive(false);
            }
            else
            {
                leagueGO[i].SetActive(true);
            }
        }

        UpdateContent();
    }

    void UpdateContent()
    {
        // The current event's league is used when it is positive; zero or below falls back to
        // EventManager.GetLeague().
        var league = (SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.League > 0) ? SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.League : SingletonResources<DataCenter>.Instance.EventManager.GetLeague();
        currentLeagueText.text = string.Format(Localization.Instance.Get("league_current"), Statistics.HighestStage, league);     
        
        // Leagues count from 1 while entries count from 0, so league 3 highlights selectedGO[2]; a
        // league of 0, or one past the end of the array, highlights nothing.
        for(int i = 0; i < selectedGO.Length; i++)
        {
            if (league - 1 == i)
            {
                selectedGO[i].SetActive(true);
            }
            else
            {
                selectedGO[i].SetActive(false);
            }
        }
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        // Cleared so that handlers set for one showing cannot fire after the window is reopened by
        // another caller.
        onClickCloseButton = null;
        onClickOKButton = null;
        onClickDontShowButton = null;
    }

    public void OnClickButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        if (onClickOKButton != null)
        {
            onClickOKButton();
        }
    }

    public void OnClickDontShowButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        if(onClickDontShowButton != null)
        {
            onClickDontShowButton();
        }        
    }

    public override void OnClickCloseButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        if (onClickCloseButton != null)
        {
            onClickCloseButton();
        }
    }
}
