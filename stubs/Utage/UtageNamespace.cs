// Stand-in for the namespace of Utage, a story engine (Utage is not available here): the cutscene
// files import it but call none of its members, so it holds no public type.
namespace Utage
{
    internal static class UtageNamespace
    {
    }
}
