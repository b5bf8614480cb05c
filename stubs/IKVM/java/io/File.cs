// Stand-in for java.io.File (not the real thing): a path name, as the PDFBox stand-in loads it.
namespace java.io
{
    public class File : java.lang.Object
    {
        private readonly string _path;

        public File(string pathname)
        {
            _path = pathname;
        }

        public string getPath()
        {
            return _path;
        }
    }
}
