// Stand-in for the Unity engine (UnityEngine.Networking): UnityWebRequest over real HTTP with HttpClient.
// The exchange runs when SendWebRequest is called (the server answers on its own threads), so the game
// sees the reply on its next frame, the same way each run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		public string url { get; set; }
		public string method { get; set; }
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError => responseCode >= 400;
		// Seen from the frame after the request was sent, as the header says.
		public bool isDone { get => done && sentFrame != Time.frameCount; private set => done = value; }
		bool done;
		public float downloadProgress => isDone ? 1 : 0;
		Dictionary<string, string> headers;
		readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
		int sentFrame = -1;

		public UnityWebRequest(string url, string method = "GET")
		{
			this.url = url;
			this.method = method;
		}

		public static UnityWebRequest Get(string url) =>
			new UnityWebRequest(url) { downloadHandler = new DownloadHandlerBuffer() };

		public static UnityWebRequest Post(string url, WWWForm form) => new UnityWebRequest(url, "POST")
		{
			downloadHandler = new DownloadHandlerBuffer(),
			uploadHandler = new UploadHandlerRaw(form.data) { contentType = "application/x-www-form-urlencoded" }
		};

		public Dictionary<string, string> GetResponseHeaders() => headers;

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			var op = new UnityWebRequestAsyncOperation { webRequest = this };
			// Sending a request that has already finished returns a new operation and does nothing
			// more, where Unity throws.
			if (!done)
			{
				sentFrame = Time.frameCount;
				Exchange();
			}
			// The operation reports done at once, while the request's own isDone stays false until
			// the next frame; in Unity both finish together.
			op.isDone = true;
			return op;
		}

		void Exchange()
		{
			byte[] body = new byte[0];
			try
			{
				if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				{
					body = File.ReadAllBytes(new Uri(url).LocalPath);
					responseCode = 200;
				}
				else
				{
					// A timeout of zero or less becomes sixty seconds here, where Unity treats
					// zero as no timeout.
					using var cts = new CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : TimeSpan.FromSeconds(60));
					using var msg = new HttpRequestMessage(new HttpMethod(method), url);
					if (uploadHandler != null)
					{
						msg.Content = new ByteArrayContent(uploadHandler.data);
						msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
					}
					foreach (var h in requestHeaders) msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
					using var resp = client.Send(msg, cts.Token);
					body = resp.Content.ReadAsByteArrayAsync(cts.Token).GetAwaiter().GetResult();
					responseCode = (long)resp.StatusCode;
					headers = resp.Headers.Concat(resp.Content.Headers).ToDictionary(h => h.Key, h => string.Join(", ", h.Value));
					if (isHttpError) error = $"HTTP/1.1 {responseCode} {resp.ReasonPhrase}";
				}
			}
			catch (OperationCanceledException) { Fail("Request timeout"); }
			catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.NameResolutionError) { Fail("Cannot resolve destination host"); }
			catch (HttpRequestException) { Fail("Cannot connect to destination host"); }
			catch (Exception e) { Fail(e.Message); }
			downloadHandler?.Receive(body);
			isDone = true;
		}

		void Fail(string message)
		{
			responseCode = 0;
			isNetworkError = true;
			error = message;
		}

		// A request sent this frame has not been seen by the game yet, so aborting it still cancels its reply.
		public void Abort()
		{
			if (isDone && sentFrame != Time.frameCount) return;
			Fail("Request aborted");
			headers = null;
			downloadHandler?.Receive(new byte[0]);
			isDone = true;
		}

		public void Dispose() { }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class DownloadHandler : IDisposable
	{
		public byte[] data { get; private set; } = new byte[0];
		public string text => Encoding.UTF8.GetString(data);
		internal virtual void Receive(byte[] bytes) => data = bytes;
		public void Dispose() { }
	}

	public class DownloadHandlerBuffer : DownloadHandler { }

	public class UploadHandler : IDisposable
	{
		public byte[] data { get; protected set; }
		public string contentType { get; set; }
		public void Dispose() { }
	}

	public class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { this.data = data; }
	}

	public class WWWForm
	{
		readonly List<string> fields = new List<string>();
		public void AddField(string name, string value) => fields.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value ?? ""));
		public void AddField(string name, int value) => AddField(name, value.ToString());
		public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
	}
}
