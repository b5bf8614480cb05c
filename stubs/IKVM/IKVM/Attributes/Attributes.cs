// Stand-in for the IKVM.Attributes metadata attributes (not the real thing): IKVM-compiled code carries
// them; nothing here reads them.
namespace IKVM.Attributes
{
    /// <summary>Java access flags (values of the class-file format).</summary>
    [System.Flags]
    public enum Modifiers : ushort
    {
        Private = 0x0002,
        Static = 0x0008,
        Final = 0x0010
    }

    public sealed class ModifiersAttribute : System.Attribute
    {
        public ModifiersAttribute(Modifiers modifiers) { }
    }

    public sealed class LineNumberTableAttribute : System.Attribute
    {
        public LineNumberTableAttribute(byte[] table) { }
        public LineNumberTableAttribute(ushort line) { }
    }

    public sealed class ThrowsAttribute : System.Attribute
    {
        public ThrowsAttribute(string[] classes) { }
    }
}
