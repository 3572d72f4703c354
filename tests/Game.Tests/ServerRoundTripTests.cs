using System;
using System.Linq;
using UnityEngine.Networking;
using Xunit;

// One round trip per state area, through NetworkController's own methods against the server stand-in.
public class ServerRoundTripTests
{
	static NetworkController Net => NetworkController.Instance;

	// Waits for the reply, then a few frames for the callback the request's coroutine runs.
	static void Done(Session s, UnityWebRequest request)
	{
		Assert.True(s.Until(() => request.isDone));
		s.Do("wait 0.1");
	}

	[Fact]
	public void CreatedUserGetsSecretAndUnknownSessionIs400()
	{
		using var s = Session.NewPlayer();
		Response.User created = null;
		Done(s, Net.CreateUser(u => created = u, null));
		Assert.NotEqual(User.Id, created.user_id);
		long secret = 0;
		int code = 0;
		Done(s, Net.GetCode(created.session_key, c => secret = c.secret, null));
		Done(s, Net.GetCode("no-such-session", null, (c, m) => code = c));
		Assert.True(secret > 0);
		Assert.Equal(400, code);
	}

	[Fact]
	public void SavedProgressComesBack()
	{
		using var s = Session.NewPlayer();
		Progress back = null;
		Done(s, Net.SetProgress(new Progress { gold = 1234, heroLevel = 7, stage = 3, supporterLevels = new[] { 1, 2 } }, null, null));
		Done(s, Net.GetProgress(p => back = p, null));
		Assert.Equal(1234, back.gold);
		Assert.Equal(7, back.heroLevel);
		Assert.Equal(3, back.stage);
		Assert.Equal(new[] { 1, 2 }, back.supporterLevels);
	}

	[Fact]
	public void CreatedClanIsInTheList()
	{
		using var s = Session.NewPlayer();
		Response.ClansListData list = null;
		Done(s, Net.ClansCreate("Wolves", "A pack", null, null));
		Done(s, Net.ClansGetList(0, 20, l => list = l, null));
		Assert.Contains(list.clans, c => c.name == "Wolves" && c.description == "A pack");
	}

	[Fact]
	public void SentMessageIsListedOnlyWhenNewer()
	{
		using var s = Session.NewPlayer();
		Response.MessagesData first = null, later = null;
		Done(s, Net.MessagesSend(E_ChatType.World, 0, "hello all", null, null));
		Done(s, Net.MessagesGetList(0, d => first = d, null));
		var sent = first.all_chat.Last();
		Assert.Equal("hello all", sent.text);
		Assert.Equal(User.Id, sent.from_user_id);
		Done(s, Net.MessagesGetList(first.last_message_id, d => later = d, null));
		Assert.Empty(later.all_chat);
	}
}
