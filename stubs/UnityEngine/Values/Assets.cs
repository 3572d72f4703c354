// Stand-in for the Unity engine (UnityEngine): art and sound assets as blank, named state holders.
namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		public bool LoadImage(byte[] data) => data != null && data.Length > 0;
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }
	}

	public class AudioClip : Object
	{
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
