/*
 * Keeps the session's alliance, received invites and sent invites, and survives scene loads. Each
 * setter replaces its snapshot outright. SetAlliance also notifies subscribers of
 * onAlliancMemberChanged, such as the chat tabs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AllianceManager : SingletonMonoBehaviour<AllianceManager>
{
	private List<int> clanInvites = new List<int>();

	public static Action<Response.Alliance> onAlliancMemberChanged;

	public Response.Alliance Alliance
	{
		get;
		private set;
	}

	public Response.AllianceInvites AllianceInvites
	{
		get;
		private set;
	}

	public Response.AllianceSendedInvite AllianceSentInvite
	{
		get;
		private set;
	}

	public List<int> ClanInvites
	{
		get
		{
			return clanInvites;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	public void SetAlliance(Response.Alliance value)
	{
		Alliance = value;
		if (onAlliancMemberChanged != null)
		{
			onAlliancMemberChanged(value);
		}
	}

	public void SetAllianceInvites(Response.AllianceInvites value)
	{
		AllianceInvites = value;
	}

	public void SetAllianceSentInvites(Response.AllianceSendedInvite value)
	{
		AllianceSentInvite = value;
		// Rebuilds the id list from scratch on every call, so a null value leaves it empty.
		// Otherwise it holds one id per entry in the snapshot's invites array.
		clanInvites.Clear();
		if (value != null)
		{
			for (int i = 0; i < AllianceSentInvite.invites.Length; i++)
			{
				clanInvites.Add(AllianceSentInvite.invites[i].id);
			}
		}
	}
}
