// Stand-in for the Swrve SDK's namespace that the game imports (Swrve.ResourceManagement); the game uses nothing from
// it. A namespace exists for another assembly only through a type in it, hence the placeholder.
namespace Swrve.ResourceManagement
{
    internal static class Placeholder { }
}
