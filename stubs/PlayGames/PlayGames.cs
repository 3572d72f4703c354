// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): signs in the local player named by env vars GAME_SOCIAL_ID / GAME_SOCIAL_NAME; no id, no sign-in.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public Builder RequestEmail() => this;
			public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : ILocalUser
	{
		public string id { get; private set; } = "";
		public string userName { get; private set; } = "";
		public string Email { get; private set; } = "";
		public string AvatarURL => "";

		public void Authenticate(Action<bool> callback)
		{
			string sid = Environment.GetEnvironmentVariable("GAME_SOCIAL_ID");
			bool ok = !string.IsNullOrEmpty(sid);
			string name = Environment.GetEnvironmentVariable("GAME_SOCIAL_NAME");
			id = ok ? sid : "";
			userName = ok ? (string.IsNullOrEmpty(name) ? sid : name) : "";
			// An address is always made from the id, even without RequestEmail, which Play Games
			// needs before it gives one.
			Email = ok ? sid + "@local" : "";
			callback?.Invoke(ok);
		}

		public override string ToString() => $"PlayGamesLocalUser({id}, {userName})";
	}

	public class PlayGamesPlatform : ISocialPlatform
	{
		static readonly PlayGamesPlatform instance = new PlayGamesPlatform();
		public static bool DebugLogEnabled { get; set; }
		public ILocalUser localUser { get; } = new PlayGamesLocalUser();
		/// <summary>
		/// The configuration is ignored in this stub.
		/// </summary>
		public static void InitializeInstance(PlayGamesClientConfiguration config) { }

		public static PlayGamesPlatform Activate()
		{
			Social.Active = instance;
			return instance;
		}
	}
}
