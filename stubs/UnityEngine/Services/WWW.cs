// Stand-in for the Unity engine (UnityEngine): the old WWW download, over UnityWebRequest.
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		readonly UnityWebRequest request;
		public WWW(string url)
		{
			request = UnityWebRequest.Get(url);
			request.SendWebRequest();
		}
		public override bool keepWaiting => !request.isDone;
		public string error => request.error;
		public byte[] bytes => request.downloadHandler.data;
		public Texture2D texture
		{
			get { var t = new Texture2D(); t.LoadImage(bytes); return t; }
		}
	}
}
