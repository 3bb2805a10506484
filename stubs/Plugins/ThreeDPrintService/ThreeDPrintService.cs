// Stand-in for the 3D-print service that ThreeDPrintingHandler orders prizes from: an HTTP.Server
// handler (serve it with HTTP.Server.HttpServer on 127.0.0.1) that takes a JSON POST
// {"email", "productCode"} with a Basic Authorization header, records the order and answers
// 201 with {"orderId"}; an order without email or product code is answered 400.
using System.Collections.Generic;
using HTTP;
using HTTP.Server;
using Newtonsoft.Json;

public class ThreeDPrintService : HttpRequestHandler {
	public class Order {
		public string orderId;
		public string email;
		public string productCode;
		public string authorization;
	}

	readonly List<Order> _orders = new List<Order>();

	/// <summary>The orders received so far, oldest first.</summary>
	public List<Order> Orders {
		get { lock (_orders) return new List<Order>(_orders); }
	}

	public override void POST(Request request) {
		Order order = null;
		try { order = JsonConvert.DeserializeObject<Order>(request.Text ?? ""); }
		catch (JsonException) {}

		Response response = request.response;
		response.headers.Set("Content-Type", "application/json");
		if (order == null || string.IsNullOrEmpty(order.email) || string.IsNullOrEmpty(order.productCode)) {
			response.status = 400;
			response.message = "Bad Request";
			response.Text = "{\"error\":\"email and productCode are required\"}";
			return;
		}

		order.authorization = request.headers.Get("Authorization");
		lock (_orders) {
			order.orderId = "order-" + (_orders.Count + 1);
			_orders.Add(order);
		}
		response.status = 201;
		response.message = "Created";
		response.Text = JsonConvert.SerializeObject(new { orderId = order.orderId });
	}
}
