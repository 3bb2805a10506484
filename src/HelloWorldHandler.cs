/*
 * Answers GET requests with status 200 OK and a plain greeting as the body.
 */
using HTTP;
using HTTP.Server;

public class HelloWorldHandler : HttpRequestHandler {
	public override void GET(Request request) {
		Response resp = request.response;
		
		resp.status = 200;
		resp.message = "OK";
		resp.Text = "Hello, World!";
	}
}
