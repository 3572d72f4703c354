// Stand-in for the game's server: HttpListener on 127.0.0.1, API under /api/ (Api.cs), asset bundles under /bundles/<platform>/, all state in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;

namespace GameServer
{
	public partial class Server
	{
		// What services/getAppVersion answers for both platforms.
		public string AppVersion { get; set; } = "1.0";
		// Unix seconds of the current siege and event; a test may move them.
		public long SiegeStart, SiegeEnd, EventStart, EventEnd;
		// The server's clock (the Date header and every time it answers); the player sets it to run with the game's time.
		public static Func<DateTimeOffset> Clock = () => DateTimeOffset.UtcNow;

		static readonly JsonSerializerOptions Opts = new JsonSerializerOptions { IncludeFields = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };
		HttpListener listener;
		readonly Dictionary<string, Func<Req, object>> api;
		readonly Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();
		byte[] manifest;

		Server()
		{
			SiegeStart = Now + 600;
			SiegeEnd = SiegeStart + 3600;
			EventStart = Now;
			EventEnd = Now + 7 * 86400;
			api = Routes();
			MakeBundles();
		}

		public static Server Start(int port)
		{
			var s = new Server { listener = new HttpListener() };
			s.listener.Prefixes.Add($"http://127.0.0.1:{port}/");
			s.listener.Start();
			new Thread(s.Loop) { IsBackground = true }.Start();
			return s;
		}

		public void Stop() => listener.Close();

		public static void Main(string[] args)
		{
			Start(args.Length > 0 ? int.Parse(args[0]) : 8087);
			Console.WriteLine("Game server stand-in on http://127.0.0.1:" + (args.Length > 0 ? args[0] : "8087") + "/");
			Thread.Sleep(Timeout.Infinite);
		}

