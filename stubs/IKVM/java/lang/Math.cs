// Stand-in for java.lang.Math (not the real thing), over System.Math.
namespace java.lang
{
    public static class Math
    {
        public static double pow(double a, double b) { return global::System.Math.Pow(a, b); }
    }
}
