// Stand-in for Unity's web requests (UnityWebRequest, WWW, WWWForm; not Unity's own code): real HTTP
// through HttpClient to the URL given. The engine waits for requests in flight at the start of each
// frame, so a reply arrives on the frame after the request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
		public byte[] data => new FormUrlEncodedContent(fields).ReadAsByteArrayAsync().Result;
	}

	internal static class Http
	{
		/// <summary>
		/// The timeout is always 10 seconds; the timeout, chunkedTransfer and useHttpContinue
		/// properties are ignored.
		/// </summary>
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		static readonly List<Task> inFlight = new List<Task>();
		static Http() { Engine.FrameStart += WaitAll; }

		internal class Reply { public string text = "", error; public long code; public bool network, http; }

		internal static Task<Reply> Send(string url, WWWForm form)
		{
			Task<Reply> t = Task.Run(async () =>
			{
				var r = new Reply();
				try
				{
					HttpResponseMessage resp = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
					r.code = (long)resp.StatusCode;
					r.text = await resp.Content.ReadAsStringAsync();
					if (!resp.IsSuccessStatusCode) { r.http = true; r.error = "HTTP/1.1 " + r.code + " " + resp.ReasonPhrase; }
				}
				catch (Exception e) { r.network = true; r.error = e.InnerException?.Message ?? e.Message; }
				return r;
			});
			lock (inFlight) inFlight.Add(t);
			return t;
		}

		static void WaitAll()
		{
			Task[] tasks;
			lock (inFlight) { tasks = inFlight.ToArray(); inFlight.Clear(); }
			if (tasks.Length > 0) Task.WaitAll(tasks, TimeSpan.FromSeconds(15));
		}
	}

	public class WWW : IDisposable
	{
		readonly Task<Http.Reply> task;
		public WWW(string url) { this.url = url; task = Http.Send(url, null); }
		public WWW(string url, WWWForm form) { this.url = url; task = Http.Send(url, form); }
		public string url { get; }
		public bool isDone => task.IsCompleted;
		public string text => isDone ? task.Result.text : "";
		public string error => isDone ? task.Result.error : null;
		public void Dispose() { }
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal Task<Http.Reply> reply;
		public string text => reply != null && reply.IsCompleted ? reply.Result.text : "";
		/// <summary>
		/// Re-encodes the text as UTF-8, where Unity gives the raw bytes received, so binary
		/// replies are not kept.
		/// </summary>
		public byte[] data => System.Text.Encoding.UTF8.GetBytes(text);
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal Task task;
		public override bool isDone => task.IsCompleted;
	}

	public class UnityWebRequest : IDisposable
	{
		readonly WWWForm form;
		Task<Http.Reply> task;
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		UnityWebRequest(string url, WWWForm form) : this(url, "POST") { this.form = form; }
		public static UnityWebRequest Post(string url, WWWForm form) => new UnityWebRequest(url, form ?? new WWWForm());
		public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET");

		public string url { get; set; }
		public string method { get; set; }
		public bool chunkedTransfer { get; set; }
		public bool useHttpContinue { get; set; }
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			// Any method but GET posts the form. A request made with the public constructor has no
			// form, so it is sent as a GET whatever its method, unlike Unity.
			task = Http.Send(url, method == "GET" ? null : form);
			// the reply itself is what the frame waits for (a continuation could lag behind it)
			downloadHandler.reply = task;
			return new UnityWebRequestAsyncOperation { task = task };
		}
		Http.Reply Result => task != null && task.IsCompleted ? task.Result : null;
		public bool isDone => Result != null;
		public bool isNetworkError => Result?.network ?? false;
		public bool isHttpError => Result?.http ?? false;
		public string error => Result?.error;
		public void Dispose() { }
	}
}