		// One request at a time, so the handlers need no locks.
		void Loop()
		{
			while (true)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); } catch { return; }
				try { Handle(ctx); } catch (Exception e) { Console.Error.WriteLine(e); }
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			string raw = ctx.Request.RawUrl ?? "/";
			int q = raw.IndexOf('?');
			string path = q < 0 ? raw : raw.Substring(0, q);
			int status = 200;
			byte[] body;
			if (path.StartsWith("/api/"))
			{
				// GET values come unescaped from the client; POST is a urlencoded form.
				var p = Parse(q < 0 ? "" : raw.Substring(q + 1), Uri.UnescapeDataString);
				if (ctx.Request.HasEntityBody)
					foreach (var kv in Parse(new StreamReader(ctx.Request.InputStream).ReadToEnd(), WebUtility.UrlDecode)) p[kv.Key] = kv.Value;
				string text;
				try
				{
					if (!api.TryGetValue(path.Substring(5), out var handler)) throw new Fail(404);
					Tick();
					var data = handler(new Req(this, p));
					text = Json(new { code = 0, message = "", data = data == null || data is string || data is ValueType ? new object() : data });
				}
				catch (Fail f) { status = f.Status; text = f.Body ?? Json(new { code = f.Status, message = "error" }); }
				catch (Exception e) { Console.Error.WriteLine(e); status = 500; text = Json(new { code = 500, message = e.Message }); }
				body = Encoding.UTF8.GetBytes(text);
			}
			else
			{
				// <bundleUrl>/<platform>/<name>: a known bundle name gives that bundle, anything else the manifest.
				var seg = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
				body = seg.Length > 0 && seg[0] == "bundles" ? (seg.Length > 1 && bundles.TryGetValue(seg[^1], out var b) ? b : manifest) : null;
				if (body == null) { status = 404; body = new byte[0]; }
			}
			var res = ctx.Response;
			res.StatusCode = status;
			res.Headers["Date"] = Clock().ToString("r");
			res.ContentType = "application/json";
			res.ContentLength64 = body.Length;
			res.OutputStream.Write(body);
			res.Close();
		}

		static Dictionary<string, string> Parse(string s, Func<string, string> decode)
		{
			var d = new Dictionary<string, string>();
			foreach (var part in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int i = part.IndexOf('=');
				d[decode(i < 0 ? part : part.Substring(0, i))] = i < 0 ? "" : decode(part.Substring(i + 1));
			}
			return d;
		}

		static string Json(object o) => JsonSerializer.Serialize(o, Opts);
		static long Now => Clock().ToUnixTimeSeconds();
		static long Today => Now / 86400;

		class Fail : Exception
		{
			public int Status; public string Body;
			public Fail(int status, string body = null) { Status = status; Body = body; }
		}

		// One request's parameters; U is the user named by session_key (400 when unknown).
		class Req
		{
			readonly Server s; readonly Dictionary<string, string> p; U u;
			public Req(Server s, Dictionary<string, string> p) { this.s = s; this.p = p; }
			public U U => u ??= s.Auth(S("session_key"));
			public string S(string k) => p.TryGetValue(k, out var v) ? v : "";
			// Doubles come in the device culture: ',' or '.' as decimal mark, maybe an exponent.
			public double D(string k) => double.TryParse(S(k).Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && double.IsFinite(d) ? d : 0;
			public long L(string k) => long.TryParse(S(k), out var l) ? l : (long)D(k);
			public int I(string k) => (int)L(k);
		}

		// ---- state ----
		class U
		{
			public int Id, Stage, Clan, Applied, LoginCount, ActCount, EventScore, EventRewardId, EventRank, QuestIds;
			public string Key, Name = "", SocialName = "", Platform = "", Progress, Invite;
			public Dictionary<int, string> Social = new Dictionary<int, string>();
			public bool Cheat, BlockChat, BlockPm, EventMember;
			public long Premium, Online, Crystals, Fragments, Potions, Medals, ClanRubies, ClanPoints, LoginTime, ActTime, DungeonUntil, QuestDay, WorldMessageTime;
			public SortedDictionary<int, int> Normal = new SortedDictionary<int, int>(), Portal = new SortedDictionary<int, int>();
			public List<Quest> Quests = new List<Quest>();
			public bool QuestChange;
			public List<Gift> Gifts = new List<Gift>();
			public int[] SiegeResult = { 0, 0, 0 };
			public int DungeonResultId; public double DungeonResult;
		}
		class Quest { public int id, type_id, reward_type, normal_reward, premium_reward, status; public double target_value, current_value; }
		class Gift { public int id, gift_type, currency, value; }
		class Donation { public int id, value, date, donation_type; public string name; }
		class Msg { public int id, type, clan, alliance, from_user_id, to_user_id, color_id, time; public string text, from_user_name, to_user_name, short_name; }
		class Clan
		{
			public int id, alliance_id, color_id, level = 1, building_id, pretender_min_stage, co_owner, owner;
			public string name = "", short_name = "", description = "", message = "";
			public bool is_open = true;
			public long total_rubies;
			public double points;
			public int[] skills = new int[9];
			public List<int> colors = new List<int> { 0 };
			public List<Donation> donations = new List<Donation>();
		}
		class Alliance { public int id, owner_id; public string name; }
		class Hit { public int user, clan, target; public double dmg; }
		class Dungeon { public int id; public long end; public Dictionary<int, double> dmg = new Dictionary<int, double>(); public Dictionary<int, int> count = new Dictionary<int, int>(); public Dictionary<int, long> next = new Dictionary<int, long>(); }

		readonly Dictionary<int, U> users = new Dictionary<int, U>();
		readonly Dictionary<string, U> sessions = new Dictionary<string, U>();
		readonly SortedDictionary<int, Clan> clans = new SortedDictionary<int, Clan>();
		readonly Dictionary<int, Alliance> alliances = new Dictionary<int, Alliance>();
		readonly List<(int alliance, int clan)> invites = new List<(int, int)>();
		readonly List<Msg> messages = new List<Msg>();
		readonly HashSet<string> transactions = new HashSet<string>();
		readonly Dictionary<int, Dungeon> dungeons = new Dictionary<int, Dungeon>();
		// Siege: joined building per clan, attacks, building owners and past owners (index = building id).
		const int Buildings = 6;
		int siegeId = 1, eventId = 1, clanIds, allianceIds, dungeonIds, giftIds;
		readonly Dictionary<int, int> joined = new Dictionary<int, int>();
		readonly List<Hit> hits = new List<Hit>();
		readonly int[] buildingOwner = new int[Buildings + 1];
		readonly List<int>[] history = Enumerable.Range(0, Buildings + 1).Select(i => new List<int>()).ToArray();

		U Auth(string key)
		{
			if (!sessions.TryGetValue(key, out var u)) throw new Fail(400);
			u.Online = Now;
			return u;
		}

		// Currency types as the client sends them (E_GiftCurrency): 0 crystals, 1 fragments, 2 potions, 4 event points (medals).
		static void Credit(U u, int type, double value)
		{
			long v = (long)value;
			if (type == 0) u.Crystals += v;
			else if (type == 1) u.Fragments += v;
			else if (type == 2) u.Potions += v;
			else if (type == 4) u.Medals += v;
		}

		void AddGift(U u, int currency, int value) => u.Gifts.Add(new Gift { id = ++giftIds, currency = currency, value = value });

		// ---- bundles: the engine stand-in's plain JSON format ----
		public const int Enemies = 20, Supporters = 10, Backgrounds = 5, Ids = 30;

		void MakeBundles()
		{
			var sets = new Dictionary<string, List<object>>();
			void Add(string bundle, string name, string type = "Sprite", string tag = null, params string[] components)
			{
				if (!sets.TryGetValue(bundle, out var list)) sets[bundle] = list = new List<object>();
				// The supporters are saved inactive: the game hides each copy, gives it its data, then shows it.
				list.Add(new { name, type, tag, components = type == "GameObject" ? components : null, active = bundle == "supporters" ? false : (bool?)null });
			}
			void Prefab(string bundle, string name, string tag, params string[] components) => Add(bundle, name, "GameObject", tag, components);
			void Sound(string name) => Add("sounds", name, "AudioClip");

			Prefab("prefabs", "Hero", null, "Hero");
			Prefab("prefabs", "Turret", null, "Turret");
			Prefab("prefabs", "Robot", "Robot", "Robot", "BoxCollider2D");
			Prefab("prefabs", "WeakPoint", "WeakPoint", "WeakPoint", "SpriteRenderer", "CircleCollider2D");
			for (int i = 0; i < Supporters; i++) Prefab("supporters", "Supporter_" + i, null, "Supporter");
			for (int i = 0; i < Enemies; i++) Prefab("enemies", "Enemy_" + i, null, "Enemy");
			for (int i = 0; i < Backgrounds; i++) Prefab("backgrounds", "Background_" + i, null, "Background");

			foreach (var prefix in new[] { "ArtifactIcon_", "ArtifactIcon2_", "SpecialArtifactIcon_", "SpecialArtifactIcon2_", "Border_", "BuildingIcon_", "SkinIcon_", "GiftIcon_",
				"Quest_item_icon_", "Quest_item_small_icon_", "SupporterIcon_", "PassiveSkillIcon_", "PassiveSkillMiniIcon_", "AchievementIcon_", "ActiveSkillIcon_",
				"ClanSkillIcon_", "StoreItemIcon_", "ItemIcon_" })
				for (int i = 0; i < Ids; i++) Add("ui", prefix + i);
			for (int i = 0; i < Ids; i++) Add("ui", "PassiveSkillMiniIcon_" + i + "_0");
			for (int i = 0; i < 25; i++) Add("ui", "daily_reward_icon_" + i / 5 + "_" + i % 5);
			foreach (var name in new[] { "HeroIcon", "PassiveSkillIconEvolve", "Map_English", "Map_Russian" }) Add("ui", name);
			for (int i = 0; i < Ids * 4; i++) Add("skins", "Skin_" + i / 4 + "_" + i % 4);
			for (char c = 'A'; c <= 'Z'; c++) { Add("event", "letter_icon_" + c); Add("event", "letter_small_icon_" + c); }
			foreach (var name in new[] { "crystals", "fragments", "timetravelpotion", "gainpoint", "eventpoint", "golds", "removeenemy", "totaldps", "goldmultipier",
				"skinhead", "skinbody", "skinweapon", "clanpoint", "forundo", "forhint" }) Add("event", "reward_icon_" + name);

			foreach (var name in new[] { "Click", "Sounds/Click", "Main", "Comics", "BuyArtifact", "HeroAttack_0", "HeroAttack_1_0", "HeroAttack_1_1", "WeakPointAttack",
				"ClickRobot", "ShowRobot", "BossShow", "BossDead", "BossFail", "Upgrade", "UnlockSupporterPassiveSkill", "Evolution", "AchievementOk", "TurretShow",
				"TurretHide", "GoldCollect", "CrystalsCollect", "FragmentsCollect", "OpenChest", "UseTimeTravel_0", "UseTimeTravel_1" }) Sound(name);
			for (int i = 0; i < 3; i++) { Sound("KillSupporter_" + i); Sound("CollectRobotBonus_" + i); }
			for (int i = 0; i < 8 * 3; i++) Sound("ActiveSkill_" + i / 3 + "_" + i % 3);
			for (int i = 0; i < 10; i++) Sound("Comics_" + i);
			for (int i = 0; i < Supporters; i++) { Sound("SupporterAttack_" + i); Sound("UnlockSupporter_" + i); }

			var entries = new List<object>();
			foreach (var kv in sets)
			{
				var bytes = Encoding.UTF8.GetBytes(Json(new { name = kv.Key, assets = kv.Value }));
				bundles[kv.Key] = bytes;
				entries.Add(new { name = kv.Key, hash = Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant(), dependencies = new string[0] });
			}
			manifest = Encoding.UTF8.GetBytes(Json(new { bundles = entries }));
		}
	}
}
