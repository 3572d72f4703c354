// The player's scene table: what each scene of the game holds (JOBS.md "(b) Scenes"), built by type name so that
// classes still out of the build are skipped. Null saved references of these objects get blanks from the engine.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static class Scenes
	{
		static readonly string[] gameWindows =
		{
			"AchievementsWindow", "ArtifactWindow", "CaptchaWindow", "GachaWindow", "GainPointWindow", "GiftChestWindow", "GiftWindow",
			"GotGiftWindow", "InputWindow", "LeagueWindow", "LoadingWindow", "OfflineBonusWindow", "PremiumWindow", "QuestsWindow",
			"RateAppWindow", "SettingsWindow", "SiegeInfoWindow", "SiegeVictoryWindow", "StoreWindow", "SupporterRecoverWindow",
			"SupporterWindow", "DailyWindow", "EventWindow", "EventRewardWindow", "TimeTravelWindow", "InventoryWindow",
			"InviteFriendsWindow", "PremiumChatWindow", "WordsCollectWindow", "ProfileWindow", "MessageWindow"
		};

		public static void Register()
		{
			try { Assembly.Load("Game"); } catch (Exception) { }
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
				Add("GameController");
				var ic = Add("InterfaceController");
				Tabs(ic, "menuTabs", "UiMenuTabs", "UiHeroTabContent", "UiSupportersTabContent", "UiArtifactsTabContent", "UiTabContent", "UiStoreTabContent");
				Add("NoticeController"); Add("CameraController"); Add("DropController"); Add("TutorialController");
				Windows(gameWindows);
			});
			Scene("DungeonMenuScene", () =>
			{
				var c = Add("DungeonMenuController");
				Tabs(c, "pageUiTabs", "UiTabs", "UiDungeonTabContent", "UiClanDungeonTabContent");
				Chat(c, "chatUiTabs", "UiChatTabs");
				Windows("MessageWindow", "LoadingWindow", "ProfileWindow");
			});
			Scene("DungeonScene", () =>
			{
				Chat(Add("DungeonController"), "uiChatTabs", "UiChatTabs");
				Add("CameraController");
				Windows("MessageWindow", "DungeonRewardWindow");
			});
			Scene("ClanDungeonScene", () =>
			{
				Chat(Add("ClanDungeonController"), "uiChatTabs", "UiChatTabs");
				Add("CameraController");
				Windows("MessageWindow", "LoadingWindow", "ClanDungeonRewardWindow");
			});
			Scene("SiegeScene", () =>
			{
				Chat(Add("SiegeController"), "uiChatTabs", "UiChatTabs");
				Add("CameraController");
				Windows("MessageWindow", "LoadingWindow");
			});
			Scene("ClanScene", () =>
			{
				var c = Add("ClanController");
				Tabs(c, "pageUiTabs", "UiTabs", "UiClanTabContent", "UiTopClanTabContent", "UiMapTabContent", "UiAllianceTabContent");
				Chat(c, "chatUiTabs", "UiClanChatTabs");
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
		}

		// A tab group for owner's field: one UiTabButton and one content of each given type per tab.
		static Component Tabs(Component owner, string field, string tabsType, params string[] contents)
		{
			if (!owner) return null;
			var tabs = Add(tabsType, owner.transform, field);
			var button = EngineLoop.FindType("UiTabButton");
			if (!tabs || button == null) return null;
			var buttons = Array.CreateInstance(button, contents.Length);
			var pages = Array.CreateInstance(EngineLoop.FindType("UiTabContent"), contents.Length);
			for (int i = 0; i < contents.Length; i++)
			{
				buttons.SetValue(Add("UiTabButton", tabs.transform, "button" + i), i);
				pages.SetValue(Add(contents[i], tabs.transform) ?? Add("UiTabContent", tabs.transform, contents[i]), i);
			}
			Set(tabs, "uiTabButtons", buttons);
			Set(tabs, "uiTabContents", pages);
			Set(owner, field, tabs);
			return tabs;
		}

		// Chat tabs: World, Clan and Private pages.
		static void Chat(Component owner, string field, string tabsType)
		{
			var tabs = Tabs(owner, field, tabsType, "UiChatTabContent", "UiChatTabContent", "UiChatTabContent");
			if (!tabs) return;
			var pages = (Array)Field(tabs.GetType(), "uiTabContents").GetValue(tabs);
			for (int i = 0; i < pages.Length; i++)
			{
				var page = pages.GetValue(i);
				var f = Field(page.GetType(), "chatType");
				f?.SetValue(page, Enum.ToObject(f.FieldType, i));
			}
		}

		static FieldInfo Field(Type t, string name)
		{
			for (; t != null; t = t.BaseType)
				if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
			return null;
		}

		static void Set(Component c, string field, object value) => Field(c.GetType(), field)?.SetValue(c, value);
	}
}
