using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstRunReachesGameSceneAndLaterRunSkipsLogin()
	{
		Session first = Session.NewPlayer("Bob");
		Assert.True(User.Id > 0);
		Assert.False(string.IsNullOrEmpty(User.SessionKey));
		Assert.Equal("Bob", User.Nickname);
		first.Quit();
		int id = User.Id;
		using var later = new Session(first);
		Assert.True(later.Until(() => Session.Find<GameController>() != null || Session.Find<LoginWindow>() != null));
		Assert.Null(Session.Find<LoginWindow>());
		Assert.Equal(id, User.Id);
	}
}
