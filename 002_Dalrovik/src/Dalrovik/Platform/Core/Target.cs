/*
 * Native library name as a constant; its value equals the name UIService passes to DllImport.
 */
namespace Dalrovik.Platform.Core
{
    public static class Target
    {
        public const string Library = "game";
    }
}
