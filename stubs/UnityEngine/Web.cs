// Stand-in for Unity's WWW and WWWForm: real HTTP, sent to the server named by GAME_SERVER_URL (the given host is replaced).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
		public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		volatile bool done;
		string textValue = "", errorValue;
		readonly CancellationTokenSource cancel = new CancellationTokenSource();

		public bool isDone => done;
		public string text => done ? textValue : "";
		public string error => done ? errorValue : null;

		public WWW(string url, WWWForm form) : this(url, form.data) { }
		public WWW(string url, byte[] postData)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(server)) { errorValue = "Cannot resolve destination host"; done = true; return; }
			// An absolute URL keeps only its path and query, and a relative one is put under a
			// slash. So "scores/top" posts to the server's "/scores/top".
			string target = server.TrimEnd('/') + (Uri.TryCreate(url, UriKind.Absolute, out var u) ? u.PathAndQuery : "/" + url.TrimStart('/'));
			Interlocked.Increment(ref EngineHost.pendingRequests);
			Task.Run(() => Send(target, postData));
		}

		async Task Send(string target, byte[] postData)
		{
			try
			{
				var content = new ByteArrayContent(postData);
				content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				var r = await client.PostAsync(target, content, cancel.Token);
				textValue = Encoding.UTF8.GetString(await r.Content.ReadAsByteArrayAsync());
				if (!r.IsSuccessStatusCode) errorValue = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (Exception e) { errorValue = e is OperationCanceledException ? "Aborted" : e.Message; }
			finally { done = true; Interlocked.Decrement(ref EngineHost.pendingRequests); }
		}

		public void Dispose() { if (!done) cancel.Cancel(); }

		public static string EscapeURL(string s) => HttpUtility.UrlEncode(s ?? "", Encoding.UTF8);
	}
}
