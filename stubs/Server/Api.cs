// Stand-in for the game's server: every endpoint NetworkController calls, path -> handler returning the reply's "data".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		static readonly object[] None = new object[0];
		static readonly int[] QuestTypes = { 16, 18, 11, 20 };
		// Login reward id i gives 10*i crystals, activity reward id i gives 5*i crystals after 5*i minutes of play.
		static readonly object[] LoginRewards = Enumerable.Range(1, 7).Select(i => (object)new { id = i, rewards = new[] { new { reward_type = 0, value = 10f * i } } }).ToArray();
		static readonly object[] ActivityRewards = Enumerable.Range(1, 4).Select(i => (object)new { id = i, reward_type = 0, value = 5f * i, condition = 300 * i }).ToArray();
		// What the game's data gives: crystals of a siege's winner and of the others, clan dungeon damage per event point,
		// the world-message price and the dearer one within that many seconds of the last, the goods of the paid products.
		static readonly long[] SiegeRewards = { 500, 100 };
		const int DungeonDamagePerMedal = 100000;
		const int WorldMessagePrice = 0, WorldMessagePrice2 = 5, WorldMessagePrice2Time = 60;
		static readonly Dictionary<string, (long crystals, long fragments)> Products = new Dictionary<string, (long, long)>
		{
			["starterPack"] = (300, 1500), ["crystals100"] = (100, 0), ["crystals500"] = (500, 0), ["crystals1000"] = (1000, 0),
			["crystals10000"] = (10000, 0), ["crystals50000"] = (50000, 0), ["crystals100000"] = (100000, 0)
		};

		// ---- reply shapes ----
		object UserJ(U u) => new { session_key = u.Key, user_id = u.Id, user_name = u.Name, user_social_name = u.SocialName };
		object MemberJ(U u) => new { id = u.Id, name = u.Name, total_rubies = u.ClanRubies, total_clan_points = u.ClanPoints, online_last_time = (int)u.Online, stage_high = u.Stage };
		object ShortJ(Clan c, double damage = 0) => new { c.id, c.name, c.level, c.color_id, c.alliance_id, damage };
		// rating: the clan's 1-based place in clans/getList, as the client reads it (list row "4. name", the page of a pretender's clan).
		object ClanJ(Clan c) => new
		{
			c.id, c.alliance_id, c.name, c.short_name, c.description, c.message, c.color_id, c.level, level_up_cost = 1000 * c.level,
			rating = clans.Keys.Count(id => id < c.id) + 1, members_count = Members(c).Count(), place_max = PlaceMax(c),
			owner = users.TryGetValue(c.owner, out var o) ? o.Name : "", c.is_open, c.total_rubies, c.building_id, c.pretender_min_stage, c.points, c.co_owner,
			skills = c.skills.Select((level, i) => new { id = i + 1, level })
		};
		object BuildingJ(int id) => new { id, hp = 1e6 * id, cost = 100 * id, owner_clan = ShortJ(Find(buildingOwner[id])) };
		object EventJ(U u) => new { event_id = eventId, league = 1, event_type = 0, is_member = u.EventMember, status = Status(EventStart, EventEnd), start_time = Time(EventStart), end_time = Time(EventEnd) };
		static object Scrolls(SortedDictionary<int, int> levels) => levels.Select(p => new { scroll_type = p.Key, scroll_level = p.Value });
		static object Board(object members, object help = null, double total = 0, object allyDamage = null, object clans = null) =>
			new { members, alliance_help = help ?? None, clan_damage = new { total_damage = total, alliance_damage = allyDamage ?? None }, clans = clans ?? None };
		static object Rows(IEnumerable<Hit> h, Func<Hit, int> key, Func<int, string> name) =>
			h.GroupBy(key).Select(g => new { id = g.Key, name = name(g.Key), damage = g.Sum(x => x.dmg), attack_count = g.Count() }).OrderByDescending(x => x.damage).ToArray();

		static int PlaceMax(Clan c) => 15 + 5 * c.level;
		static int Status(long start, long end) => Now < start ? 0 : Now < end ? 1 : 2;
		static bool IsObject(string s) { try { return JsonNode.Parse(s) is JsonObject; } catch { return false; } }
		static string Time(long unix) => DateTimeOffset.FromUnixTimeSeconds(unix).UtcDateTime.ToString("s");
		IEnumerable<U> Members(Clan c) => users.Values.Where(u => c.id > 0 && u.Clan == c.id);
		Clan Find(int id) => clans.TryGetValue(id, out var c) ? c : new Clan();
		string UserName(int id) => users.TryGetValue(id, out var u) ? u.Name : "";
		Clan Mine(U u) => clans.TryGetValue(u.Clan, out var c) ? c : throw new Fail(400);
		Alliance MyAlliance(U u) => alliances.TryGetValue(Find(u.Clan).alliance_id, out var a) ? a : throw new Fail(446);
		IEnumerable<Clan> AllianceClans(int id) => clans.Values.Where(c => id > 0 && c.alliance_id == id);

		// Clan rubies and points are checked before they are spent.
		static void Spend(Clan c, long rubies, double points = 0)
		{
			if (c.total_rubies < rubies || c.points < points) throw new Fail(400);
			c.total_rubies -= rubies; c.points -= points;
		}

		void DropAllianceIfEmpty(int id)
		{
			if (!AllianceClans(id).Any()) { alliances.Remove(id); invites.RemoveAll(i => i.alliance == id); }
		}

		void Leave(U u)
		{
			var c = Find(u.Clan);
			u.Clan = 0; u.ClanRubies = 0; u.ClanPoints = 0;
			if (c.co_owner == u.Id) c.co_owner = 0;
			if (c.owner != u.Id) return;
			var next = Members(c).OrderBy(m => m.Id != c.co_owner).FirstOrDefault();
			if (next != null) { c.owner = next.Id; if (c.co_owner == next.Id) c.co_owner = 0; }
			else Dismiss(c);
		}

		void Dismiss(Clan c)
		{
			foreach (var u in users.Values) { if (u.Clan == c.id) u.Clan = 0; if (u.Applied == c.id) u.Applied = 0; }
			clans.Remove(c.id);
			joined.Remove(c.id);
			invites.RemoveAll(i => i.clan == c.id);
			for (int b = 1; b <= Buildings; b++) if (buildingOwner[b] == c.id) buildingOwner[b] = 0;
			DropAllianceIfEmpty(c.alliance_id);
		}

		// Ends the event once its time is over (members get their rank to claim, the next event waits a day), then the siege the same way:
		// the clan with most damage on a building owns it, members get a result to claim, the next siege waits.
		void Tick()
		{
			if (Now >= EventEnd)
			{
				foreach (var u in users.Values.Where(u => u.EventMember)) { u.EventRewardId = eventId; u.EventRank = users.Values.Count(x => x.EventMember && x.EventScore > u.EventScore) + 1; }
				foreach (var u in users.Values) { u.EventMember = false; u.EventScore = 0; }
				eventId++;
				EventStart = Now + 86400;
				EventEnd = EventStart + 7 * 86400;
			}
			if (Now < SiegeEnd) return;
			foreach (var g in joined.GroupBy(j => j.Value))
			{
				int winner = g.Select(j => j.Key).OrderByDescending(id => hits.Where(h => h.target == id).Sum(h => h.dmg)).First();
				if (hits.Any(h => h.target == winner))
				{
					for (int b = 1; b <= Buildings; b++) if (buildingOwner[b] == winner) buildingOwner[b] = 0;
					Find(buildingOwner[g.Key]).building_id = 0;
					buildingOwner[g.Key] = winner;
					Find(winner).building_id = g.Key;
					history[g.Key].Insert(0, winner);
				}
				foreach (var j in g) foreach (var u in Members(Find(j.Key))) u.SiegeResult = new[] { siegeId, g.Key, j.Key == winner ? 0 : 1 };
			}
			siegeId++; joined.Clear(); hits.Clear();
			SiegeStart = Now + 600;
			SiegeEnd = SiegeStart + 3600;
		}

		object SiegeJ(U u)
		{
			var c = Find(u.Clan);
			if (c.id == 0) return new { id = 0, building = BuildingJ(0), alliance_siege = None };
			bool isJoin = joined.TryGetValue(c.id, out int b);
			int helps = hits.Count(h => h.user == u.Id && h.target != h.clan);
			var allies = joined.Where(j => j.Key != c.id && c.alliance_id > 0 && Find(j.Key).alliance_id == c.alliance_id)
				.Select(j => new { clan_id = j.Key, clan_name = Find(j.Key).name, building = BuildingJ(j.Value) }).ToArray();
			return new
			{
				id = siegeId, building = BuildingJ(b), remains_attack = Math.Max(0, 3 - hits.Count(h => h.user == u.Id && h.target == h.clan)), is_join = isJoin,
				status = Status(SiegeStart, SiegeEnd), start_time = (int)SiegeStart, end_time = (int)SiegeEnd, attack_next = 0,
				alliance_help_available = allies.Length > 0 && helps < 1, alliance_remains_attack = Math.Max(0, 1 - helps), alliance_siege = allies
			};
		}

		object SiegeBoard(Req r, bool clansOnly)
		{
			var c = Find(r.U.Clan);
			int b = r.I("building_id");
			var onBuilding = joined.Where(j => j.Value == b).Select(j => ShortJ(Find(j.Key), hits.Where(h => h.target == j.Key).Sum(h => h.dmg))).ToArray();
			if (clansOnly) return new { clans = onBuilding };
			var mine = hits.Where(h => h.target == c.id);
			return Board(Rows(mine.Where(h => h.clan == c.id), h => h.user, UserName),
				mine.Where(h => h.clan != c.id).GroupBy(h => h.clan).Select(g => new { clan_name = Find(g.Key).name, members = Rows(g, h => h.user, UserName) }).ToArray(),
				mine.Sum(h => h.dmg), Rows(mine.Where(h => h.clan != c.id), h => h.clan, id => Find(id).name), onBuilding);
		}

		object Attack(Req r, int target)
		{
			var c = Mine(r.U);
			if (r.I("siege_id") != siegeId || !joined.ContainsKey(target) || Status(SiegeStart, SiegeEnd) != 1) throw new Fail(425);
			if (hits.Count(h => h.user == r.U.Id && (target == c.id ? h.target == h.clan : h.target != h.clan)) >= (target == c.id ? 3 : 1)) throw new Fail(469);
			hits.Add(new Hit { user = r.U.Id, clan = c.id, target = target, dmg = r.D("damage") });
			return null;
		}

		// The clan dungeon runs a day; when it ends each member's damage waits as a result and a new one starts.
		Dungeon DungeonOf(Clan c)
		{
			if (dungeons.TryGetValue(c.id, out var d) && Now < d.end) return d;
			if (d != null)
				foreach (var kv in d.dmg) if (users.TryGetValue(kv.Key, out var u)) { u.DungeonResultId = d.id; u.DungeonResult = kv.Value; }
			return dungeons[c.id] = new Dungeon { id = ++dungeonIds, end = Now + 86400 };
		}

		object DungeonTime(Dungeon d, U u)
		{
			long next = d.next.GetValueOrDefault(u.Id);
			return new { attack_cooldown = (int)Math.Max(0, next - Now), attack_next = (int)next };
		}

		Quest NewQuest(U u, int type) => new Quest { id = ++u.QuestIds, type_id = type, target_value = 10, reward_type = 0, normal_reward = 10, premium_reward = 20 };

		void SetSocial(Req r, bool checkOthers)
		{
			int type = r.I("social_type");
			string token = r.S("social_token");
			if (checkOthers && users.Values.Any(x => x != r.U && x.Social.TryGetValue(type, out var t) && t == token)) throw new Fail(411);
			r.U.Social[type] = token;
		}

		Dictionary<string, Func<Req, object>> Routes()
		{
			var d = new Dictionary<string, Func<Req, object>>
			{
				// services
				["services/getAppVersion"] = r => new { version_android = AppVersion, version_ios = AppVersion },
				["services/getBundleSize"] = r =>
				{
					var sizes = bundles.Select(b => new { bundle = b.Key, size = (long)b.Value.Length }).ToArray();
					return new { size = new { android = sizes, ios = sizes } };
				},
				["services/getNews"] = r => new { news = "Welcome! The new event has begun." },
				["services/getTime"] = r => new { time = Time(Now) },

				// users, sessions, social links
				["users/create"] = r =>
				{
					var u = new U { Id = users.Count + 1, Key = Guid.NewGuid().ToString("N") };
					users[u.Id] = u; sessions[u.Key] = u;
					return UserJ(u);
				},
				["users/getSecret"] = r => { var u = r.U; return new { secret = (long)Random.Shared.Next(1, 1000000) }; },
				["users/getUserInfo"] = r => users.TryGetValue(r.I("user_id"), out var u) ? new { name = u.Name, highest_stage = u.Stage, block_pm = u.BlockPm, clan_name = Find(u.Clan).name } : throw new Fail(400),
				["users/get"] = r => new { name = r.U.Name, social_name = r.U.SocialName, is_cheat = r.U.Cheat, block_pm = r.U.BlockPm, last_premium_account_time = (int)r.U.Premium, last_time_update = (int)Now, block_chat = r.U.BlockChat },
				["users/setName"] = r => r.U.Name = r.S("name"),
				["users/setInfo"] = r => r.U.Platform = r.S("platform"),
				["users/setPmStatus"] = r => r.U.BlockPm = r.I("status") != 0,
				["users/setPremiumTime"] = r => r.U.Premium = DateTime.TryParse(r.S("premium_expired_time"), null, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out var t) ? new DateTimeOffset(t).ToUnixTimeSeconds() : 0,
				["users/unblockChat"] = r => r.U.BlockChat = false,
				["users/setHighStage"] = r => r.U.Stage = Math.Max(r.U.Stage, r.I("stage")),
				["users/setCheat"] = r => r.U.Cheat = true,
				["users/getCheat"] = r => new { is_cheat = r.U.Cheat },
				// An invite link carries user_<inviterId>: both get a crystal gift, once per invited user.
				["users/setInviteCode"] = r =>
				{
					var u = r.U;
					if (u.Invite != null) return null;
					u.Invite = r.S("invite_code");
					if (u.Invite.StartsWith("user_") && int.TryParse(u.Invite.Substring(5), out int id) && id != u.Id && users.TryGetValue(id, out var inviter))
					{ AddGift(u, 0, 50); AddGift(inviter, 0, 50); }
					return null;
				},
				["users/addSocial"] = r => { SetSocial(r, true); return null; },
				["users/setSocialToken"] = r => { SetSocial(r, false); return null; },
				["users/getBySocial"] = r =>
				{
					int type = r.I("social_type");
					var u = users.Values.FirstOrDefault(x => x.Social.TryGetValue(type, out var t) && t == r.S("social_token")) ?? throw new Fail(404);
					return UserJ(u);
				},

				// progress, currencies
				["users/setProgress"] = r => r.U.Progress = IsObject(r.S("progress")) ? r.S("progress") : throw new Fail(400),
				["users/getProgress"] = r => new { progress = JsonNode.Parse(r.U.Progress ?? "{}") },
				["users/getCurrency"] = r => new
				{
					crystals = r.U.Crystals, fragments = r.U.Fragments, potions = (int)r.U.Potions, medals = (int)r.U.Medals,
					scrolls = new { normal = Scrolls(r.U.Normal), portal = Scrolls(r.U.Portal) }
				},
				// The device's balances and artifact levels after it bought, upgraded or sold artifacts.
				["users/changeScrolls"] = r =>
				{
					var u = r.U;
					var c = JsonNode.Parse(r.S("currencies"));
					u.Crystals = (long)c["crystals"]; u.Fragments = (long)c["fragments"]; u.Potions = (long)c["potions"]; u.Medals = (long)c["medals"];
					var s = JsonNode.Parse(r.S("scrolls"));
					foreach (var (list, levels) in new[] { ("normal", u.Normal), ("portal", u.Portal) })
						foreach (var x in s[list].AsArray()) levels[(int)x["scroll_type"]] = (int)x["scroll_level"];
					return null;
				},
				["users/changeCurrency"] = r => { Credit(r.U, r.I("currency_type"), r.D("value")); return null; },
				["users/checkTimeTravel"] = r =>
				{
					r.U.Fragments += r.L("total_fragments");
					r.U.Potions = Math.Max(0, r.U.Potions - r.L("potions_amount"));
					return null;
				},
				["users/openPortalScroll"] = r => r.U.Portal.TryAdd(r.I("scroll_type"), 1),

				// daily login and activity rewards, quests, solo dungeon timer
				["users/getDailyLoginReward"] = r =>
				{
					if (r.U.LoginCount >= LoginRewards.Length && r.U.LoginTime / 86400 < Today) r.U.LoginCount = 0;
					return new { daily_login_rewards = LoginRewards, received_rewards_count = r.U.LoginCount, last_reward_time = (int)r.U.LoginTime };
				},
				["users/gotDailyLoginReward"] = r =>
				{
					Credit(r.U, 0, 10 * r.I("reward_index"));
					r.U.LoginCount++; r.U.LoginTime = Now;
					return null;
				},
				["users/getDailyActivityReward"] = r =>
				{
					if (r.U.ActTime / 86400 < Today) r.U.ActCount = 0;
					return new { activity_rewards = ActivityRewards, received_rewards_count = r.U.ActCount, last_received_time = (int)r.U.ActTime };
				},
				["users/gotDailyActivityReward"] = r =>
				{
					Credit(r.U, 0, 5 * r.I("reward_index"));
					r.U.ActCount++; r.U.ActTime = Now;
					return null;
				},
				["users/getDailyQuests"] = r =>
				{
					var u = r.U;
					if (u.QuestDay != Today)
					{
						u.QuestDay = Today; u.QuestChange = true;
						u.Quests = QuestTypes.Take(3).Select(t => NewQuest(u, t)).ToList();
					}
					return new { daily_quests = u.Quests, change_quest_available = u.QuestChange };
				},
				["users/changeDailyQuest"] = r =>
				{
					var u = r.U;
					int i = u.Quests.FindIndex(q => q.id == r.I("quest_id"));
					if (i < 0) throw new Fail(400);
					u.Quests[i] = NewQuest(u, QuestTypes.First(t => u.Quests.All(q => q.type_id != t)));
					u.QuestChange = false;
					return new { daily_quest = u.Quests[i] };
				},
				["users/updateDailyQuest"] = r =>
				{
					var q = r.U.Quests.Find(x => x.id == r.I("quest_id")) ?? throw new Fail(400);
					q.current_value = r.D("value");
					if (r.I("gotReward") == 1 && q.status != 1)
					{
						q.status = 1;
						Credit(r.U, q.reward_type, r.U.Premium > Now ? q.premium_reward : q.normal_reward);
					}
					return null;
				},
				["users/getDungeonTime"] = r => new { time = (int)Math.Max(0, r.U.DungeonUntil - Now) },
				["users/setDungeonTime"] = r => r.U.DungeonUntil = (Today + 1) * 86400,

				// store, chat, gifts
				["transactions/set"] = r =>
				{
					if (!transactions.Add(r.S("transaction_id"))) throw new Fail(462);
					if (Products.TryGetValue(r.S("product_id"), out var goods)) { r.U.Crystals += goods.crystals; r.U.Fragments += goods.fragments; }
					return null;
				},
				["messages/getList"] = r =>
				{
					var u = r.U;
					var c = Find(u.Clan);
					var list = messages.Where(m => m.id > r.I("last_message_id")).ToList();
					return new
					{
						all_chat = list.Where(m => m.type == 0).ToArray(),
						clan_chat = list.Where(m => m.type == 1 && c.id > 0 && m.clan == c.id).ToArray(),
						alliance_chat = list.Where(m => m.type == 3 && c.alliance_id > 0 && m.alliance == c.alliance_id).ToArray(),
						private_chat = list.Where(m => m.type == 2 && (m.to_user_id == u.Id || m.from_user_id == u.Id)).ToArray(),
						premium_chat = list.Where(m => m.type == 0 && users[m.from_user_id].Premium > m.time).ToArray(),
						is_vip_online = users.Values.Any(x => x != u && x.Premium > Now && x.Online > Now - 300),
						last_update_time = (int)Now, last_message_id = messages.Count
					};
				},
				["messages/send"] = r =>
				{
					var c = Find(r.U.Clan);
					// A world message costs a non-premium player the price, dearer soon after the last one.
					if (r.I("type") == 0 && r.U.Premium <= Now)
					{
						r.U.Crystals -= Now < r.U.WorldMessageTime + WorldMessagePrice2Time ? WorldMessagePrice2 : WorldMessagePrice;
						r.U.WorldMessageTime = Now;
					}
					int to = r.I("to_user_id");
					messages.Add(new Msg
					{
						id = messages.Count + 1, type = r.I("type"), clan = c.id, alliance = c.alliance_id, text = r.S("text"), from_user_id = r.U.Id, from_user_name = r.U.Name,
						to_user_id = to, to_user_name = UserName(to), short_name = c.short_name, color_id = c.color_id, time = (int)Now
					});
					return null;
				},
				["gifts/get"] = r => new { gifts = r.U.Gifts },
				["gifts/use"] = r =>
				{
					var g = r.U.Gifts.Find(x => x.id == r.I("gift_id")) ?? throw new Fail(400);
					r.U.Gifts.Remove(g);
					Credit(r.U, g.currency, g.value);
					return null;
				},

				// events: the current one runs from EventStart to EventEnd; members are ranked by score, their rank in the ended one waits to be claimed
				["events/get"] = r => new { events = new[] { EventJ(r.U) } },
				["events/getCurrent"] = r => EventJ(r.U),
				["events/join"] = r => r.U.EventMember = true,
				["events/setScore"] = r => r.U.EventScore = r.I("score"),
				["events/getRanks"] = r => new
				{
					members = users.Values.Where(u => u.EventMember).OrderByDescending(u => u.EventScore)
						.Select((u, i) => new { id = u.Id, name = u.Name, short_name = Find(u.Clan).short_name, score = u.EventScore, rank = i + 1 })
				},
				["events/getRewards"] = r =>
				{
					var u = r.U;
					if (u.EventRank == 0) return new { rewards = None };
					return new { rewards = new[] { new { event_id = u.EventRewardId, league = 1, rank = u.EventRank, rewards = new[] { new { reward_type = 0, value = 100f / u.EventRank } } } } };
				},
				["events/gotReward"] = r =>
				{
					var u = r.U;
					if (u.EventRank > 0) Credit(u, 0, 100.0 / u.EventRank);
					return u.EventRank = 0;
				},
				["events/getEventRewards"] = r => new { league_id = 1, event_rewards = None },

				// clans
				["clans/create"] = r =>
				{
					if (r.U.Clan != 0) throw new Fail(400);
					var name = r.S("name");
					var c = new Clan { id = ++clanIds, name = name, short_name = name.Substring(0, Math.Min(3, name.Length)).ToUpperInvariant(), description = r.S("description"), owner = r.U.Id };
					clans[c.id] = c;
					r.U.Clan = c.id; r.U.Applied = 0;
					return null;
				},
				["clans/get"] = r => new { clan = ClanJ(clans.TryGetValue(r.I("clan_id"), out var c) ? c : throw new Fail(400)) },
				["clans/getList"] = r =>
				{
					int count = r.I("count");
					var list = clans.Values.Skip(Math.Max(0, r.I("start"))).Take(count > 0 ? count : int.MaxValue).Select(ClanJ).ToArray();
					return new { clans = list, total_count = clans.Count };
				},
				["clans/members/getClan"] = r =>
				{
					var c = Find(r.U.Clan);
					return new { clan = ClanJ(c), is_owner = c.id > 0 && c.owner == r.U.Id, is_co_owner = c.id > 0 && c.co_owner == r.U.Id };
				},
				["clans/members/getList"] = r => new { members = Members(Find(r.U.Clan)).Select(MemberJ) },
				["clans/members/addRubies"] = r =>
				{
					var c = Mine(r.U);
					long n = r.L("count");
					c.total_rubies += n; r.U.ClanRubies += n; r.U.Crystals -= n;
					c.donations.Add(new Donation { id = r.U.Id, name = r.U.Name, value = (int)n, date = (int)Now });
					return null;
				},
				["clans/members/getClanGift"] = r => new { clan_gift_type = 0 },
				["clans/members/gotClanGift"] = r => null,
				["clans/members/exit"] = r => { Mine(r.U); Leave(r.U); return null; },
				["clans/owner/members/kick"] = r =>
				{
					var c = Mine(r.U);
					if (users.TryGetValue(r.I("user_id"), out var m) && m.Clan == c.id && m.Id != c.owner) Leave(m);
					return null;
				},
				["clans/owner/change"] = r =>
				{
					var c = Mine(r.U);
					if (!users.TryGetValue(r.I("user_id"), out var m) || m.Clan != c.id) throw new Fail(400);
					c.owner = m.Id;
					if (c.co_owner == m.Id) c.co_owner = 0;
					return null;
				},
				["clans/owner/setCoOwner"] = r => Mine(r.U).co_owner = r.I("user_id"),
				["clans/owner/cancelCoOwner"] = r => Mine(r.U).co_owner = 0,
				["clans/owner/dismiss"] = r => { Dismiss(Mine(r.U)); return null; },
				["clans/owner/levelUp"] = r =>
				{
					var c = Mine(r.U);
					Spend(c, 1000 * c.level);
					return ++c.level;
				},
				["clans/owner/setOpen"] = r => Mine(r.U).is_open = r.I("is_open") != 0,
				["clans/owner/setDescription"] = r => Mine(r.U).description = r.S("description"),
				["clans/owner/setMessage"] = r => Mine(r.U).message = r.S("message"),
				["clans/owner/setShortName"] = r => Mine(r.U).short_name = r.S("short_name"),
				["clans/owner/setMinHighestStage"] = r => Mine(r.U).pretender_min_stage = r.I("pretender_min_stage"),
				["clans/owner/getColorList"] = r => new { color_ids = Mine(r.U).colors, cost = 100 },
				["clans/owner/buyColor"] = r =>
				{
					var c = Mine(r.U);
					if (!c.colors.Contains(r.I("color_id"))) { Spend(c, 100); c.colors.Add(r.I("color_id")); }
					return null;
				},
				["clans/owner/setColor"] = r => Mine(r.U).colors.Contains(r.I("color_id")) ? Mine(r.U).color_id = r.I("color_id") : throw new Fail(400),
				["clans/owner/skill/list"] = r => new { skills = Mine(r.U).skills.Select((level, i) => new { id = i + 1, level, level_max = 10, cost = new { rubies = 100, clan_points = 10 } }) },
				["clans/owner/skill/upgrade"] = r =>
				{
					var c = Mine(r.U);
					int i = r.I("skill_id") - 1;
					if (i < 0 || i >= c.skills.Length || c.skills[i] >= 10) throw new Fail(400);
					Spend(c, 100 * (c.skills[i] + 1), 10 * (c.skills[i] + 1));
					return ++c.skills[i];
				},
				// An open clan takes applications; each waits for the owner or co-owner (the client only lets pretenders apply to open clans).
				["clans/pretenders/create"] = r =>
				{
					var c = clans.TryGetValue(r.I("clan_id"), out var x) && r.U.Clan == 0 ? x : throw new Fail(400);
					r.U.Applied = c.is_open ? c.id : throw new Fail(400);
					return null;
				},
				["clans/pretenders/get"] = r => ClanJ(Find(r.U.Applied)),
				["clans/pretenders/cancel"] = r => r.U.Applied = 0,
				["clans/owner/pretenders/getList"] = r => new { pretenders = users.Values.Where(u => u.Applied == Mine(r.U).id).Select(MemberJ) },
				["clans/owner/pretenders/accept"] = r =>
				{
					var c = Mine(r.U);
					if (!users.TryGetValue(r.I("user_id"), out var m) || m.Applied != c.id || m.Clan != 0) throw new Fail(400);
					m.Clan = c.id; m.Applied = 0;
					return null;
				},
				["clans/owner/pretenders/cancel"] = r =>
				{
					if (users.TryGetValue(r.I("user_id"), out var m) && m.Applied == Mine(r.U).id) m.Applied = 0;
					return null;
				},
				["clans/owner/getDonationsList"] = r => new { rubies = Mine(r.U).donations.Where(x => x.donation_type < 2), clan_points = Mine(r.U).donations.Where(x => x.donation_type == 2) },
				["clans/owner/members/getDonationsList"] = r => new
				{
					rubies = Mine(r.U).donations.Where(x => x.id == r.I("user_id") && x.donation_type < 2),
					clan_points = Mine(r.U).donations.Where(x => x.id == r.I("user_id") && x.donation_type == 2)
				},

				// alliances and invites
				["clans/alliance/create"] = r =>
				{
					var c = Mine(r.U);
					if (c.alliance_id != 0) throw new Fail(400);
					// The clan pays the client's allianceCreatePrice in rubies.
					Spend(c, 1000);
					var a = new Alliance { id = ++allianceIds, name = r.S("name"), owner_id = r.U.Id };
					alliances[a.id] = a;
					return c.alliance_id = a.id;
				},
				["clans/alliance/getCurrent"] = r =>
				{
					var a = MyAlliance(r.U);
					return new { a.id, a.name, a.owner_id, members = AllianceClans(a.id).Select(c => new { c.id, c.name, c.level, members_count = Members(c).Count(), place_max = PlaceMax(c) }) };
				},
				["clans/alliance/owner/sendInvite"] = r =>
				{
					var a = MyAlliance(r.U);
					int clan = r.I("clan_id");
					if (!clans.ContainsKey(clan)) throw new Fail(400);
					if (!invites.Contains((a.id, clan))) invites.Add((a.id, clan));
					return null;
				},
				["clans/alliance/owner/cancelInvite"] = r => invites.Remove((MyAlliance(r.U).id, r.I("clan_id"))),
				["clans/alliance/owner/getSentInvites"] = r => new { invites = invites.Where(i => i.alliance == MyAlliance(r.U).id).Select(i => new { id = i.clan, Find(i.clan).name }) },
				["clans/alliance/getInvites"] = r => new
				{
					invites = invites.Where(i => i.clan == Mine(r.U).id && alliances.ContainsKey(i.alliance)).Select(i =>
					{
						var a = alliances[i.alliance];
						var owner = Find(users.TryGetValue(a.owner_id, out var o) ? o.Clan : 0);
						return new { a.id, a.name, owner = new { owner.id, owner.name } };
					})
				},
				["clans/alliance/accept"] = r =>
				{
					var c = Mine(r.U);
					int id = r.I("alliance_id");
					// The member clans' levels add up to at most the client's allianceMembersCount (5).
					if (c.alliance_id != 0 || !invites.Contains((id, c.id)) || AllianceClans(id).Sum(x => x.level) + c.level > 5) throw new Fail(400);
					c.alliance_id = id;
					invites.RemoveAll(i => i.clan == c.id);
					return null;
				},
				["clans/alliance/reject"] = r => invites.Remove((r.I("alliance_id"), Mine(r.U).id)),
				["clans/alliance/owner/kick"] = r =>
				{
					var a = MyAlliance(r.U);
					var c = Find(r.I("clan_id"));
					if (c.alliance_id == a.id) c.alliance_id = 0;
					DropAllianceIfEmpty(a.id);
					return null;
				},
				["clans/alliance/leave"] = r =>
				{
					var a = MyAlliance(r.U);
					Mine(r.U).alliance_id = 0;
					var first = AllianceClans(a.id).FirstOrDefault();
					if (first != null && a.owner_id == r.U.Id) a.owner_id = first.owner;
					DropAllianceIfEmpty(a.id);
					return null;
				},
				["clans/alliance/owner/dismiss"] = r =>
				{
					var a = MyAlliance(r.U);
					foreach (var c in AllianceClans(a.id).ToList()) c.alliance_id = 0;
					DropAllianceIfEmpty(a.id);
					return null;
				},
				["clans/alliance/attack"] = r => Attack(r, Find(r.I("clan_id")).alliance_id == MyAlliance(r.U).id ? r.I("clan_id") : throw new Fail(425)),

				// buildings and sieges
				["clans/buildings/getList"] = r => new { buildings = Enumerable.Range(1, Buildings).Select(BuildingJ) },
				["clans/buildings/get"] = r =>
				{
					int b = Math.Clamp(r.I("building_id"), 0, Buildings);
					return new { building = BuildingJ(b), join_clans = joined.Where(j => j.Value == b).Select(j => ShortJ(Find(j.Key))), history_clans = history[b].Select(id => ShortJ(Find(id))) };
				},
				["clans/owner/siege/join"] = r =>
				{
					var c = Mine(r.U);
					int b = r.I("building_id");
					if (r.I("siege_id") != siegeId || b < 1 || b > Buildings || joined.ContainsKey(c.id) || Status(SiegeStart, SiegeEnd) != 0) throw new Fail(400);
					Spend(c, 100 * b);
					joined[c.id] = b;
					c.donations.Add(new Donation { id = r.U.Id, name = r.U.Name, value = 100 * b, date = (int)Now, donation_type = 1 });
					return null;
				},
				["clans/members/siege/getCurrent"] = r => new { siege = SiegeJ(r.U) },
				["clans/members/siege/getLeaderboard"] = r => SiegeBoard(r, false),
				["clans/members/siege/getBuildingLeaderboard"] = r => SiegeBoard(r, true),
				["clans/members/siege/attack"] = r => Attack(r, Mine(r.U).id),
				["clans/members/siege/getResult"] = r => new { siege_id = r.U.SiegeResult[0], building_id = r.U.SiegeResult[1], reward_type = r.U.SiegeResult[2] },
				["clans/members/siege/gotReward"] = r =>
				{
					if (r.U.SiegeResult[0] != 0) Credit(r.U, 0, SiegeRewards[r.U.SiegeResult[2]]);
					return r.U.SiegeResult = new[] { 0, 0, 0 };
				},

				// clan dungeon
				["clans/members/dungeon/getCurrent"] = r =>
				{
					var d = DungeonOf(Mine(r.U));
					double total = d.dmg.Values.Sum();
					long next = d.next.GetValueOrDefault(r.U.Id);
					return new
					{
						clan_dungeon_id = d.id, damage_for_drop = 1e6f, drop_available = total >= 1e6, damage = (float)total, attack_remaining = Math.Max(0, 3 - d.count.GetValueOrDefault(r.U.Id)),
						attack_cooldown = (int)Math.Max(0, next - Now), attack_next = (int)next, start_time = 0, end_time = (int)d.end
					};
				},
				["clans/members/dungeon/timeReduce"] = r =>
				{
					var d = DungeonOf(Mine(r.U));
					d.next[r.U.Id] = Now - 1;
					return DungeonTime(d, r.U);
				},
				["clans/members/dungeon/attack"] = r =>
				{
					var c = Mine(r.U);
					var d = DungeonOf(c);
					d.dmg[r.U.Id] = d.dmg.GetValueOrDefault(r.U.Id) + r.D("damage");
					d.count[r.U.Id] = d.count.GetValueOrDefault(r.U.Id) + 1;
					// Longer than the client's clanDungeonAttackTimeLimit (3600 s), so an ad may cut it.
					d.next[r.U.Id] = Now + 4 * 3600;
					// Each clan dungeon attack earns the clan and the member 10 clan points.
					c.points += 10; r.U.ClanPoints += 10;
					c.donations.Add(new Donation { id = r.U.Id, name = r.U.Name, value = 10, date = (int)Now, donation_type = 2 });
					return null;
				},
				["clans/members/dungeon/getLeaderboard"] = r =>
				{
					var d = DungeonOf(Mine(r.U));
					return Board(d.dmg.OrderByDescending(kv => kv.Value).Select(kv => new { id = kv.Key, name = UserName(kv.Key), damage = kv.Value, attack_count = d.count.GetValueOrDefault(kv.Key) }).ToArray());
				},
				["clans/members/dungeon/getResult"] = r => new { result = new { clan_dungeon_id = r.U.DungeonResultId, damage = (float)r.U.DungeonResult } },
				["clans/members/dungeon/gotReward"] = r =>
				{
					if (r.U.DungeonResultId != 0) Credit(r.U, 4, (int)r.U.DungeonResult / DungeonDamagePerMedal);
					r.U.DungeonResultId = 0;
					return r.U.DungeonResult = 0;
				},
			};
			// Endpoints the client never calls: a plain success (an empty friends list for getSocialFriends).
			foreach (var path in new[] { "users/getSocialFriends", "users/addInviteFriend", "users/updateCurrencies",
				"users/getDailyRewardTime", "users/setDailyRewardTime" })
				d[path] = r => new { friends = None };
			// Clan owner actions are refused (403) to plain members; handing over the clan or dismissing it, also to the co-owner.
			// Every member reads the skill list.
			var ownerOnly = new[] { "clans/owner/change", "clans/owner/setCoOwner", "clans/owner/cancelCoOwner", "clans/owner/dismiss" };
			foreach (var path in d.Keys.Where(k => k.StartsWith("clans/owner/") && k != "clans/owner/skill/list").ToList())
			{
				var h = d[path];
				d[path] = r => Find(r.U.Clan).owner == r.U.Id || Find(r.U.Clan).co_owner == r.U.Id && !ownerOnly.Contains(path) ? h(r) : throw new Fail(403);
			}
			return d;
		}
	}
}
