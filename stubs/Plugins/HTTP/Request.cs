// Stand-in for the HTTP library's messages (HTTP.Request, HTTP.Response, JsonSerializer). A
// Request sent with Send() hands on to System.Net.Http (which honours HTTP_PROXY); the same
// Request and Response types carry the requests served by HTTP.Server.HttpServer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace HTTP {
	/// <summary>Header fields by name, case-insensitive.</summary>
	public class Headers : Dictionary<string, string> {
		public Headers() : base(StringComparer.OrdinalIgnoreCase) {}

		public void Set(string name, string value) { this[name] = value; }

		public string Get(string name) {
			string value;
			return TryGetValue(name, out value) ? value : null;
		}
	}

	public class Request {
		static readonly HttpClient _client = new HttpClient();

		public string method;
		public Uri uri;
		public Headers headers = new Headers();
		public byte[] bytes;
		public Response response;
		public Exception exception;
		public volatile bool isDone;

		public Request(string method, string url) : this(method, url, null) {}

		public Request(string method, string url, byte[] bytes) {
			this.method = method;
			uri = new Uri(url);
			this.bytes = bytes;
		}

		public string Text {
			get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); }
			set { bytes = value == null ? null : Encoding.UTF8.GetBytes(value); }
		}

		/// <summary>Starts the request; the returned enumerator runs until it is done (yield it in a coroutine).</summary>
		public IEnumerator Send() {
			isDone = false;
			exception = null;
			response = null;
			SendAsync();
			return Wait();
		}

		IEnumerator Wait() {
			while (!isDone) yield return null;
		}

		async void SendAsync() {
			try {
				HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), uri);
				if (bytes != null) message.Content = new ByteArrayContent(bytes);
				foreach (KeyValuePair<string, string> h in headers) {
					if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
						message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				using (HttpResponseMessage r = await _client.SendAsync(message)) {
					Response resp = new Response { status = (int)r.StatusCode, message = r.ReasonPhrase, bytes = await r.Content.ReadAsByteArrayAsync() };
					foreach (KeyValuePair<string, IEnumerable<string>> h in r.Headers.Concat(r.Content.Headers))
						resp.headers.Set(h.Key, string.Join(", ", h.Value));
					response = resp;
				}
			}
			catch (Exception e) {
				exception = e;
			}
			isDone = true;
		}
	}

	public class Response {
		public int status = 200;
		public string message = "OK";
		public Headers headers = new Headers();
		public byte[] bytes = new byte[0];

		public string Text {
			get { return Encoding.UTF8.GetString(bytes ?? new byte[0]); }
			set { bytes = Encoding.UTF8.GetBytes(value ?? string.Empty); }
		}
	}

	public static class JsonSerializer {
		public static string Encode(object value) { return Newtonsoft.Json.JsonConvert.SerializeObject(value); }
	}
}
