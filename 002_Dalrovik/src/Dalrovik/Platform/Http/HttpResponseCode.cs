/*
 * Outcome codes for HTTP calls; Success is 0, the default value.
 */
namespace Dalrovik.Platform.Http
{
	public enum HttpResponseCode
	{
		Success = 0,
		NullHttpRequest = 1,
		TimedOut = 2,
		CannotConnectToHost = 3,
		NoConnection = 4,
		InternalError = 5,
		PlatformError = 6
	}
}
