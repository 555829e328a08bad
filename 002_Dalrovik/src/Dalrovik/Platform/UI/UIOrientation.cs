/*
 * Orientation for web views and video playback; the default is Portrait.
 */
namespace Dalrovik.Platform.UI
{
	public enum UIOrientation
	{
		Portrait = 0,
		Landscape = 1,
		Any = 2
	}
}
