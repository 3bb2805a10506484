/*
 * Builds the server with port 0, registers one handler at the root and another at "/json", and
 * starts it. Each path is then fetched over loopback, checking the status code and body, and for
 * "/json" the content type too. The server is stopped in finally, even when an assert fails.
 */
using System.Net.Http;
using HTTP.Server;
using Xunit;

public class HttpTests
{
	[Fact]
	public void J38_HandlersServedOverLoopbackAnswerWithTheirStatusBodyAndHeader()
	{
		HttpServer server = new HttpServer(0);
		server.Register("/", new HelloWorldHandler());
		server.Register("/json", new AnotherHelloWorldHandler());
		server.Start();
		try
		{
			using (HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }))
			{
				// The URL uses server.Port read after Start, not the 0 passed to the constructor.
				string root = "http://127.0.0.1:" + server.Port;
				HttpResponseMessage hello = client.GetAsync(root + "/").Result;
				Assert.Equal(200, (int)hello.StatusCode);
				Assert.Equal("Hello, World!", hello.Content.ReadAsStringAsync().Result);

				HttpResponseMessage json = client.GetAsync(root + "/json").Result;
				Assert.Equal(200, (int)json.StatusCode);
				Assert.Equal("{\"boo\":\"ya!\"}", json.Content.ReadAsStringAsync().Result);
				Assert.Equal("application/json", json.Content.Headers.ContentType.MediaType);
			}
		}
		finally
		{
			server.Stop();
		}
	}
}
