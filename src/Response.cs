/*
 * Declares, as classes nested in Response, the serializable shapes of server replies and their
 * payloads. Each nested class whose name ends in Body derives from Body, so it carries a numeric
 * code and a message, and adds one field named data that holds the typed payload. Some payloads
 * add one more wrapper level, as ClanInfo holding clan or ClanDungeonResult holding result, so
 * readers must step through it. Many shapes are shared: Building, ClanShort, ClanMember,
 * ClanMemberShort and RewardInfo each appear inside several replies. The only behaviour is a
 * handful of ToString overrides that format selected fields on one line.
 */
using UnityEngine;

public class Response
{
	/* BASE */
	[System.Serializable]
	public class Body
	{
		/// <summary>
		/// Inherited by every *Body class and also by MessagesData. Nothing in this class reads or
		/// checks code or message.
		/// </summary>
		public int code;
		public string message;
	}
	
	[System.Serializable]
	public class UserCodeBody : Response.Body
	{
		public Response.UserCode data;
	}
	
	[System.Serializable]
	public class UserCode
	{
		/// <summary>
		/// Held as a long, wider than the int ids such as User.user_id.
		/// </summary>
		public long secret;
	}
	
	[System.Serializable]
	public class UserBody : Response.Body
	{
		public Response.User data;
	}
	
	[System.Serializable]
	public class User
	{
		public string session_key;
		public int user_id;
		public string user_name;
		public string user_social_name;
	}
	
	[System.Serializable]
	public class UserDataBody : Response.Body
	{
		public Response.UserData data;
	}
	
	[System.Serializable]
	public class UserData
	{
		/* MAIN*/
		public string 	name;
		public string	social_name;
		
		/// <summary>
		/// The same flag also arrives on its own in CheatData, the payload of CheatBody.
		/// </summary>
		public bool is_cheat;
		public bool block_pm;
		public int last_premium_account_time;
		public int last_time_update;
		public bool block_chat;
	}

	[System.Serializable]
	public class UserInfoBody : Response.Body
	{
		public Response.UserInfo data;
	}
	
	[System.Serializable]
	public class UserInfo
	{
		/* MAIN*/
		public string 	name;
		public int		highest_stage;
		public bool		block_pm;
		public string	clan_name;
		/// <summary>
		/// crystals is a long here and in UserCurrencies, so both carry the same range of values.
		/// </summary>
		public long		crystals;
		public int		timeTravelCount;
		public int		killedEnemy;
		public int		killedBoss;
		public int		dungeonCount;
		public int       skin_id_head;
		public int       skin_id_body;
		public int       skin_id_weapon;
        public float max_dps;
    }

	[System.Serializable]
	public class EventTimeBody : Response.Body
	{
		public Response.EventTime data;
	}

	[System.Serializable]
	public class EventTime
	{
		/// <summary>
		/// An int here, while Time.time is a string and Event start and end times are strings too.
		/// </summary>
		public int time;		
	}

	/* END BASE */
	[System.Serializable]
	public class Artifact
	{
		public int level;		
		/// <summary>
		/// For level 5 this gives "[Artifact] level:5".
		/// </summary>
		public override string ToString()
        {
            return string.Format("[Artifact] level:{0}", level);
        }

	}

	[System.Serializable]
	public class FriendsBody : Response.Body
	{
		public Response.SocialFriendsData data;
	}

	[System.Serializable]
	public class SocialFriendsData
	{
		public Response.Friend[] friends;	
	}

	[System.Serializable]
	public class Friend
	{		
		/// <summary>
		/// Friend ids are long, unlike the int ids used for users, clans and members elsewhere in
		/// this class.
		/// </summary>
		public long id;
		public string name;
		public string avatar;		
	}

	[System.Serializable]
	public class EventRewardsBody : Response.Body
	{
		public Response.EventRewards data;
	}

	[System.Serializable]
	public class EventRewards
	{
		public int league_id;
		/// <summary>
		/// Each EventReward pairs a rank_min and rank_max with a RewardInfo array, the same reward
		/// shape used by Reward and DailyLoginReward.
		/// </summary>
		public Response.EventReward[] event_rewards;		
	}

