/*
 * Fills a clan detail panel from a Response.Clan and decides which pretender button to offer,
 * using the player's membership and pending application held by ClanManager. Show must be given
 * the clan each time it opens. Callers assign the three public callbacks, and Hide clears them, so
 * they have to be set again for every opening. The click handlers only play the click sound and
 * forward to whichever callback is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ClanInfoWindow : Window {
  public Action onClickCreatePretenderButton;
  public Action onClickCancelPretenderButton;
  public Action onClickCloseButton;

  [SerializeField]
  private Text nameText = null;

  [SerializeField]
  private Text openText = null;

  [SerializeField]
  private Color openColor = Color.black;

  [SerializeField]
  private Color closeColor = Color.black;

  [SerializeField]
  private Text ownerText = null;

  [SerializeField]
  private Text buildingText = null;

  [SerializeField]
  private Text descriptionText = null;

  [SerializeField]
  private Text ratingText = null;

  [SerializeField]
  private Text membersText = null;

  [SerializeField]
  private Text levelText = null;

  [SerializeField]
  private Button createPretenderButton = null;

  [SerializeField]
  private Button cancelPretenderButton = null;
  
  public void Show(Response.Clan clan, bool animation = true) {
    base.Show(animation);

    // A short name is added in brackets when present, so short_name "ABC" and name "Knights" give
    // "[ABC] Knights"; without one the plain name is shown.
    nameText.text = string.IsNullOrEmpty(clan.short_name) ? clan.name : string.Format("[{0}] {1}", clan.short_name, clan.name);
    
    // Open clans show the minimum stage an applicant needs, in openColor; closed clans show a
    // fixed closed label in closeColor.
    if (clan.is_open) {
      openText.color = openColor;
      openText.text = string.Format(Localization.Instance.Get("clan_min_stage"), clan.pretender_min_stage);
    } else {
      openText.color = closeColor;
      openText.text = Localization.Instance.Get("clan_close");
    }

    ownerText.text = string.Format(Localization.Instance.Get("clan_owner"), clan.owner);
    if (clan.building_id > 0) {
      // The building name is looked up by appending the id to a key prefix, so building_id 3 reads
      // the key "building_name_3"; ids of zero or below show the no-building text instead.
      buildingText.text = string.Format(Localization.Instance.Get("clan_building"), Localization.Instance.Get("building_name_" + clan.building_id));
    } else {
      buildingText.text = Localization.Instance.Get("clan_building_no");
    }

    descriptionText.text = clan.description;
    ratingText.text = string.Format(Localization.Instance.Get("clan_rating"), clan.rating);
    // The format string receives the current member count as argument 0 and the maximum places as
    // argument 1.
    membersText.text = string.Format(Localization.Instance.Get("clan_members"), clan.members_count, clan.place_max);
    levelText.text = string.Format(Localization.Instance.Get("clan_level"), clan.level);

    // A player already in a clan gets neither button. A player with a pending application to this
    // same clan (matched by id) gets only the cancel button. Anyone else gets the create button,
    // which is enabled only if the clan is open.
    if (ClanManager.Instance.ClanMember != null) {
      createPretenderButton.gameObject.SetActive(false);
      createPretenderButton.interactable = false;
      cancelPretenderButton.gameObject.SetActive(false);
    } else {
      if (ClanManager.Instance.ClanPretender != null && ClanManager.Instance.ClanPretender.id == clan.id) {
        createPretenderButton.gameObject.SetActive(false);
        cancelPretenderButton.gameObject.SetActive(true);        
      } else {
        createPretenderButton.gameObject.SetActive(true);
        createPretenderButton.interactable = clan.is_open;
        cancelPretenderButton.gameObject.SetActive(false);
      }      
    }
  }

  public override void Hide(bool animation = true) {
    base.Hide(animation);

    // Cleared so a later opening does not fire handlers left behind by an earlier caller.
    onClickCreatePretenderButton = null;    
    onClickCancelPretenderButton = null;        
    onClickCloseButton = null;
  }

  public void OnClickCreatePretenderButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

    if (onClickCreatePretenderButton != null) {
      onClickCreatePretenderButton.Invoke();
    }
  }

  public void OnClickCancelPretenderButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

    if (onClickCancelPretenderButton != null) {
      onClickCancelPretenderButton.Invoke();
    }
  }

  public override void OnClickCloseButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

    if (onClickCloseButton != null) {
      onClickCloseButton.Invoke();
    }
  }
}
