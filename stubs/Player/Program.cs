// Stand-in for the Unity player (the engine's start and frame loop): starts the server stand-in, loads Scenes/MainScene and
// runs frames while it reads commands (wait/call/tap/key/pause/resume/screen/restart/quit) from stdin or a file argument.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8087;
			try
			{
				using var doc = JsonDocument.Parse(File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "GameConfig.json")));
				port = new Uri(doc.RootElement.GetProperty("apiUrl").GetString()).Port;
			}
			catch (Exception e) { Console.Error.WriteLine("GameConfig.json: " + e.Message); }
			var server = GameServer.Server.Start(port);
			var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			var game = Start(port, server);
			string line;
			for (bool running = true; running && (line = input.ReadLine()) != null;)
			{
				var w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (w.FirstOrDefault() != "restart") { running = game(line.Trim()); continue; }
				// Quits the game as the device does, applies the settings (NAME=value), starts again on the same server.
				game("quit");
				foreach (var kv in w.Skip(1).Select(s => s.Split('=', 2))) Environment.SetEnvironmentVariable(kv[0], kv.Length > 1 ? kv[1] : null);
				game = Start(port, server);
			}
			game("quit");
			server.Stop();
			return 0;
		}

		// A start of the app: the game, the engine stand-ins and this player are loaded afresh in a context of their own, so
		// their static fields begin as in a new process; the server stand-in and the libraries are shared. Gives the new
		// game's command runner.
		public static Func<string, bool> Start(int port, GameServer.Server server)
		{
			var program = new Fresh().LoadFromAssemblyPath(typeof(Program).Assembly.Location).GetType(typeof(Program).FullName);
			program.GetMethod(nameof(Boot)).Invoke(null, new object[] { port, server });
			return program.GetMethod(nameof(Run)).CreateDelegate<Func<string, bool>>();
		}

		sealed class Fresh : AssemblyLoadContext
		{
			protected override Assembly Load(AssemblyName name) => name.Name is "Game" or "Stubs" or "Player"
				? LoadFromAssemblyPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(Program).Assembly.Location), name.Name + ".dll")) : null;
		}

		// Runs one command line; false once the game has quit.
		public static bool Run(string line)
		{
			try { Command(line); }
			catch (Exception e) { Console.WriteLine("error: " + e.Message); }
			return !Application.quitRequested;
		}

		// Starts the server stand-in on the port (or takes the one given), points GameConfig's addresses at it, loads the boot scene.
		public static GameServer.Server Boot(int port, GameServer.Server server = null)
		{
			// The server's clock runs with the game's time (the loop advances it in fixed steps): from now, or on from where
			// a reused server's clock stands.
			var now = DateTimeOffset.UtcNow;
			var origin = server != null && GameServer.Server.Clock() > now ? GameServer.Server.Clock() : now;
			EngineLoop.Reset();
			GameServer.Server.Clock = () => origin.AddSeconds(Time.realtimeSinceStartup);
			server ??= GameServer.Server.Start(port);
			var config = SingletonScriptableObject<GameConfig>.Instance;
			config.apiUrl = new UriBuilder(config.apiUrl) { Port = port }.ToString();
			config.bundleUrl = new UriBuilder(config.bundleUrl) { Port = port }.ToString();
			Scenes.Register();
			SceneManager.LoadScene("Scenes/MainScene");
			EngineLoop.Frame();
			return server;
		}

		public static void Command(string line)
		{
			if (line.Length == 0 || line.StartsWith("#")) return;
			var w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			switch (w[0])
			{
				case "wait": EngineLoop.Run(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
				case "call": Call(Find(w[1]), w[2], w.Skip(3).ToArray()); break;
				case "tap": Tap(w.Length > 1 ? Find(w[1]) : null); break;
				case "key": Input.PressKey(Enum.Parse<KeyCode>(w[1], true)); EngineLoop.Frame(); EngineLoop.Frame(); break;
				case "pause": EngineLoop.Pause(true); break;
				case "resume": EngineLoop.Pause(false); break;
				case "screen": Screen(); break;
				case "quit": EngineLoop.Quit(); break;
				default: Console.WriteLine("error: unknown command " + w[0]); break;
			}
		}

		// "Type" or "Type#n": the n-th (1-based, default first) live component of that type.
		static Component Find(string spec)
		{
			var parts = spec.Split('#');
			var type = EngineLoop.FindType(parts[0]) ?? throw new Exception("no type " + parts[0]);
			int n = parts.Length > 1 ? int.Parse(parts[1]) : 1;
			var all = Object.FindObjectsOfType(type);
			if (n < 1 || n > all.Length) throw new Exception("no live " + spec);
			return (Component)all[n - 1];
		}

		// Calls the method as a button wired in the scene would (a public method with at most one argument); the argument
		// is converted to its parameter type.
		static void Call(Component target, string method, string[] args)
		{
			foreach (var m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
				.Where(x => x.Name == method && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length != args.Length))
			{
				var ps = m.GetParameters();
				object[] values;
				if (ps.Length < args.Length || ps.Count(p => !p.HasDefaultValue) > args.Length) continue;
				try { values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray(); }
				catch (Exception) { continue; }
				object result;
				try { result = m.Invoke(target, values); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
				if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
				else if (m.ReturnType != typeof(void)) Console.WriteLine(result);
				return;
			}
			throw new Exception("no public method " + target.GetType().Name + "." + method + " taking " + string.Join(" ", args) + " (a button calls a public method with at most one argument)");
		}

		static object Convert(string s, Type t)
		{
			if (t == typeof(string)) return s;
			if (t.IsEnum) return Enum.Parse(t, s, true);
			return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
		}

		// Presses and releases the mouse button over the object (world and screen map one to one), one frame each.
		static void Tap(Component target)
		{
			Input.Press(target ? target.transform.position : new Vector3(-100000, -100000, 0));
			EngineLoop.Frame();
			Input.Release();
			EngineLoop.Frame();
		}

		// Open windows, the texts of active Text and InputField components and the turned active Images (z angle in whole
		// degrees), with object paths.
		static void Screen()
		{
			foreach (var c in Object.FindObjectsOfType<Component>())
			{
				string path = PathOf(c.transform);
				if (c.GetType().Name.EndsWith("Window")) Console.WriteLine("window " + c.GetType().Name + " " + path);
				else if (c.GetType().FullName is "UnityEngine.UI.Text" or "UnityEngine.UI.InputField"
					&& c.GetType().GetProperty("text")?.GetValue(c) is string text && text.Length > 0)
					Console.WriteLine((c.GetType().Name == "Text" ? "text " : "input ") + path + ": " + text.Replace("\n", "\\n"));
				else if (c is UnityEngine.UI.Image && (int)c.transform.eulerAngles.z is var z && z != 0)
					Console.WriteLine("image " + path + ": " + z);
			}
			Console.WriteLine("--");
		}

		static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}
}
