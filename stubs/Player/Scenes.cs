// Stand-in for the Unity player's scenes: what each scene of the game holds, built by type name. Null saved references
// of these objects get blanks from the engine.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static class Scenes
	{
		// Tab groups the scenes' objects hold: "Type.field" -> tabs type, then one page type per tab ("Chat": a page
		// holding chat tabs; chat pages get the chat types World, Clan, Private, Alliance in order; "Skins": a page holding
		// the owner's skinsUiTabs, one skins page per skin type in order).
		static readonly Dictionary<string, string[]> tabs = new Dictionary<string, string[]>
		{
			["InterfaceController.menuTabs"] = new[] { "UiMenuTabs", "UiHeroTabContent", "UiSupportersTabContent", "UiArtifactsTabContent", "Chat", "UiStoreTabContent" },
			["DungeonMenuController.pageUiTabs"] = new[] { "UiTabs", "UiDungeonTabContent", "UiClanDungeonTabContent" },
			["DungeonMenuController.chatUiTabs"] = Chat("UiChatTabs"),
			["DungeonController.uiChatTabs"] = Chat("UiChatTabs"),
			["ClanDungeonController.uiChatTabs"] = Chat("UiChatTabs"),
			["SiegeController.uiChatTabs"] = Chat("UiChatTabs"),
			["ClanController.pageUiTabs"] = new[] { "UiTabs", "UiClanTabContent", "UiTopClanTabContent", "UiMapTabContent", "UiAllianceTabContent" },
			["ClanController.chatUiTabs"] = Chat("UiClanChatTabs"),
			["DailyWindow.uiTabs"] = new[] { "UiTabs", "UiDailyRewardTabContent", "UiActivityBonusTabContent" },
			["SettingsWindow.uiTabs"] = new[] { "UiTabs", "UiSettingsTabContent", "UiPowerModeSettingsTabContent", "UiNewsTabContent" },
			["StoreWindow.uiTabs"] = new[] { "UiTabs", "UiStoreRealTabContent", "UiStoreVirtualTabContent", "Skins" },
			["UiStoreTabContent.uiTabs"] = new[] { "UiTabs", "UiStoreRealTabContent", "UiStoreVirtualTabContent", "Skins" },
			["ClanDonationsWindow.uiTabs"] = new[] { "UiTabs", "UiClanDonationsTabContent", "UiClanDonationsTabContent" },
			["SiegeInfoWindow.rightUiTabs"] = new[] { "UiTabs", "UiSiegeTableTabContent", "UiSiegeTableTabContent", "UiAllianceAttackTabContent" },
			["BuildingInfoWindow.rightUiTabs"] = new[] { "UiTabs", "UiTextTableTabContnent", "UiTextTableTabContnent" },
			["UiClanDungeonTabContent.leaderboardTabs"] = new[] { "UiTabs", "UiLeaderboardTabContent", "UiLeaderboardTabContent" },
		};

		// Values the scenes' objects hold in place of a field's default: "Type.field" -> value; for an array of objects,
		// its length or the name of the enum that indexes it (a blank element each).
		static readonly Dictionary<string, object> values = new Dictionary<string, object>
		{
			["UiPreloader.speed"] = 1f,
			["NoticeController.noticIcons"] = "E_NoticeType",
			["UiMultiButton.buyButtons"] = 2,
			["UiMultiButton.buyButtonTexts"] = 2,
			["UiTopClanTabContent.uiClanCellMax"] = 10,
			["ClanColorsWindow.uiClanColorButtons"] = 8,
			["UiClanDungeonTabContent.enemies"] = 2,
			["UiMapTabContent.uiMapItems"] = 6,
			["UiSupporterCell.passiveSkillImages"] = 7,
			["SupporterWindow.passiveSkillIcons"] = 8,
			["SupporterWindow.passiveSkillNameTexts"] = 8,
			["SupporterWindow.passiveSkillDescTexts"] = 8,
			["SupporterWindow.passiveSkillLevelTexts"] = 8,
			["GachaWindow.uiChests"] = 3,
			["UiScrollTable.isNeedNextCellUpdate"] = true,
			["InterfaceController.activeSkillViews"] = 6,
			["UiDailyRewardTabContent.uiDailyRewardViews"] = 7,
			["UiActivityBonusTabContent.uiActivityBonusViews"] = 4,
			["UiAchievementCell.starImages"] = 5,
			["RateAppWindow.starImages"] = 5,
			["CaptchaWindow.images"] = 3,
			["CaptchaWindow.sprites"] = Array.ConvertAll(new int[6], i => new Sprite()),
		};

		// Prefab references the scenes' objects hold: "Type.field" -> the components the prefab carries (tagged as the first).
		static readonly Dictionary<string, string> prefabs = new Dictionary<string, string>
		{
			["InterfaceController.digitFlyPrefab"] = "TextFly",
			["InterfaceController.textFlyPrefab"] = "TextFly",
			["DungeonController.digitFlyPrefab"] = "TextFly",
			["ClanDungeonController.digitFlyPrefab"] = "TextFly",
			["SiegeController.digitFlyPrefab"] = "TextFly",
			["GameController.bulletPrefab"] = "Bullet",
			["UiChatTabContent.uiChatCellPrefab"] = "UiChatCell",
			["DropController.dropPrefab"] = "Drop CircleCollider2D",
		};

		static string[] Chat(string type) => new[] { type, "UiChatTabContent", "UiChatTabContent", "UiChatTabContent", "UiChatTabContent" };

		static readonly string[] gameWindows =
		{
			"AchievementsWindow", "ArtifactWindow", "CaptchaWindow", "GachaWindow", "GainPointWindow", "GiftChestWindow", "GiftWindow",
			"GotGiftWindow", "InputWindow", "LeagueWindow", "LoadingWindow", "OfflineBonusWindow", "PremiumWindow", "QuestsWindow",
			"RateAppWindow", "SettingsWindow", "SiegeInfoWindow", "SiegeVictoryWindow", "StoreWindow", "SupporterRecoverWindow",
			"SupporterWindow", "DailyWindow", "EventWindow", "EventRewardWindow", "TimeTravelWindow", "InventoryWindow",
			"InviteFriendsWindow", "PremiumChatWindow", "WordsCollectWindow", "ProfileWindow", "RewardWindow", "MessageWindow"
		};

		public static void Register()
		{
			try { Assembly.Load("Game"); } catch (Exception) { }
			var saved = new Dictionary<string, Action<Component>>();
			void On(string key, Action<Component, string> apply)
			{
				string type = key.Substring(0, key.IndexOf('.')), field = key.Substring(type.Length + 1);
				Action<Component> a = c => apply(c, field);
				saved[type] = saved.TryGetValue(type, out var b) ? b + a : a;
			}
			foreach (var e in tabs) On(e.Key, (c, f) => Tabs(c, f, e.Value));
			foreach (var e in values) On(e.Key, (c, f) => Set(c, f, e.Value));
			foreach (var e in prefabs)
				On(e.Key, (c, f) => Set(c, f, Prefab(f, e.Value.Split(' '))));
			On("UiScrollTable.", (c, f) => c.gameObject.AddComponent(EngineLoop.FindType("UnityEngine.UI.ScrollRect")));
			// The premium chat window's page lists the premium chat.
			On("PremiumChatWindow.uiChatTabContent", (c, f) =>
			{
				var page = Add("UiChatTabContent", c.transform, f);
				var chatType = Field(page.GetType(), "chatType");
				chatType.SetValue(page, Enum.Parse(chatType.FieldType, "Premium"));
				Set(c, f, page);
			});
			foreach (var e in saved) EngineLoop.Saved[e.Key] = e.Value;
			Scene("MainScene", () =>
			{
				var cam = Add("Camera", null, "Main Camera");
				if (cam) cam.tag = "MainCamera";
				Add("MainController"); Add("UiPreloader"); Add("SceneController");
				Add("CheatController"); Add("DynamicLinkManager"); Add("NotificationController");
			});
			Scene("LoadingScene", () =>
			{
				Add("LoadingControlller");
				Windows("MessageWindow", "LoginWindow", "InputWindow", "LoadingWindow");
			});
			Scene("ComicsScene", () => Add("ComicsController"));
			Scene("GameScene", () =>
			{
				Add("GameController"); Add("InterfaceController"); Add("NoticeController");
				Add("CameraController"); Add("DropController"); Add("TutorialController");
				Windows(gameWindows);
			});
			Scene("DungeonMenuScene", () =>
			{
				Add("DungeonMenuController");
				Windows("MessageWindow", "LoadingWindow", "ProfileWindow");
			});
			Scene("DungeonScene", () =>
			{
				Add("DungeonController"); Add("CameraController");
				Windows("MessageWindow", "DungeonRewardWindow");
			});
			Scene("ClanDungeonScene", () =>
			{
				Add("ClanDungeonController"); Add("CameraController");
				Windows("MessageWindow", "LoadingWindow", "ClanDungeonRewardWindow");
			});
			Scene("SiegeScene", () =>
			{
				Add("SiegeController"); Add("CameraController");
				Windows("MessageWindow", "LoadingWindow");
			});
			Scene("ClanScene", () =>
			{
				Add("ClanController");
				Windows("CreateClanWindow", "ClanInfoWindow", "ClanColorsWindow", "ContributionClanWindow", "ClanDonationsWindow",
					"CreateAllianceWindow", "BuildingInfoWindow", "InputWindow", "LoadingWindow", "MessageWindow", "ProfileWindow");
			});
		}

		static void Scene(string name, Action build)
		{
			EngineLoop.SceneTable[name] = build;
			EngineLoop.SceneTable["Scenes/" + name] = build;
		}

		// A new object carrying the named component; null (skipped) when the class is not in the build.
		static Component Add(string type, Transform parent = null, string name = null)
		{
			var t = EngineLoop.FindType(type);
			// A component type that is not found, or is not a Component, yields no object at all.
			// In a Unity scene, by contrast, the saved object still loads and keeps an empty slot
			// for its missing script.
			if (t == null || !typeof(Component).IsAssignableFrom(t)) return null;
			var go = new GameObject(name ?? type);
			go.transform.SetParent(parent, false);
			return go.AddComponent(t);
		}

		// The windows under a canvas, made before the WindowManager so that they exist when it wakes.
		static void Windows(params string[] types)
		{
			var canvas = new GameObject("Canvas");
			if (EngineLoop.FindType("UnityEngine.Canvas") is Type ct) canvas.AddComponent(ct);
			foreach (var w in types) Add(w, canvas.transform);
			Add("WindowManager");
			Add("UnityEngine.EventSystems.EventSystem", null, "EventSystem");
		}

		// A tab group for owner's field: one UiTabButton and one page per tab.
		static Component Tabs(Component owner, string field, string[] spec)
		{
			var group = Add(spec[0], owner.transform, field);
			var button = EngineLoop.FindType("UiTabButton");
			var page = EngineLoop.FindType("UiTabContent");
			if (!group || button == null || page == null) return group;
			int n = spec.Length - 1;
			Array buttons = Array.CreateInstance(button, n), pages = Array.CreateInstance(page, n);
			for (int i = 0; i < n; i++)
			{
				buttons.SetValue(Add("UiTabButton", group.transform, "button" + i), i);
				var p = spec[i + 1] is "Chat" or "Skins" ? Add("UiTabContent", group.transform, spec[i + 1]) : Add(spec[i + 1], group.transform) ?? Add("UiTabContent", group.transform, spec[i + 1]);
				if (spec[i + 1] == "Chat") Tabs(p, "subUiTabs", Chat("UiChatTabs"));
				if (spec[i + 1] == "Skins") Set(owner, "skinsUiTabs", Tabs(p, "subUiTabs", new[] { "UiTabs", "UiSkinsTabContent", "UiSkinsTabContent", "UiSkinsTabContent" }));
				// Saved hidden but the first: a page wakes when its tab is chosen, after what it shows is loaded.
				if (i > 0) p.gameObject.SetActive(false);
				var chatType = Field(p.GetType(), "chatType") ?? Field(p.GetType(), "skinType");
				chatType?.SetValue(p, Enum.ToObject(chatType.FieldType, i));
				pages.SetValue(p, i);
			}
			Set(group, "uiTabButtons", buttons);
			Set(group, "uiTabContents", pages);
			// A page's saved reference to another page of the group points at that page.
			foreach (Component p in pages)
				foreach (Component q in pages)
					foreach (var f in p.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if (f.FieldType == q.GetType() && p != q) f.SetValue(p, q);
			Set(owner, field, group);
			return group;
		}

		static GameObject Prefab(string name, string[] types)
		{
			var ts = Array.ConvertAll(types, EngineLoop.FindType);
			if (Array.IndexOf(ts, null) >= 0) return null;
			var go = EngineLoop.Prefab(name, ts);
			go.tag = types[0];
			return go;
		}

		static FieldInfo Field(Type t, string name)
		{
			for (; t != null; t = t.BaseType)
				if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
			return null;
		}

		static void Set(Component c, string field, object value)
		{
			var f = Field(c.GetType(), field);
			if (f != null && f.FieldType.IsArray && !(value is Array))
			{
				int n = value is int count ? count : Enum.GetValues(EngineLoop.FindType((string)value)).Length;
				var et = f.FieldType.GetElementType();
				var a = Array.CreateInstance(et, n);
				for (int i = 0; i < n; i++)
				{
					var go = new GameObject(field + i);
					go.transform.SetParent(c.transform, false);
					a.SetValue(et == typeof(GameObject) ? go : go.AddComponent(et), i);
				}
				value = a;
			}
			if (value is GameObject g && f != null && typeof(Component).IsAssignableFrom(f.FieldType)) value = g.GetComponent(f.FieldType);
			f?.SetValue(c, value);
		}
	}
}
