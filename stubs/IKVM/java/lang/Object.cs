// Stand-in for IKVM's java.lang.Object (not the real thing): the base class IKVM-compiled Java classes derive from.
namespace java.lang
{
    public class Object
    {
    }
}
