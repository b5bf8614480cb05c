// Stand-in for java.lang.StringBuilder (not the real thing), over System.Text.StringBuilder.
namespace java.lang
{
    public sealed class StringBuilder : Object
    {
        private readonly global::System.Text.StringBuilder sb = new global::System.Text.StringBuilder();

        public StringBuilder append(string s) { sb.Append(s ?? "null"); return this; }
        public StringBuilder append(char c) { sb.Append(c); return this; }
        public StringBuilder append(int i) { sb.Append(i); return this; }
        public string toString() { return sb.ToString(); }
    }
}
