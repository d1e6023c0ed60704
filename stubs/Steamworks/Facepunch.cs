// Stand-in for the namespace Facepunch.Steamworks, which two game files name in a `using` line and
// take nothing from; it only has to exist.
namespace Facepunch.Steamworks
{
    internal static class NamespacePlaceholder
    {
    }
}
