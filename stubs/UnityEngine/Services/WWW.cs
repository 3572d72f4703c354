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
		public bool isDone => request.isDone;
		public string url => request.url;
		public string error => request.error;
		public string text => request.downloadHandler.text;
		public byte[] bytes => request.downloadHandler.data;
		public Texture2D texture
		{
			get { var t = new Texture2D(); t.LoadImage(bytes); return t; }
		}
	}
}
