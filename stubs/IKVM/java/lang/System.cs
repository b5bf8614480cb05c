// Stand-in for java.lang.System (not the real thing): System.out writes to the process's standard output.
namespace java.lang
{
    public static class System
    {
        public static readonly java.io.PrintStream @out = new java.io.PrintStream(global::System.Console.Out);
    }
}
