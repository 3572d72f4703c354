using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One run of the player: the server stand-in on a free loopback port, a fresh data folder, MainScene booted.
public sealed class Session : IDisposable
{
	public readonly GameServer.Server Server;
	public readonly int Port;
	public readonly string DataPath;

	public Session(Session previous = null)
	{
		DataPath = previous?.DataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
		PlayerPrefs.Reload();
		Port = previous?.Port ?? FreePort();
		Server = Player.Program.Boot(Port, previous?.Server);
	}

	// Player commands, one a line, as stubs/Player reads them.
	public void Do(params string[] lines)
	{
		foreach (var line in lines) Player.Program.Command(line);
	}

	// The buy buttons of the first live cell of that type (its UiMultiButton): one level, or the bulk amount.
	public void Buy<T>(bool bulk = false) where T : Component
	{
		var button = Find<T>().GetComponentsInChildren<UiMultiButton>()[0];
		if (bulk) button.OnClickSecondButton(); else button.OnClickFirstButton();
	}

	public bool Until(Func<bool> condition, float maxSeconds = 60) => EngineLoop.RunUntil(condition, maxSeconds);

	public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	// First run as a guest: the bundle prompt, LoginWindow's guest button, the nickname, on to GameScene.
	public static Session NewPlayer(string nickname = "Bob")
	{
		var s = new Session();
		Assert.True(s.Until(() => Find<MessageWindow>() != null));
		s.Do("call MessageWindow OnClickOkButton");
		Assert.True(s.Until(() => Find<LoginWindow>() != null));
		s.Do("call LoginWindow OnClickGuestButton", "wait 0.5", "call InputField set_text " + nickname, "call InputWindow OnClickOkButton");
		Assert.True(s.Until(() => Find<GameController>() != null && Find<InterfaceController>() != null));
		s.Do("wait 3");
		return s;
	}

	// Turns each captcha image upright with the player's taps, then confirms.
	public void SolveCaptcha()
	{
		var images = (UnityEngine.UI.Image[])typeof(CaptchaWindow).GetField("images", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Find<CaptchaWindow>());
		for (int i = 0; i < images.Length; i++)
			for (int k = 0; k < 12 && (int)images[i].transform.eulerAngles.z != 0; k++) Do("call CaptchaWindow OnClickImages " + i);
		Do("call CaptchaWindow OnClickOkButton");
	}

	static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	// Quits the game as the device would; the server keeps running for a later run.
	public void Quit() => EngineLoop.Quit();

	public void Dispose()
	{
		Quit();
		Server.Stop();
	}
}
