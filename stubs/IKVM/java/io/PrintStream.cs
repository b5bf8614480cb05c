// Stand-in for java.io.PrintStream (not the real thing): prints to a .NET TextWriter.
namespace java.io
{
    public class PrintStream : java.lang.Object
    {
        private readonly global::System.IO.TextWriter writer;

        public PrintStream(global::System.IO.TextWriter writer) { this.writer = writer; }

        public void print(string s) { writer.Write(s ?? "null"); writer.Flush(); }
        public void println(string s) { writer.WriteLine(s ?? "null"); writer.Flush(); }
    }
}
