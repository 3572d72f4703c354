/*
 * One row in an alliance invite list. SetClan stores the invite and shows its name and owner, and
 * each of the three buttons reports an id back through its callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceCell : MonoBehaviour {
  public Action<int> onClickAcceptInviteButton;
  public Action<int> onClickRejectInviteButton;
  public Action<int> onClickInfoButton;
  
  [SerializeField]
  private Text nameText = null;

  [SerializeField]
  private Text ownerText = null;

  private Response.Invite alliance;
  
  /// <summary>
  /// Must run before any button is clicked, since each handler reads the stored invite.
  /// </summary>
  public void SetClan(Response.Invite value) {
    alliance = value;    
    nameText.text = alliance.name;
    ownerText.text = alliance.owner.name;
  }

  public void OnClickAcceptInviteButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

    if (onClickAcceptInviteButton != null) {
      onClickAcceptInviteButton(alliance.id);
    }
  }

  public void OnClickRejectInviteButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

    if (onClickRejectInviteButton != null) {
      onClickRejectInviteButton(alliance.id);
    }
  }

  public void OnClickInfoButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

    if (onClickInfoButton != null) {
      // The info button passes the owner's id, while accept and reject pass the invite's own id.
      onClickInfoButton(alliance.owner.id);
    }
  }
}
