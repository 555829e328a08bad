/*
 * Authentication state passed to AuthenticationStateChanged handlers; the default is
 * Authenticated.
 */
namespace Dalrovik.Platform.Social
{
	public enum SocialServiceState
	{
		Authenticated = 0,
		NotAuthenticated = 1
	}
}
