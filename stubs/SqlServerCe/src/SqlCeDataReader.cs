// Stand-in for System.Data.SqlServerCe.SqlCeDataReader (SQL Server Compact), not the real thing:
// only the members GESCOMDAL calls, handed on to the ADO.NET reader it wraps (for example a
// SQLite reader, the embedded database served here).
namespace System.Data.SqlServerCe
{
    public class SqlCeDataReader
    {
        private readonly IDataReader _reader;

        public SqlCeDataReader(IDataReader reader)
        {
            _reader = reader;
        }

        public int FieldCount => _reader.FieldCount;

        public bool Read() => _reader.Read();

        public bool IsDBNull(int i) => _reader.IsDBNull(i);

        public string GetString(int i) => _reader.GetString(i);

        public DateTime GetDateTime(int i) => _reader.GetDateTime(i);

        public void Close() => _reader.Close();
    }
}
