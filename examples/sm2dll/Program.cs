// Example for sm2dll: calls commfun.cipher as a host would; cipher prints the ciphertext of the text given (first argument).
using sm2dll;

class Program
{
    static void Main(string[] args)
    {
        commfun.cipher(args.Length > 0 ? args[0] : "IXBERO Network");
    }
}
