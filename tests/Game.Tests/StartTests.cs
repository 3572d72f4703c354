using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstRunReachesGameSceneAndLaterRunSkipsLoginKeepingProgress()
	{
		using Session s = Session.NewPlayer("Bob");
		Assert.True(User.Id > 0);
		Assert.False(string.IsNullOrEmpty(User.SessionKey));
		Assert.Equal("Bob", User.Nickname);
		var dc = DataCenter.Instance;
		for (int i = 0; i < 100 && dc.Gold == 0; i++) s.Do("tap Enemy", "wait 0.3");
		s.Do("wait 5");
		double gold = dc.Gold;
		int id = User.Id, enemy = dc.StageManager.CurrentEnemyNumber;
		Assert.True(gold > 0 && enemy > 1);
		s.Do("restart");
		Assert.True(s.Until(() => Session.Find<GameController>() != null || Session.Find<LoginWindow>() != null));
		Assert.Null(Session.Find<LoginWindow>());
		s.Do("wait 3");
		Assert.Equal(id, User.Id);
		Assert.Equal(gold, DataCenter.Instance.Gold);
		Assert.Equal(enemy, DataCenter.Instance.StageManager.CurrentEnemyNumber);
	}
}
