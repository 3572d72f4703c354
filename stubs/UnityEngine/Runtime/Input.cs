// Stand-in for the Unity engine (UnityEngine): Input (mouse, touches, keys), Touch, TouchPhase and KeyCode, fed by
// the driver hooks Press/Release/PressKey (the player's `tap`).
using System.Collections.Generic;
namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		static bool held;
		static int downFrame = -1, upFrame = -1;
		static readonly Dictionary<KeyCode, (int down, int up)> keys = new Dictionary<KeyCode, (int, int)>();
		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool anyKey => held;
		public static bool anyKeyDown => downFrame == Time.frameCount;

		// Driver hooks: the button goes down (or up) on the next frame; a key is down on the next frame, up on the one after.
		public static void Press(Vector3 screenPosition)
		{
			mousePosition = screenPosition;
			held = true;
			downFrame = Time.frameCount + 1;
		}
		public static void Release()
		{
			held = false;
			upFrame = Time.frameCount + 1;
		}
		public static void PressKey(KeyCode key) => keys[key] = (Time.frameCount + 1, Time.frameCount + 2);
		internal static void ResetState()
		{
			held = false; downFrame = upFrame = -1; keys.Clear(); mousePosition = default;
		}

		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonDown(int button) => button == 0 && downFrame == Time.frameCount;
		public static bool GetMouseButtonUp(int button) => button == 0 && upFrame == Time.frameCount;
		public static bool GetKeyDown(KeyCode key) => keys.TryGetValue(key, out var k) && k.down == Time.frameCount;
		public static bool GetKeyUp(KeyCode key) => keys.TryGetValue(key, out var k) && k.up == Time.frameCount;
		public static bool GetKey(KeyCode key) => keys.TryGetValue(key, out var k) && k.down <= Time.frameCount && Time.frameCount < k.up;

		// The mouse button stands for one finger.
		public static int touchCount => held || upFrame == Time.frameCount ? 1 : 0;
		public static Touch GetTouch(int index) => new Touch
		{
			position = mousePosition,
			tapCount = 1,
			phase = downFrame == Time.frameCount ? TouchPhase.Began : upFrame == Time.frameCount ? TouchPhase.Ended : TouchPhase.Stationary
		};
		public static Touch[] touches => touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) };
	}
}