	[System.Serializable]
	public class EventReward
	{		
		public int id;
		public int rank_min;
		public int rank_max;	
		public Response.RewardInfo[] rewards;
	}

	[System.Serializable]
	public class EventsBody : Response.Body
	{
		public Response.EventsData data;
	}

	[System.Serializable]
	public class EventsData
	{
		public Response.Event[] events;	
	}

	[System.Serializable]
	public class EventBody : Response.Body
	{
		public Response.Event data;
	}

	[System.Serializable]
	public class Event
	{		
		public int event_id;
		public int league;
		/// <summary>
		/// event_type and status are enum-typed, unlike the plain int type fields of DailyQuest or
		/// RewardInfo.
		/// </summary>
		public E_EventType event_type;
		public bool is_member;
		public E_EventStatus status;
		/// <summary>
		/// Event times are strings, while Siege and ClanDungeon hold their times as int.
		/// </summary>
		public string start_time;
		public string end_time;
	}



	[System.Serializable]
	public class RanksBody : Response.Body
	{
		public Response.RanksData data;
	}

	[System.Serializable]
	public class RanksData
	{
		public Response.Member[] members;	
	}

	[System.Serializable]
	public class Member
	{		
		public int id;
		public string name;
		public string short_name;
		public int score;
		public int rank;
	}

	[System.Serializable]
	public class RewardsBody : Response.Body
	{
		public Response.RewardsData data;
	}

	[System.Serializable]
	public class RewardsData
	{
		public Response.Reward[] rewards;	
	}

	[System.Serializable]
	public class Reward
	{		
		public int event_id;
		public int league;
		public int rank;
		/// <summary>
		/// Reward repeats event_id and league from Event, with the rank reached and the RewardInfo
		/// entries granted for it.
		/// </summary>
		public Response.RewardInfo[] rewards;
	}

	[System.Serializable]
	public class GiftsBody : Response.Body
	{
		public Response.GiftsData data;
	}

	[System.Serializable]
	public class GiftsData
	{
		public Response.Gift[] gifts;	
	}

	[System.Serializable]
	public class Gift
	{		
		public int id;
		/// <summary>
		/// gift_type and currency are enum-typed, whereas
		/// ClansMembersGetClanGiftData.clan_gift_type is a plain int.
		/// </summary>
		public E_GiftType gift_type;
		public E_GiftCurrency currency;		
		public int value;
	}

	/* VERSION */
	[System.Serializable]
	public class VersionBody : Response.Body
	{
		public Response.Version data;
	}
	
	[System.Serializable]
	public class Version {
		public string version_android;
		public string version_ios;
	}

	/* BUNDLE_SIZE */
	[System.Serializable]
	public class BundleSizeBody : Response.Body
	{
		/// <summary>
		/// Sizes sit three levels below the body: for a BundleSizeBody b, the first Android entry's
		/// byte count is b.data.size.android[0].size.
		/// </summary>
		public Response.BundleSizeSize data;
	}
	
	[System.Serializable]
	public class BundleSizeSize {
		public Response.BundleSizes size;
	}
	
	[System.Serializable]
	public class BundleSizes {
		public Response.Size[] android;
		public Response.Size[] ios;
	}

	[System.Serializable]
	public class Size {
		public string bundle;
		/// <summary>
		/// Paired with the bundle name in the same entry, so looking a size up means searching the
		/// platform array for that name.
		/// </summary>
		public long size;
	}

	/* TIME */
	[System.Serializable]
	public class TimeBody : Response.Body
	{
		public Response.Time data;
	}
	
	[System.Serializable]
	public class Time {
		/// <summary>
		/// Held as a string, so any conversion to a number or date is left to the code that reads
		/// it.
		/// </summary>
		public string time;
	}

	/* NEWS */
	[System.Serializable]
	public class NewsBody : Response.Body
	{
		public Response.News data;
	}
	
	[System.Serializable]
	public class News
	{
		public string news;
	}

	/* CHEAT */
	[System.Serializable]
	public class CheatBody : Response.Body
	{
		public Response.CheatData data;
	}

