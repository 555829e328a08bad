// Named by using lines only; nothing is used from it.
namespace Dalrovik.Platform.UserData
{
}
