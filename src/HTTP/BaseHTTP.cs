/*
 * Declares BaseHTTP in the HTTP namespace as a class with no members.
 */
namespace HTTP {
	public class BaseHTTP {
	}
}