	[System.Serializable]
	public class CheatData
	{
		public bool is_cheat;	
	}

	/* PROGRESS */
	[System.Serializable]
	public class ProgressBody : Response.Body
	{
		public Response.ProgressProgress data;
	}

	[System.Serializable]
	public class ProgressProgress
	{
		/// <summary>
		/// Uses the type Progress declared outside Response, since Response has no nested class of
		/// that name.
		/// </summary>
		public Progress progress;	
	}


	/* MESSAGES */
	[System.Serializable]
	public class MessagesBody : Response.Body
	{
		public Response.MessagesData data;
	}

	/// <summary>
	/// MessagesData derives from Body as well, so the payload carries its own code and message
	/// beside those of the outer MessagesBody.
	/// </summary>
	[System.Serializable]
	public class MessagesData : Response.Body
	{
		/// <summary>
		/// Five separate arrays, one per chat channel, all of the same Message shape.
		/// </summary>
		public Response.Message[] all_chat;
		public Response.Message[] clan_chat;
		public Response.Message[] alliance_chat;
		public Response.Message[] private_chat;
		public Response.Message[] premium_chat;
		public bool is_vip_online;
		public int last_update_time;
		public int last_message_id;
	}

	[System.Serializable]
	public class Message
	{
		public string text;
		public int from_user_id;
		public string from_user_name;
		public int to_user_id;
		public string to_user_name;
		public string short_name;
		public int color_id;
		public int time;
		public override string ToString()
        {
            // Prints every field except short_name, with text placed last.
            return string.Format("[Message] from_user_id: {0}, from_user_name: {1}, to_user_id: {2}, to_name: {3}, color_id: {4}, time: {5} text: {6}",
            from_user_id, from_user_name, to_user_id, to_user_name, color_id, time, text);
        }
	}

	/* CLANS */
	[System.Serializable]
	public class ClansBody : Response.Body
	{
		/// <summary>
		/// ClansBody puts a Clan straight into data, while ClanInfoBody wraps it in ClanInfo.clan
		/// and ClansMembersGetClanData adds owner flags next to it.
		/// </summary>
		public Response.Clan	data;
	}

	[System.Serializable]
	public class ClanInfoBody : Response.Body
	{
		public Response.ClanInfo	data;
	}

	[System.Serializable]
	public class ClanInfo
	{
		public Response.Clan	clan;
	}

	[System.Serializable]
	public class ClansListBody : Response.Body
	{
		public Response.ClansListData	data;
	}

	[System.Serializable]
	public class ClansListData
	{
		/// <summary>
		/// total_count is a separate field from the clans array, so it is not taken from
		/// clans.Length.
		/// </summary>
		public Response.Clan[]	clans;
		public int	total_count;
	}

	[System.Serializable]
	public class Clan
	{
		public int	id;
		public int	alliance_id;
		public string 	name;
		public string 	short_name;
		public string 	description;
		public string 	message;
		public int	color_id;
		public int	level;
		public int	level_up_cost;
		public int	rating;
		public int	members_count;
		public int	place_max;
		public string	owner;
		public bool	is_open;
		public long	total_rubies;
		public int	building_id;
		public int pretender_min_stage;
		public double points;
		public int co_owner;
		/// <summary>
		/// Each ClanSkill holds only id and level; the fuller Skill shape with level_max and cost
		/// comes in ClanSkills.
		/// </summary>
		public Response.ClanSkill[] skills;

		public override string ToString()
		{
			// Omits alliance_id, short_name, pretender_min_stage, co_owner and skills, and prints
			// points under the label damage.
			return string.Format("[Clan] id: {0}, name: {1}, description: {2}, message: {3}, color_id: {4}, level: {5}, level_up_cost: {6}, rating: {7}, members_count: {8}, place_max: {9}, owner: {10}, is_open: {11}, total_rubies: {12}, building_id: {13}, damage: {14}", 
			                     id, name, description, message, color_id, level, level_up_cost, rating, members_count, place_max, owner, is_open, total_rubies, building_id, points);
		}
	}

	[System.Serializable]
	public class ClanSkill
	{
		public int	id;
		public int	level;
	}

