/*
 * Which alert button was chosen; the default 0 is Yes.
 */
namespace Dalrovik.Platform.UI
{
	public enum AlertResponse
	{
		Yes = 0,
		No = 1,
		Neutral = 2
	}
}
