// Stand-in for DOTween (DG.Tweening): the game imports the namespace and calls nothing in it. A
// namespace only exists in a library through a type, hence this empty one.
namespace DG.Tweening
{
    internal static class NamespaceOnly
    {
    }
}
