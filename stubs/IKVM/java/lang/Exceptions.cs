// Stand-in for the java.lang exception classes the repository throws or catches (not the real thing),
// in Java's hierarchy, over System.Exception.
namespace java.lang
{
    public class RuntimeException : global::System.Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class NumberFormatException : IllegalArgumentException
    {
        public NumberFormatException(string message) : base(message) { }
    }
}
