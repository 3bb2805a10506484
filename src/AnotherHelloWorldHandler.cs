/*
 * Answers GET requests with a JSON object holding one key, sets the Content-Type header to
 * application/json, and leaves the default status untouched.
 */
using System;
using System.Collections;
using HTTP;
using HTTP.Server;

public class AnotherHelloWorldHandler : HttpRequestHandler {
	public override void GET(Request request) {
		Response resp = request.response;
		Hashtable json = new Hashtable();
		json["boo"] = "ya!";

		resp.Text = JsonSerializer.Encode(json);
		resp.headers.Set("Content-Type", "application/json");
	}
}