	[System.Serializable]
	public class ClanShort
	{
		public int 	id;
		public string 	name;
		public int	level;
		public int	color_id;
		public int alliance_id;
		/// <summary>
		/// A reduced Clan with a damage total, reused for building owners, building join and
		/// history lists, and leaderboards.
		/// </summary>
		public double damage;

		public override string ToString()
		{
			// For id 7 and name "A", color_id 2 and damage 1.5 this gives "[Clan] id: 7, name: A,
			// color_id: 2, damage: 1.5".
			return string.Format("[Clan] id: {0}, name: {1}, color_id: {2}, damage: {3}", 
			                     id, name, color_id, damage);
		}
	}

	[System.Serializable]
	public class ClansColorListBody : Response.Body
	{
		public Response.ClansColorListData	data;
	}

	[System.Serializable]
	public class ClansColorListData
	{
		public int[] color_ids;
		public int cost;
	}

	[System.Serializable]
	public class ClansMembersGetClanBody : Response.Body
	{
		public Response.ClansMembersGetClanData	data;
	}

	[System.Serializable]
	public class ClansMembersGetClanData
	{
		public Response.Clan	clan;
		/// <summary>
		/// Both flags arrive with the clan, so one reply says whether the user owns or co-owns it.
		/// </summary>
		public bool is_owner;
		public bool is_co_owner;
	}

	[System.Serializable]
	public class ClanMemberListBody : Response.Body
	{
		public Response.ClanMemberListData data;
	}

	[System.Serializable]
	public class ClanMemberListData
	{
		public Response.ClanMember[] members;
	}

	[System.Serializable]
	public class ClanMember
	{
		public int id;
		public string name;
		public long total_rubies;
		public long total_clan_points;
		public int online_last_time;
		public int stage_high;
		public override string ToString()
		{
			// total_clan_points is not among the printed fields.
			return string.Format("[ClanMember] id: {0}, name: {1}, total_rubies: {2}, online_last_time: {3}, stage_high: {4}", 
			                     id, name, total_rubies, online_last_time, stage_high);
		}
	}

	[System.Serializable]
	public class ClanMemberShort
	{
		public int id;
		public string name;
		public double damage;
		public int attack_count;
		public override string ToString()
		{
			// attack_count is not printed.
			return string.Format("[ClanMemberShort] id: {0}, name: {1}, damage: {2}", id, name, damage);
		}
	}

	[System.Serializable]
	public class ClansMembersGetClanGiftBody : Response.Body
	{
		public Response.ClansMembersGetClanGiftData data;
	}
	
	[System.Serializable]
	public class ClansMembersGetClanGiftData
	{
		public int	clan_gift_type;
	}

	[System.Serializable]
	public class ClansPretendersListBody : Response.Body
	{
		public Response.ClansPretendersListData data;
	}

	[System.Serializable]
	public class ClansPretendersListData
	{
		/// <summary>
		/// Pretenders reuse the full ClanMember shape, including total_rubies and stage_high.
		/// </summary>
		public Response.ClanMember[] pretenders;
	}

	[System.Serializable]
	public class ClansBuildingsListBody : Response.Body
	{
		public Response.ClansBuildingsListData data;
	}

	[System.Serializable]
	public class ClansBuildingsListData
	{
		public Response.Building[] buildings;
	}

	[System.Serializable]
	public class Building
	{
		public int id;		// ИД постройки
		public double hp;		// HP по модулю (передавать как есть)
		public int cost;	// Стоимость улучшеня (передавать как есть)
		/// <summary>
		/// A nested ClanShort. When it is null, string.Format in ToString prints it as an empty
		/// string.
		/// </summary>
		public Response.ClanShort owner_clan;

		public override string ToString()
		{
			// The owner_clan part is formatted by ClanShort.ToString, so the line includes the
			// nested "[Clan] ..." text.
			return string.Format("[Building] id: {0}, hp: {1}, cost: {2}, owner_clan: {3}", 
			                     id, hp, cost, owner_clan);
		}
	}

