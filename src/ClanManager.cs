/*
 * Holds the player's clan state across scene loads: the clan they belong to, the clan they applied
 * to, role flags and clan-colour settings. The setters for membership, message and colour raise
 * static events so listeners can react. The pretender setter raises none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClanManager : SingletonMonoBehaviour<ClanManager> {
  public static Action<Response.Clan> onClanMemberChanged;
  public static Action<string> onClanMessageChanged;
  public static Action<int> onClanColorChanged;

  public Response.Clan ClanMember { get; private set; }
  public Response.Clan ClanPretender { get; private set; }

  public bool IsOwner { get; set; }
  public bool IsCoowner { get; set; }

  public List<int> AvailableClanColorIds { get; set; }
  public int ClanColorPrice { get; set; }

  public bool IsClanMember {
    get { return ClanMember != null; }
  }

  public int CoOwner { get; set; }

  protected override void Awake() {
    base.Awake();

    // Kept alive across scenes so the membership state survives scene loading.
    DontDestroyOnLoad(gameObject);
  }

  public void SetClanMember(Response.Clan value) {
    ClanMember = value;
    if (onClanMemberChanged != null) {
      onClanMemberChanged(value);
    }
  }

  public void SetClanPretender(Response.Clan value) {
    ClanPretender = value;
  }

  /// <summary>
  /// Writes into ClanMember, so it needs a non-null membership; SetClanColorId has the same
  /// requirement.
  /// </summary>
  public void SetClanMessage(string value) {
    ClanMember.message = value;
    if (onClanMessageChanged != null) {
      onClanMessageChanged(value);
    }
  }

  public void SetClanColorId(int value) {
    ClanMember.color_id = value;
    if (onClanColorChanged != null) {
      onClanColorChanged(value);
    }
  }
}
