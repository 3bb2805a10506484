// Stand-in for the HTTP library's server (HTTP.Server): a small HTTP/1.1 server bound to
// 127.0.0.1 that hands each request to the HttpRequestHandler registered for its path (404
// otherwise) and closes the connection after the answer. Handlers run on worker threads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace HTTP.Server {
	/// <summary>
	/// Reads each request as a request line, header lines up to the first empty one, then a body of
	/// Content-Length bytes (none when that value does not parse). It finds the handler by the
	/// target's path alone, so a query string does not change the route. HEAD is answered by the
	/// GET handler without a body, a method with no override gets 405, and a handler that throws
	/// gets 500.
	/// </summary>
	public class HttpRequestHandler {
		public virtual void GET(Request request) { NotAllowed(request); }

		public virtual void POST(Request request) { NotAllowed(request); }

		public virtual void PUT(Request request) { NotAllowed(request); }

		public virtual void DELETE(Request request) { NotAllowed(request); }

		internal void Dispatch(Request request) {
			switch (request.method) {
			case "GET": case "HEAD": GET(request); break;
			case "POST": POST(request); break;
			case "PUT": PUT(request); break;
			case "DELETE": DELETE(request); break;
			default: NotAllowed(request); break;
			}
		}

		static void NotAllowed(Request request) {
			request.response.status = 405;
			request.response.message = "Method Not Allowed";
		}
	}

	public class HttpServer {
		readonly Dictionary<string, HttpRequestHandler> _handlers = new Dictionary<string, HttpRequestHandler>();
		TcpListener _listener;

		/// <summary>The port served; a server made with port 0 gets a free one on Start.</summary>
		public int Port { get; private set; }

		public HttpServer(int port = 0) { Port = port; }

		public void Register(string path, HttpRequestHandler handler) {
			lock (_handlers) _handlers[path] = handler;
		}

		public void Start() {
			_listener = new TcpListener(IPAddress.Loopback, Port);
			_listener.Start();
			Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
			AcceptLoop(_listener);
		}

		public void Stop() {
			if (_listener != null) _listener.Stop();
			_listener = null;
		}

		async void AcceptLoop(TcpListener listener) {
			try {
				while (true) {
					TcpClient client = await listener.AcceptTcpClientAsync();
					_ = Task.Run(() => Serve(client));
				}
			}
			catch (Exception) {
				// the listener was stopped
			}
		}

		void Serve(TcpClient client) {
			using (client)
			using (NetworkStream stream = client.GetStream()) {
				try {
					string[] requestLine = ReadLine(stream).Split(' ');
					if (requestLine.Length < 2) return;
					Headers headers = new Headers();
					for (string line = ReadLine(stream); line.Length > 0; line = ReadLine(stream)) {
						int colon = line.IndexOf(':');
						if (colon > 0) headers.Set(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
					}
					int length;
					int.TryParse(headers.Get("Content-Length"), out length);
					byte[] body = new byte[length];
					stream.ReadExactly(body);

					// An absolute target (a request sent through a proxy) keeps only its path.
					Uri uri = new Uri(new Uri("http://127.0.0.1:" + Port), requestLine[1]);
					Request request = new Request(requestLine[0], uri.ToString(), body) { headers = headers, response = new Response() };
					HttpRequestHandler handler;
					lock (_handlers) _handlers.TryGetValue(uri.AbsolutePath, out handler);
					try {
						if (handler != null) handler.Dispatch(request);
						else request.response = new Response { status = 404, message = "Not Found", Text = "Not Found" };
					}
					catch (Exception e) {
						UnityEngine.Debug.LogError(e);
						request.response = new Response { status = 500, message = "Internal Server Error" };
					}
					Write(stream, request.response, request.method != "HEAD");
				}
				catch (IOException) {
					// the client went away
				}
			}
		}

		static void Write(Stream stream, Response response, bool withBody) {
			byte[] body = response.bytes ?? new byte[0];
			response.headers.Set("Content-Length", body.Length.ToString());
			response.headers.Set("Connection", "close");
			StringBuilder head = new StringBuilder(string.Format("HTTP/1.1 {0} {1}\r\n", response.status, response.message));
			foreach (KeyValuePair<string, string> h in response.headers) head.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
			head.Append("\r\n");
			byte[] headBytes = Encoding.ASCII.GetBytes(head.ToString());
			stream.Write(headBytes, 0, headBytes.Length);
			if (withBody) stream.Write(body, 0, body.Length);
		}

		static string ReadLine(Stream stream) {
			StringBuilder line = new StringBuilder();
			for (int b = stream.ReadByte(); b >= 0 && b != '\n'; b = stream.ReadByte()) {
				if (b != '\r') line.Append((char)b);
			}
			return line.ToString();
		}
	}
}