	[System.Serializable]
	public class ClansBuildingsBody : Response.Body
	{
		public Response.ClansBuildingsData data;
	}

	[System.Serializable]
	public class ClansBuildingsData
	{
		public Response.Building building;

		public Response.ClanShort[] join_clans;

		public Response.ClanShort[] history_clans;

		public override string ToString()
		{
			// Prints building through Building.ToString, but only the lengths of the two arrays,
			// or "null" when an array is missing.
			return string.Format("[ClansBuildingData] building: {0}, join_clans: {1}, history_clans: {2}", 
			                     building, join_clans != null ? join_clans.Length.ToString() : "null", history_clans != null ? history_clans.Length.ToString() : "null");
        }
	}

	[System.Serializable]
	public class SiegeBody : Response.Body
	{
		public Response.SiegeData data;
	}

	[System.Serializable]
	public class SiegeData
	{
		public Response.Siege siege;
	}

	[System.Serializable]
	public class Siege
	{
		public int id;
		/// <summary>
		/// The same Building shape as in building lists, so hp and cost keep their meaning here.
		/// </summary>
		public Response.Building building;
		public int remains_attack;
		public bool is_join;
		public E_SiegeStatus status;
		public int	start_time;	// Время начала осады
		public int	end_time;	// Время окончания осады
		public int	attack_next;
		
		public bool alliance_help_available;  // Есть ли у клана альянса атаки 
		public int alliance_remains_attack; // Колличество оставшихся атак альянса
		
		/// <summary>
		/// Each entry links one alliance clan by id and name to the Building it is besieging.
		/// </summary>
		public Response.AllianceSiege[] alliance_siege; 

		public override string ToString()
		{
			// attack_next and the alliance fields are left out of this line.
			return string.Format("[Siege] id: {0}, building: {1}, remains_attack: {2}, is_join: {3}, status: {4}, start_time: {5}, end_time: {6}", 
                                    id, building, remains_attack, is_join, status, start_time, end_time);
        }
	}

	[System.Serializable]
	public class AllianceSiege
	{
		public int clan_id;
		public string clan_name;
		public Response.Building building;
	}

	[System.Serializable]
	public class LeaderboardBody : Response.Body
	{
		public Response.LeaderboardData data;
	}

	[System.Serializable]
	public class LeaderboardData
	{
		public Response.ClanMemberShort[] members;
	
		/// <summary>
		/// Alliance damage grouped per clan name, each with its own ClanMemberShort list. ToString
		/// below counts neither this nor clan_damage.
		/// </summary>
		public Response.AllianceHelpDamage[] alliance_help;

		public Response.ClanDamageInfo clan_damage;

		public Response.ClanShort[] clans;

		public override string ToString()
		{
			// For 3 members and no clans array this gives "[SiegeLeaderboardData] members: 3,
			// clans: null".
			return string.Format("[SiegeLeaderboardData] members: {0}, clans: {1}", 
			                     members != null ? members.Length.ToString() : "null", clans != null ? clans.Length.ToString() : "null");
		}
	}

	[System.Serializable]
	public class  ClanDamageInfo
	{
		public double total_damage;
		
		/// <summary>
		/// A second per-member damage list held beside total_damage, using the same ClanMemberShort
		/// shape.
		/// </summary>
		public Response.ClanMemberShort[] alliance_damage;
	}
	
	[System.Serializable]
	public class AllianceHelpDamage
	{
		public string  clan_name;

		public Response.ClanMemberShort[] members;
	}

	[System.Serializable]
	public class BuildingLeaderboardBody : Response.Body
	{
		public Response.BuildingLeaderboard data;
	}

	[System.Serializable]
	public class BuildingLeaderboard
	{
		public Response.ClanShort[] clans;
	}

	[System.Serializable]
	public class SiegeResultBody : Response.Body
	{
		public Response.SiegeResultData data;
	}

	[System.Serializable]
	public class SiegeResultData
	{
		public int siege_id;
		public int building_id;
		/// <summary>
		/// An enum, so the reward kind comes typed rather than as the int reward_type used by
		/// quests and activity rewards.
		/// </summary>
		public E_SiegeRewardType reward_type;

