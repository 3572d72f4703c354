// Stand-in for the VK SDK for Unity (com.playGenesis.VkUnityPlugin): logs in the local player named by env var GAME_SOCIAL_ID (token "vk_<id>"); no id, access denied.
using System;
using UnityEngine;

namespace com.playGenesis.VkUnityPlugin
{
	/// <summary>
	/// The token is static and shared by every caller, and ResetToken empties it; while it is
	/// empty, Call sets error 5 instead of response "1", and it runs the callback before returning.
	/// </summary>
	public class VKToken
	{
		public string access_token = "";
		public static void ResetToken() => VkApi.CurrentToken = new VKToken();
	}

	public class VKError
	{
		public string error_code, error_msg;
	}

	public class VKRequest
	{
		public string url, response;
		public VKError error;
		public Action<VKRequest> CallBackFunction;
	}

	public class VkApi
	{
		public static VKToken CurrentToken { get; internal set; } = new VKToken();
		public static VkApi VkApiInstance { get; } = new VkApi();
		public event Action LoggedIn;
		public event EventHandler<VKError> AccessDenied;

		public void ClearEvents()
		{
			LoggedIn = null;
			AccessDenied = null;
		}

		public void Login()
		{
			string id = Environment.GetEnvironmentVariable("GAME_SOCIAL_ID");
			Debug.Log("VK stand-in: login " + id);
			if (string.IsNullOrEmpty(id))
			{
				AccessDenied?.Invoke(this, new VKError { error_code = "-1", error_msg = "User denied access" });
				return;
			}
			CurrentToken = new VKToken { access_token = "vk_" + id };
			LoggedIn?.Invoke();
		}

		public void Call(VKRequest request)
		{
			Debug.Log("VK stand-in: call " + request.url);
			if (string.IsNullOrEmpty(CurrentToken.access_token))
				request.error = new VKError { error_code = "5", error_msg = "User authorization failed" };
			else
				request.response = "1";
			request.CallBackFunction?.Invoke(request);
		}
	}
}
