// Stand-in for the Unity engine (UnityEngine): Input (mouse, one touch, keys), Touch, TouchPhase and KeyCode, fed by
// the driver hooks Press/Release/PressKey (the player's `tap`).
using System.Collections.Generic;
namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Escape = 27 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static bool held;
		static int downFrame = -1, upFrame = -1;
		static readonly Dictionary<KeyCode, int> keysUp = new Dictionary<KeyCode, int>();
		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;

		// Driver hooks: the button goes down (or up) on the next frame; a pressed key comes up on the frame after.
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
		public static void PressKey(KeyCode key) => keysUp[key] = Time.frameCount + 2;
		internal static void ResetState()
		{
			held = false; downFrame = upFrame = -1; keysUp.Clear(); mousePosition = default;
		}

		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonDown(int button) => button == 0 && downFrame == Time.frameCount;
		public static bool GetMouseButtonUp(int button) => button == 0 && upFrame == Time.frameCount;
		public static bool GetKeyUp(KeyCode key) => keysUp.TryGetValue(key, out var f) && f == Time.frameCount;

		// The mouse button stands for one finger.
		public static int touchCount => held || upFrame == Time.frameCount ? 1 : 0;
		public static Touch GetTouch(int index) => new Touch
		{
			position = mousePosition,
			phase = downFrame == Time.frameCount ? TouchPhase.Began : upFrame == Time.frameCount ? TouchPhase.Ended : TouchPhase.Stationary
		};
	}
}