		public override string ToString()
		{
			return string.Format("[SiegeResultData] siege_id: {0}, building_id: {1}, reward_type: {2}", siege_id, building_id, reward_type);
        }
	}

	[System.Serializable]
	public class ClanDungeonBody : Response.Body
	{
		public Response.ClanDungeon data;	
	}
	
	[System.Serializable]
	public class ClanDungeon
	{
		public int clan_dungeon_id;
		/// <summary>
		/// damage_for_drop and damage are floats, while ClanShort and ClanMemberShort hold damage
		/// as double.
		/// </summary>
		public float damage_for_drop;
		public bool drop_available;
		public float damage;
		public int attack_remaining;

		public int attack_cooldown;	// Время до обновления попыток
		public int attack_next;		// Время, через которое у юзеров будет доступна следующая атака
		public int start_time;	// Время старта клан данжа, если 0, то сейчас идет активный этап, если > 0 то будет неактивный этап.
		public int end_time;	// Время окончания клан данжа, если 0, то клан данж больше не активен, не передавать, если не был запущен

		public override string ToString()
		{
			// Unlike most ToString overrides here, this one prints every field of the class.
			return string.Format("Dungeon id: {0}, damage for drop: {1}, drop availabel: {2}, damage: {3}, remains attack: {4}, attack cooldown: {5}, start time {6}, end time: {7}", clan_dungeon_id, damage_for_drop, drop_available, damage, attack_remaining, attack_cooldown, start_time, end_time);
    	}
	}

	
	[System.Serializable]
	public class ClanDungeonResultBody : Response.Body
	{
		public Response.ClanDungeonResult data;	
	}
	
	[System.Serializable]
	public class ClanDungeonResult
	{
		/// <summary>
		/// The damage dealt is reached as body.data.result.damage, two levels under the body.
		/// </summary>
		public Response.ClanDungeonReward result;
	}

	[System.Serializable]
	public class ClanDungeonReward
	{
		public int clan_dungeon_id;
		public float damage;
	}

	[System.Serializable]
	public class ClanDungeonTimeBody : Response.Body
	{
		public Response.ClanDungeonTime data;	
	}
	
	/// <summary>
	/// Carries only the two timer fields that ClanDungeon also holds, with the same meanings.
	/// </summary>
	[System.Serializable]
	public class ClanDungeonTime
	{
		public int attack_cooldown;	// Время до обновления попыток
		public int attack_next;		// Время, через которое у юзеров будет доступна следующая атака
	}

	[System.Serializable]
	public class ClanSkillsBody : Response.Body
	{
		public Response.ClanSkills	data;
	}

	[System.Serializable]
	public class ClanSkills
	{
		public Response.Skill[] skills;
	}

	[System.Serializable]
	public class Skill
	{
		public int id;
		public int level;
		public int level_max;
		/// <summary>
		/// Each upgrade cost names two currencies at once, rubies and clan points.
		/// </summary>
		public Response.SkillCost cost;
	}

	[System.Serializable]
	public class SkillCost
	{
		public int rubies;
		public int clan_points;
	}

	[System.Serializable]
	public class AllianceBody : Response.Body
	{
		public Response.Alliance data;
	}

	[System.Serializable]
	public class Alliance
	{
		public int id;
		public string name;
		public int owner_id;
		/// <summary>
		/// Alliance members are clans, each with its own members_count and place_max, the same
		/// fields a full Clan has.
		/// </summary>
		public Response.AllianceMember[] members;
	}

	[System.Serializable]
	public class AllianceMember
	{
		public int id;
		public string name;
		public int level;
		public int members_count;
		public int place_max;
	}

	[System.Serializable]
	public class AllianceInvitesBody : Response.Body
	{
		public Response.AllianceInvites data;
	}

	[System.Serializable]
	public class AllianceInvites
	{
		public Response.Invite[] invites;
	}

	[System.Serializable]
	public class Invite
	{
		public int id;
		public string name;
		/// <summary>
		/// The inviting clan comes as a bare id and name, the same AllianceClan shape used for sent
		/// invites.
		/// </summary>
		public Response.AllianceClan owner;
	}

