// Stand-in for the java.util package (not the real thing): callers import the package (008 Util.cs,
// 013) but use none of its types, so it holds only this marker to make the namespace exist.
namespace java.util
{
    internal static class Namespace
    {
    }
}
