// Stand-in for VoxelBusters' utility namespace (VoxelBusters.Utility): the game imports it but uses
// none of it. A namespace only exists in a library through a type, hence this empty one.
namespace VoxelBusters.Utility
{
    internal static class NamespaceOnly
    {
    }
}
