using System;

namespace Alvotor.Sockets.TCP.HTTP {
	/// <summary>Contains a list of general methods </summary>
	public enum HttpMethod {
		/// <summary>Nonstandard method</summary>
		Unknown,
		/// <summary>Request information about the communication options available on the request/response chain identified by the Request-URI. This method allows the client to determine the options and/or requirements associated with a resource, or the capabilities of a server, without implying a resource action or initiating a resource retrieval.</summary>
		OPTIONS,
		/// <summary>Retrieves whatever information (in the form of an entity) is identified by the Request-URI. If the Request-URI refers to a data-producing process, it is the produced data which shall be returned as the entity in the response and not the source text of the process, unless that text happens to be the output of the process.</summary>
		GET,
		/// <summary>The HEAD method is identical to GET except that the server MUST NOT return a message-body in the response. The metainformation contained in the HTTP headers in response to a HEAD request SHOULD be identical to the information sent in response to a GET request.</summary>
		HEAD,
		/// <summary>The POST method is used to request that the origin server accept the entity enclosed in the request as a new subordinate of the resource identified by the Request-URI in the Request-Line.</summary>
		POST,
		/// <summary>The PUT method requests that the enclosed entity be stored under the supplied Request-URI. If the Request-URI refers to an already existing resource, the enclosed entity SHOULD be considered as a modified version of the one residing on the origin server.</summary>
		PUT,
		/// <summary>The DELETE method requests that the origin server delete the resource identified by the Request-URI.</summary>
		DELETE,
		/// <summary>The TRACE method is used to invoke a remote, application-layer loopback of the request message.</summary>
		TRACE,
		/// <summary>This specification reserves the method name CONNECT for use with a proxy that can dynamically switch to being a tunnel.</summary>
		CONNECT,
	}

	/// <summary>Type of HTTP protocol version.</summary>
	public enum HttpVersionMajor {
		/// <summary>Protocol identified is "HTTP/0".</summary>
		HTTP0 = 1,
		/// <summary>Protocol identified is "HTTP/1".</summary>
		HTTP1,
	}

	/// <summary>Contains a list of HTTP protocol versions</summary>
	public enum HttpVersion {
		/// <summary>Version is unrecognized by our parser.</summary>
		Unknown,
		/// <summary>Protocol identified as "HTTP/0.9".</summary>
		HTTP0_9,
		/// <summary>Protocol identified as "HTTP/1.0".</summary>
		HTTP1_0,
		/// <summary>Protocol identified as "HTTP/1.1".</summary>
		HTTP1_1,
		/// <summary>No version given.</summary>
		Undefined,
	}
}