	[System.Serializable]
	public class AllianceClan
	{
		public int id;
		public string name;
	}

	[System.Serializable]
	public class AllianceSendedInvitesBody : Response.Body
	{
		public Response.AllianceSendedInvite data;
	}
	
	[System.Serializable]
	public class AllianceSendedInvite
	{
		/// <summary>
		/// Sent invites list only the invited clans, with none of the invite id or name that Invite
		/// carries.
		/// </summary>
		public Response.AllianceClan[] invites;
	}

	[System.Serializable]
	public class DailyQuestListBody : Response.Body
	{
		public Response.DailyQuestList data;
	}

	[System.Serializable]
	public class DailyQuestList
	{
		public Response.DailyQuest[] daily_quests;
		/// <summary>
		/// A flag sent with the whole list, not with each quest.
		/// </summary>
		public bool change_quest_available;
	}

	[System.Serializable]
	public class DailyQuestBody : Response.Body
	{
		public Response.DailyQuestInfo data;
	}
	
	[System.Serializable]
	public class DailyQuestInfo
	{
		public Response.DailyQuest daily_quest;
	}

	[System.Serializable]
	public class DailyQuest
    {
		public int id;
		public int type_id;
		/// <summary>
		/// Target and current values are doubles, so progress is compared in floating point. The
		/// reward amounts below are ints.
		/// </summary>
		public double target_value;
		public double current_value;
		public int reward_type;
		public int normal_reward;
		public int premium_reward;
		public int status;
    }

	[System.Serializable]
	public class Donation
    {
		public int id;
		public string name;
		public int value;
		public int date;
		public int donation_type;
    }
	[System.Serializable]
	public class DonationList
	{
		/// <summary>
		/// Donations come split by currency into two arrays, though each Donation also carries its
		/// own donation_type.
		/// </summary>
		public Response.Donation[] rubies;
		public Response.Donation[] clan_points;
	}

	[System.Serializable]
	public class DonationListBody : Response.Body
	{
		public Response.DonationList data;
	}

	[System.Serializable]
	public class DailyActivityBody : Response.Body
	{
		public Response.DailyActivity data;
	}

	[System.Serializable]
	public class DailyActivity
	{
		public Response.ActivityReward[] activity_rewards;
		/// <summary>
		/// received_rewards_count sits beside the full reward list, so the list itself does not
		/// mark which entries are already taken.
		/// </summary>
		public int received_rewards_count;
		public int last_received_time;
	}

	[System.Serializable]
	public class ActivityReward
	{
		public int id;
		public int reward_type;
		public float value;
		public int condition;
	}

	[System.Serializable]
	public class DailyLoginBody : Response.Body
	{
		public Response.DailyLogin data;
	}

	[System.Serializable]
	public class DailyLogin
	{
		public Response.DailyLoginReward[] daily_login_rewards;
		public int received_rewards_count;
		public int last_reward_time;
	}

	[System.Serializable]
	public class DailyLoginReward
	{
		public int id;
		/// <summary>
		/// Each login day can grant several rewards, each a RewardInfo.
		/// </summary>
		public Response.RewardInfo[] rewards;
	}

	[System.Serializable]
	public class RewardInfo
	{
		public int reward_type;
		/// <summary>
		/// A float, so whole amounts above 16,777,216 are not all exact: 16,777,217 becomes
		/// 16,777,216.
		/// </summary>
		public float value;
	}

	[System.Serializable]
	public class UserCurrenciesBody : Response.Body
	{
		public Response.UserCurrencies data;
	}

	[System.Serializable]
	public class UserCurrencies
	{
		public long crystals;
		public long fragments;
		public int potions;
		public int medals;
		/// <summary>
		/// Scrolls come split into normal and portal arrays of the same type-and-level Scroll
		/// shape.
		/// </summary>
		public Response.UserScrolls scrolls;
	}

	[System.Serializable]
	public class UserScrolls
	{
		public Response.Scroll[] normal;
		public Response.Scroll[] portal;
	}

	[System.Serializable]
	public class Scroll
	{
		public int scroll_type;
		public int scroll_level;
	}
}
