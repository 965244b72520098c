namespace Alvotor.Sockets.TCP.HTTP.Client
{
  /// <summary>
  /// A response read by an HTTP client; its body stream appends chunked trailers to Headers.
  /// </summary>
  public class HttpClientResponse : HttpMessageBase
  {
  }
}
