/*
 * A guest's first run is checked, gold is earned by tapping enemies, the game is paused for a long
 * wait and quit. The game is then started again on the same port and server. The restarted game
 * runs in its own assembly load context, so its state is read by reflection, not through the
 * test's own static types.
 */
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstRunReachesGameSceneAndALaterStartSkipsLoginKeepingProgressAndOffersTheOfflineGold()
	{
		using Session s = Session.NewPlayer("Bob");
		Assert.True(User.Id > 0);
		Assert.False(string.IsNullOrEmpty(User.SessionKey));
		Assert.Equal("Bob", User.Nickname);
		var dc = DataCenter.Instance;
		// Up to 100 taps, stopping once any gold has dropped.
		for (int i = 0; i < 100 && dc.Gold == 0; i++) s.Do("tap Enemy", "wait 0.3");
		s.Do("wait 5");
		double gold = dc.Gold;
		int id = User.Id, enemy = dc.StageManager.CurrentEnemyNumber;
		Assert.True(gold > 0 && enemy > 1);
		TutorialController.IsCompleteBasicTutorial = true;
		// The time spent waiting while paused is the time away; the offline bonus is asserted
		// after the restart.
		s.Do("pause", "wait 3700");
		s.Quit();
		// The player's restart: a later start of the app, its game loaded afresh with the static state of a new process.
		var game = Player.Program.Start(s.Port, s.Server);
		// Static types referenced by the test still hold the old run, so the "Game" assembly
		// loaded with the new start is read instead.
		var types = AssemblyLoadContext.GetLoadContext(game.Method.DeclaringType.Assembly).Assemblies.Single(a => a.GetName().Name == "Game");
		// Public static and instance properties are read, including inherited statics. A null of
		// reads a static.
		object Get(string type, string name, object of = null) =>
			types.GetType(type).GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy).GetValue(of);
		game("wait 8");
		Assert.NotNull(Get("GameController", "Instance"));
		Assert.Equal(id, Get("User", "Id"));
		var later = Get("DataCenter", "Instance");
		Assert.Equal(gold, Get("DataCenter", "Gold", later));
		Assert.Equal(enemy, Get("StageManager", "CurrentEnemyNumber", Get("DataCenter", "StageManager", later)));
		Assert.True((double)Get("DataCenter", "OfflineBonusGold") > 0);
		game("quit");
	}
}
