/*
 * Reads and writes the T_HISTORIC table of a local SQLite history database through static methods.
 * Each method that touches the database opens its own connection from one shared connection string
 * and closes it before returning. Readers turn rows into HistoryItem objects, status lists or
 * counts, and writers insert, update or delete rows keyed by the integer Id or by FileId; child
 * rows point to their parent through ParentFileId. A paged listing takes two calls:
 * GetHistoryItemsRequest builds SQL text that GetHistoryItems then runs, while GetNumberOfPages
 * counts pages for the same filter. Most methods log and swallow exceptions and return an empty,
 * default or partial result.
 */
using PeldaRa.Configuration;
using PeldaRa.History.Core;
using OPI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;

namespace PeldaRa
{
    /// <summary>
    /// Holds no instance state. The only state it shares is the database file and the configuration
    /// singleton that AddHistoryItem and PurgeHistoric read, and PurgeHistoric also writes.
    /// </summary>
    public class DBHelperHistory
    {
        /// <summary>
        /// Runs once, before any static member is first used, so the historic database exists
        /// before the first query. If creation throws here, the type initializer fails and every
        /// later call into this class throws TypeInitializationException.
        /// </summary>
        static DBHelperHistory()
        {
            GESCOMUtility.CreateHistoricDatabase();
        }

        /// <summary>
        /// Runs caller-supplied SQL text, normally the string built by GetHistoryItemsRequest, and
        /// turns each row into a HistoryItem. The query must return every column read below,
        /// including IsFileSplitted, which the other readers in this class do not map. On any
        /// exception the rows already added are kept, the error is logged, and that partial list is
        /// returned.
        /// </summary>
        public static List<HistoryItem> GetHistoryItems(string query)
        {
            List<HistoryItem> historyItems = new List<HistoryItem>();
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    // A new connection is opened for each call and disposed by the using block, so
                    // no connection outlives the method.
                    connection.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                    {
                        using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                // The Status text must exactly match a StatusDocument member name,
                                // because Enum.Parse is called without ignoreCase. An unknown or
                                // empty status throws, which ends the loop, and the rows read
                                // before it are still returned.
                                string image = HelperHistory.GetImageByStatus((GESCOMEnum.StatusDocument)Enum.Parse(typeof(GESCOMEnum.StatusDocument), dataReader["Status"].ToString()));
                                // If calling @_ on the message text returns a non-empty string,
                                // that result is stored. Otherwise the raw column text is kept, so
                                // an empty column stays empty.
                                string infoMessage = !string.IsNullOrEmpty(dataReader["InfoMessage"].ToString().@_()) ? dataReader["InfoMessage"].ToString().@_() : dataReader["InfoMessage"].ToString();
                                // Id must parse as an int. IsFileSplitted must parse with
                                // bool.Parse, which accepts "true" or "false" in any case. A NULL
                                // in either column reads as DBNull, whose ToString is empty, so
                                // the parse throws. The ?. on the date columns never sees null,
                                // because the reader indexer returns DBNull.Value, which turns
                                // into an empty string.
                                HistoryItem itemToAdd = new HistoryItem()
                                {
                                    LogId = int.Parse(dataReader["Id"].ToString()),
                                    FileId = dataReader["FileId"].ToString(),
                                    Title = dataReader["Title"].ToString(),
                                    ParentFileId = dataReader["ParentFileId"].ToString(),
                                    IsFileSplitted = bool.Parse(dataReader["IsFileSplitted"].ToString()),
                                    Author = dataReader["Author"].ToString(),
                                    PrintDate = dataReader["PrintDate"]?.ToString(),
                                    BeginProcessing = dataReader["BeginProcessing"]?.ToString(),
                                    EndProcessing = dataReader["EndProcessing"]?.ToString(),
                                    Status = dataReader["Status"].ToString(),
                                    Image = image,
                                    InfoMessage = infoMessage,
                                    OutputType = dataReader["OutputType"].ToString(),
                                    IdOutput = dataReader["IdOutput"].ToString(),
                                    RootPathOrDmsAdress = dataReader["RootPathOrDmsAdress"].ToString(),
                                    OutputPath = dataReader["OutputPath"].ToString(),
                                    FileNameOrId = dataReader["FileNameOrId"].ToString(),
                                    NumberOfPages = dataReader["NumberOfPages"].ToString(),
                                    FileIndex = dataReader["FileIndex"].ToString(),
                                    Model = dataReader["Model"].ToString()
                                };
                                historyItems.Add(itemToAdd);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged with an empty message, and the method still returns a list.
                // A failed query therefore looks the same to the caller as an empty or truncated
                // result.
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
            return historyItems;
        }

        #region getter
        /// <summary>
        /// Request to get all items in historic database
        /// </summary>
        /// <returns></returns>
        public static string GetHistoryItemsRequest(string parentFileId, string numSelectedPage, string nbItemsPerPage, string sortField, bool sortAscending, FilterObject filter = null)
        {
            // If building the text throws, this stays empty, and the empty string is what gets
            // logged and returned.
            string requestQuery = string.Empty;
            // An unparsable page number or page size leaves 0 in the out variable.
            int.TryParse(numSelectedPage, out int pageNumber);
            int.TryParse(nbItemsPerPage, out int itemsPerPage);
            // The offset is zero-based. For example, page 3 with 20 items per page gives (3 - 1) *
            // 20 = 40, so the page starts at the 41st FileId. Page 0, or an unparsable page, with
            // 20 per page gives -20.
            int offSet = (pageNumber - 1) * itemsPerPage;
            // The sort field goes through a fixed list of column names before it is placed in
            // ORDER BY. An unknown name becomes null, which selects the default ordering below.
            sortField = GetSortColumn(sortField);
            try
            {
                // Each entry is a complete SQL fragment. All entries are later joined with AND
                // inside the inner subquery, which decides which FileIds belong on the page.
                List<string> listWhereConditions = new List<string> { };

                // The query has two levels. The inner SELECT groups rows by FileId, then filters,
                // orders and pages those FileIds. The outer SELECT returns every history row of
                // the chosen FileIds. A file with several rows therefore counts once toward the
                // page size but comes back with all its rows.
                requestQuery = "Select * from T_HISTORIC where FileId in (Select FileId from T_HISTORIC ";               

                // Single quotes in user text are doubled before concatenation, so l'offre becomes
                // l''offre and stays inside one SQL string literal.
                if (filter != null && !filter.isNullFilterObject())
                {
                    // The value "StatusDoc.All" in Status, Output, InfoMessage or Model means no
                    // restriction on that column. Status uses LIKE without wildcards, so it
                    // matches the whole value, ignoring ASCII case in SQLite. Title is wrapped in
                    // % so it matches anywhere in the title.
                    if (!string.IsNullOrEmpty(filter.Status) && filter.Status != "StatusDoc.All") listWhereConditions.Add("Status like '" + filter.Status.Replace("'", "''") + "'");
                    if (!string.IsNullOrEmpty(filter.Title)) listWhereConditions.Add("Title like '%" + filter.Title.Replace("'", "''") + "%'");
                    // The nullable date bounds are tested through ToString, which is empty when no
                    // value is set. The upper bound hard-codes 23:59:59, so the To date includes
                    // its whole day. The values compare as text, which orders correctly because
                    // the writers in this class store dates in the same yyyy-MM-dd HH:mm:ss
                    // layout.
                    if (!string.IsNullOrEmpty(filter.EndProcessingFrom.ToString())) listWhereConditions.Add("EndProcessing >= '" + filter.EndProcessingFrom.Value.ToString("yyyy-MM-dd HH:mm:ss") + "'");
                    if (!string.IsNullOrEmpty(filter.EndProcessingTo.ToString())) listWhereConditions.Add("EndProcessing <= '" + filter.EndProcessingTo.Value.ToString("yyyy-MM-dd 23:59:59") + "'");
                    // The page-count bounds follow the same pattern: an unset nullable value gives
                    // an empty string and adds no condition.
                    if (!string.IsNullOrEmpty(filter.NumberOfPagesFrom.ToString())) listWhereConditions.Add("NumberOfPages >= '" + filter.NumberOfPagesFrom + "'");
                    if (!string.IsNullOrEmpty(filter.NumberOfPagesTo.ToString())) listWhereConditions.Add("NumberOfPages <= '" + filter.NumberOfPagesTo + "'");
                    if (!string.IsNullOrEmpty(filter.Output) && filter.Output != "StatusDoc.All") listWhereConditions.Add("RootPathOrDmsAdress like '" + filter.Output.Replace("'", "''") + "'");
                    if (!string.IsNullOrEmpty(filter.InfoMessage) && filter.InfoMessage != "StatusDoc.All") listWhereConditions.Add("InfoMessage like '" + filter.InfoMessage.Replace("'", "''") + "'");
                    // The Model condition is built last because it copies every condition gathered
                    // so far. With earlier conditions c1 and c2, the WHERE becomes: c1 AND c2 AND
                    // Model like X or ParentFileId is null and IsFileSplitted = 'true' and FileId
                    // in (...) AND c1 AND c2. Since AND binds tighter than OR, the copy makes c1
                    // and c2 apply to the second branch too. That branch matches a split top-level
                    // row when any of its children has the model.
                    if (!string.IsNullOrEmpty(filter.Model) && filter.Model != "StatusDoc.All") {
                        // The joining AND is only added when earlier conditions exist, so when
                        // Model is the only filter its fragment does not end with a dangling AND.
                        string and = string.Empty;
                        if (listWhereConditions.Any()) and = " AND ";
                        listWhereConditions.Add("Model like '" + filter.Model.Replace("'", "''") + "' or ParentFileId is null and IsFileSplitted = 'true' and FileId in (Select ParentFileId from T_historic where Model like '" + filter.Model.Replace("'", "''") + "')" + and + string.Join(" AND ", listWhereConditions.ToArray()));
                    }
                        
                } 
                
                if (listWhereConditions.Count > 0)
                    requestQuery += " WHERE " + string.Join(" AND ", listWhereConditions.ToArray());        
                
                // Grouping by FileId makes each file a single candidate. The HAVING clause below
                // then tests the ParentFileId of the row SQLite keeps for each group.
                requestQuery += " Group By FileId";

                // With a parentFileId, the page lists that parent's children; the id is
                // quote-escaped like the filter values. Without one, it lists top-level files,
                // whose ParentFileId is NULL or empty.
                if (!string.IsNullOrEmpty(parentFileId)) requestQuery += " Having ParentFileId = '" + parentFileId.Replace("'", "''") + "'";
                else requestQuery += " Having (ParentFileId is null or  ParentFileId = '')";

                if (string.IsNullOrEmpty(sortField)) 
                {
                    // By default, files whose Status is InProgress come first, then the most
                    // recent EndProcessing. Concatenating the enum value writes its member name
                    // into the SQL.
                    requestQuery += " ORDER BY CASE Status WHEN '"+GESCOMEnum.StatusDocument.InProgress+"' THEN 1 ELSE 0 END DESC, ENDProcessing DESC ";
                }
                else
                {
                    string sortAscendingToString = sortAscending ? "ASC" : "DESC";
                    requestQuery += " ORDER BY " + sortField + " " + sortAscendingToString;
                }

                // This uses the SQLite "LIMIT offset, count" form: skip offSet FileIds, then take
                // itemsPerPage. The closing parenthesis ends the inner subquery opened by "FileId
                // in (".
                requestQuery += " limit " + offSet + " , " + itemsPerPage + " ) ";

                // The ordering is repeated on the outer query because the FileId IN (...) test
                // does not carry the subquery's order over. Without it, the rows of the page could
                // come back in any order.
                if (string.IsNullOrEmpty(sortField))
                {
                    requestQuery += " ORDER BY CASE Status WHEN '" + GESCOMEnum.StatusDocument.InProgress + "' THEN 1 ELSE 0 END DESC, ENDProcessing DESC ";
                }
                else
                {
                    string sortAscendingToString = sortAscending ? "ASC" : "DESC";
                    requestQuery += " ORDER BY " + sortField + " " + sortAscendingToString;
                }
            }
            catch (Exception e)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), e);
            }
            // The full SQL text is logged at Info level, including every filter value.
            LogFileManager.Info("Begin GetHistoryItemsRequest : " + requestQuery, typeof(DBHelperHistory));
            return requestQuery;
        }

        /// <summary>
        /// Returns the stored spelling of an allowed column, matched case-insensitively after
        /// trimming. For example " title " maps to "Title", while "Title DESC" matches nothing and
        /// gives null. Null or empty input is returned unchanged, and the caller then uses its
        /// default ordering.
        /// </summary>
        private static string GetSortColumn(string sortField)
        {
            if (string.IsNullOrEmpty(sortField)) return sortField;
            string[] columns = { "Id", "FileId", "Title", "ParentFileId", "IsFileSplitted", "Author", "PrintDate", "BeginProcessing", "EndProcessing", "Status", "InfoMessage", "OutputType", "IdOutput", "RootPathOrDmsAdress", "OutputPath", "FileNameOrId", "NumberOfPages", "FileIndex", "Model" };
            return columns.FirstOrDefault(c => string.Equals(c, sortField.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Get the HistoryItem (with data) by giving a fileId
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public static List<HistoryItem> GetHistoryItemWithDataByFileId(string fileId)
        {
            List<HistoryItem> historyItems = new List<HistoryItem>();
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    connection.Open();
                    // In SQLite, "FileIndex not null" means IS NOT NULL. Rows whose FileIndex is
                    // an empty string still match; only NULL ones are dropped. FileId is bound as
                    // a parameter. As in the other readers, a parse failure stops the loop, and
                    // the rows already read are returned.
                    string query = "Select * FROM T_HISTORIC where FileId= @fileId and FileIndex not null";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@fileId", DbType.String) { Value = fileId });
                        using (var dataReader = cmd.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                string image = HelperHistory.GetImageByStatus((GESCOMEnum.StatusDocument)Enum.Parse(typeof(GESCOMEnum.StatusDocument), dataReader["Status"].ToString()));
                                string infoMessage = !string.IsNullOrEmpty(dataReader["InfoMessage"].ToString().@_()) ? dataReader["InfoMessage"].ToString().@_() : dataReader["InfoMessage"].ToString();
                                // IsFileSplitted is not read here, so these items keep the
                                // HistoryItem default for it.
                                HistoryItem itemToAdd = new HistoryItem()
                                {
                                    LogId = int.Parse(dataReader["Id"].ToString()),
                                    FileId = dataReader["FileId"].ToString(),
                                    Title = dataReader["Title"].ToString(),
                                    ParentFileId = dataReader["ParentFileId"].ToString(),
                                    Author = dataReader["Author"].ToString(),
                                    PrintDate = dataReader["PrintDate"]?.ToString(),
                                    BeginProcessing = dataReader["BeginProcessing"]?.ToString(),
                                    EndProcessing = dataReader["EndProcessing"]?.ToString(),
                                    Status = dataReader["Status"].ToString(),
                                    Image = image,
                                    InfoMessage = infoMessage,
                                    OutputType = dataReader["OutputType"].ToString(),
                                    IdOutput = dataReader["IdOutput"].ToString(),
                                    RootPathOrDmsAdress = dataReader["RootPathOrDmsAdress"].ToString(),
                                    OutputPath = dataReader["OutputPath"].ToString(),
                                    FileNameOrId = dataReader["FileNameOrId"].ToString(),
                                    NumberOfPages = dataReader["NumberOfPages"].ToString(),
                                    FileIndex = dataReader["FileIndex"].ToString(),
                                    Model = dataReader["Model"].ToString()
                                };
                                historyItems.Add(itemToAdd);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
            return historyItems;
        }

        /// <summary>
        /// Returns the rows of one FileId whose status needs attention. When status is "Warning",
        /// only Warning rows come back. Any other value, including null, returns Error and
        /// WaitingValidation rows.
        /// </summary>
        public static List<HistoryItem> GetHistoryItemsByFileId(string fileId, string status)
        {
            List<HistoryItem> historyItems = new List<HistoryItem>();
            string query = string.Empty;
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    connection.Open();
                    // The status names are concatenated from enum members and are not user input;
                    // only fileId is a bound parameter.
                    if (status == GESCOMEnum.StatusDocument.Warning.ToString())
                        query = "Select * FROM T_HISTORIC where FileId= @fileId and Status = '" + GESCOMEnum.StatusDocument.Warning.ToString() + "' ";
                    else
                        query = "Select * FROM T_HISTORIC where FileId= @fileId and (Status = '" + GESCOMEnum.StatusDocument.Error.ToString() + "' or Status = '" + GESCOMEnum.StatusDocument.WaitingValidation.ToString() + "') ";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@fileId", DbType.String) { Value = fileId });
                        using (var dataReader = cmd.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                string image = HelperHistory.GetImageByStatus((GESCOMEnum.StatusDocument)Enum.Parse(typeof(GESCOMEnum.StatusDocument), dataReader["Status"].ToString()));
                                string infoMessage = !string.IsNullOrEmpty(dataReader["InfoMessage"].ToString().@_()) ? dataReader["InfoMessage"].ToString().@_() : dataReader["InfoMessage"].ToString();
                                HistoryItem itemToAdd = new HistoryItem()
                                {
                                    LogId = int.Parse(dataReader["Id"].ToString()),
                                    FileId = dataReader["FileId"].ToString(),
                                    Title = dataReader["Title"].ToString(),
                                    ParentFileId = dataReader["ParentFileId"].ToString(),
                                    Author = dataReader["Author"].ToString(),
                                    PrintDate = dataReader["PrintDate"]?.ToString(),
                                    BeginProcessing = dataReader["BeginProcessing"]?.ToString(),
                                    EndProcessing = dataReader["EndProcessing"]?.ToString(),
                                    Status = dataReader["Status"].ToString(),
                                    Image = image,
                                    InfoMessage = infoMessage,
                                    OutputType = dataReader["OutputType"].ToString(),
                                    IdOutput = dataReader["IdOutput"].ToString(),
                                    RootPathOrDmsAdress = dataReader["RootPathOrDmsAdress"].ToString(),
                                    OutputPath = dataReader["OutputPath"].ToString(),
                                    FileNameOrId = dataReader["FileNameOrId"].ToString(),
                                    NumberOfPages = dataReader["NumberOfPages"].ToString(),
                                    FileIndex = dataReader["FileIndex"].ToString(),
                                    Model = dataReader["Model"].ToString()
                                };
                                historyItems.Add(itemToAdd);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
            return historyItems;
        }

        /// <summary>
        /// Get the HistoryItem by giving a fileId
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public static HistoryItem GetHistoryItem(string fileId)
        {
            // A new, empty HistoryItem is returned rather than null when no row matches or an
            // error occurs. Callers must check a field such as FileId to tell whether a row was
            // found.
            HistoryItem historyItem = new HistoryItem();
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    connection.Open();
                    string query = "Select * FROM T_HISTORIC where FileId= @fileId";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@fileId", DbType.String) { Value = fileId });
                        using (var dataReader = cmd.ExecuteReader())
                        {
                            // When several rows share the FileId, only the first one the reader
                            // returns is mapped.
                            if (dataReader.Read())
                            {
                                string image = HelperHistory.GetImageByStatus((GESCOMEnum.StatusDocument)Enum.Parse(typeof(GESCOMEnum.StatusDocument), dataReader["Status"].ToString()));
                                string infoMessage = !string.IsNullOrEmpty(dataReader["InfoMessage"].ToString().@_()) ? dataReader["InfoMessage"].ToString().@_() : dataReader["InfoMessage"].ToString();
                                historyItem = new HistoryItem()
                                {
                                    LogId = int.Parse(dataReader["Id"].ToString()),
                                    FileId = dataReader["FileId"].ToString(),
                                    Title = dataReader["Title"].ToString(),
                                    ParentFileId = dataReader["ParentFileId"].ToString(),
                                    Author = dataReader["Author"].ToString(),
                                    PrintDate = dataReader["PrintDate"]?.ToString(),
                                    BeginProcessing = dataReader["BeginProcessing"]?.ToString(),
                                    EndProcessing = dataReader["EndProcessing"]?.ToString(),
                                    Status = dataReader["Status"].ToString(),
                                    Image = image,
                                    InfoMessage = infoMessage,
                                    OutputType = dataReader["OutputType"].ToString(),
                                    IdOutput = dataReader["IdOutput"].ToString(),
                                    RootPathOrDmsAdress = dataReader["RootPathOrDmsAdress"].ToString(),
                                    OutputPath = dataReader["OutputPath"].ToString(),
                                    FileNameOrId = dataReader["FileNameOrId"].ToString(),
                                    NumberOfPages = dataReader["NumberOfPages"].ToString(),
                                    FileIndex = dataReader["FileIndex"].ToString(),
                                    Model = dataReader["Model"].ToString()
                                };
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
            return historyItem;
        }

        /// <summary>
        /// Lists the direct children of a parent as CustomObject values built from FileId, Status
        /// and Title, one entry per child row. A child with several rows therefore appears several
        /// times. UpdateHistoryItem uses this list to check whether every child is in Warning.
        /// </summary>
        public static List<CustomObject> GetHistoryChildrenStatus(string fileId)
        {
            List<CustomObject> historyItemStatus = new List<CustomObject>();
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    connection.Open();
                    string query = "Select FileId, Status, Title FROM T_HISTORIC where ParentFileId = @fileId";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@fileId", DbType.String) { Value = fileId });
                        using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                        {
                            // These locals are declared once outside the loop, and each iteration
                            // overwrites them before building a new CustomObject.
                            string key;
                            string value;
                            string title;
                            while (dataReader.Read())
                            {
                                key = dataReader["FileId"].ToString();
                                value = dataReader["Status"].ToString();
                                title = dataReader["Title"].ToString();
                                historyItemStatus.Add(new CustomObject(key, value, title));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
            return historyItemStatus;
        }

        /// <summary>
        /// Returns the Status of every row that shares the FileId, duplicates included; the list is
        /// empty when none match or on error.
        /// </summary>
        public static List<string> GetHistoryItemsStatus(string fileId)
        {
            List<string> historyItemsStatus = new List<string>();
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    connection.Open();
                    string query = "Select Status FROM T_HISTORIC where FileId = @fileId";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@fileId", DbType.String) { Value = fileId });
                        using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                historyItemsStatus.Add(dataReader["Status"].ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
            return historyItemsStatus;
        }

        /// <summary>
        /// Finds every FileId that has at least one Warning row. For those files it returns one
        /// entry per distinct (FileId, Status) pair. A file with both Warning and Success rows
        /// therefore gives two entries, and a file with no Warning row gives none.
        /// </summary>
        public static List<CustomObject> GetHistoryFileIdStatus()
        {
            List<CustomObject> historyItemsFileId = new List<CustomObject>();
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    connection.Open();
                    string query = "Select Status, FileId from t_historic where FileId IN (Select distinct FileId from t_historic where Status ='" + GESCOMEnum.StatusDocument.Warning + "') GROUP BY FileId,Status";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                    {
                        using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                        {
                            string key;
                            string value;
                            while (dataReader.Read())
                            {
                                key = dataReader["FileId"].ToString();
                                value = dataReader["Status"].ToString();
                                historyItemsFileId.Add(new CustomObject(key, value));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
            return historyItemsFileId;
        }
        
        /// <summary>
        /// Inserts one row with a newly computed Id and returns that Id. When a parent is given,
        /// the parent's rows are then marked as split.
        /// </summary>
        public static int AddHistoryItem(HistoryItem historyItem)
        {
            // If the insert fails, the method returns -1, even when the Id had already been read.
            int logId = -1;
            // A self-reference, where FileId and ParentFileId are both "A", is stored as NULL. The
            // row then counts as top level in the queries that test "ParentFileId is null".
            string parentFileId = historyItem.ParentFileId == historyItem.FileId ? null : historyItem.ParentFileId;
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    LogFileManager.Info("Begin AddHistoryItem", typeof(DBHelperHistory));
                    connection.Open();
                    string query = "INSERT INTO T_HISTORIC(Id,FileId,Title,ParentFileId,Author,PrintDate,BeginProcessing, EndProcessing,Status,InfoMessage,OutputType,IdOutput, RootPathOrDmsAdress, OutputPath, FileNameOrId,NumberOfPages,FileIndex,Model) " +
                        "VALUES (@Id,@FileId,@Title,@ParentFileId,@Author,@PrintDate,@BeginProcessing,@EndProcessing,@Status,@InfoMessage,@OutputType,@IdOutput,@RootPathOrDmsAdress,@OutputPath,@FileNameOrId,@NumberOfPages,@FileIndex,@Model)";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                    {
                        // The Id is read on a separate connection just before the insert, as
                        // MAX(Id) + 1. For example, a largest Id of 41 gives 42, and an empty
                        // table gives 0. If that read fails, it also returns 0.
                        logId = GetMaxIdHistoryItem();
                        cmd.Parameters.Add(new SQLiteParameter("@Id", DbType.Int32) { Value = logId });
                        cmd.Parameters.Add(new SQLiteParameter("@FileId", DbType.String) { Value = historyItem.FileId });
                        cmd.Parameters.Add(new SQLiteParameter("@Title", DbType.StringFixedLength) { Value = historyItem.Title });
                        cmd.Parameters.Add(new SQLiteParameter("@ParentFileId", DbType.String) { Value = parentFileId });
                        cmd.Parameters.Add(new SQLiteParameter("@Author", DbType.String) { Value = historyItem.Author });
                        // PrintDate is parsed with the culture named by the configured language
                        // preference and rewritten as yyyy-MM-dd HH:mm:ss, so it sorts and
                        // compares as text. EndProcessing is parsed with the current thread
                        // culture instead. An unparsable value throws before the insert runs, and
                        // -1 is returned.
                        cmd.Parameters.Add(new SQLiteParameter("@PrintDate", DbType.DateTime) { Value = string.IsNullOrEmpty(historyItem.PrintDate) ? null : DateTime.Parse(historyItem.PrintDate, new CultureInfo(GescomConfiguration.Instance.Preferences.Langue)).ToString("yyyy-MM-dd HH:mm:ss") });
                        // BeginProcessing is always the local time of the insert, whatever the
                        // item holds.
                        cmd.Parameters.Add(new SQLiteParameter("@BeginProcessing", DbType.DateTime) { Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
                        cmd.Parameters.Add(new SQLiteParameter("@EndProcessing", DbType.DateTime) { Value = string.IsNullOrEmpty(historyItem.EndProcessing) ? null : DateTime.Parse(historyItem.EndProcessing).ToString("yyyy-MM-dd HH:mm:ss") });
                        cmd.Parameters.Add(new SQLiteParameter("@Status", DbType.String) { Value = historyItem.Status });
                        cmd.Parameters.Add(new SQLiteParameter("@InfoMessage", DbType.String) { Value = historyItem.InfoMessage });
                        cmd.Parameters.Add(new SQLiteParameter("@OutputType", DbType.String) { Value = historyItem.OutputType });
                        cmd.Parameters.Add(new SQLiteParameter("@IdOutput", DbType.String) { Value = historyItem.IdOutput });
                        cmd.Parameters.Add(new SQLiteParameter("@RootPathOrDmsAdress", DbType.String) { Value = historyItem.RootPathOrDmsAdress });
                        cmd.Parameters.Add(new SQLiteParameter("@OutputPath", DbType.String) { Value = historyItem.OutputPath });
                        cmd.Parameters.Add(new SQLiteParameter("@FileNameOrId", DbType.String) { Value = historyItem.FileNameOrId });
                        cmd.Parameters.Add(new SQLiteParameter("@NumberOfPages", DbType.Int32) { Value = historyItem.NumberOfPages });
                        cmd.Parameters.Add(new SQLiteParameter("@FileIndex", DbType.String) { Value = historyItem.FileIndex });
                        cmd.Parameters.Add(new SQLiteParameter("@Model", DbType.String) { Value = historyItem.Model });
                        // IsFileSplitted is not in the column list, so new rows get whatever
                        // default the table defines for it.
                        cmd.ExecuteNonQuery();
                        LogFileManager.Info("End AddHistoryItem", typeof(DBHelperHistory));
                    }
                }
                // The split flag is set only after the insert connection has been disposed.
                // UpdateIsFileSplittedHistoryItem logs its own errors, so a failure there still
                // returns the new Id.
                if (!string.IsNullOrEmpty(parentFileId)) UpdateIsFileSplittedHistoryItem(parentFileId);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
                logId = -1;
            }
            return logId;
        }

        /// <summary>
        /// Writes the item's status, message and output fields to the row whose Id equals LogId,
        /// and sets EndProcessing to now. Title, Author, PrintDate, BeginProcessing, ParentFileId
        /// and NumberOfPages are left unchanged. fromValidation is only passed through to
        /// SendFileToCancel.
        /// </summary>
        public static void UpdateHistoryItem(HistoryItem historyItem, bool fromValidation = false)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    LogFileManager.Info("Begin UpdateHistoryItem", typeof(DBHelperHistory));

                    // SendFileToCancel is called for Error rows whose message is not
                    // DocumentSplited, and for every WaitingValidation row. It runs before the
                    // database write. InfoMessage must not be null: Contains on null throws, which
                    // skips the update entirely and is only logged.
                    if ((historyItem.Status == GESCOMEnum.StatusDocument.Error.ToString() && !historyItem.InfoMessage.Contains(GESCOMEnum.ErrorMessage.DocumentSplited.ToString())) || historyItem.Status == GESCOMEnum.StatusDocument.WaitingValidation.ToString())
                        HelperHistory.SendFileToCancel(historyItem, fromValidation, false);

                    // A split parent whose children are all in Warning is stored as Error. All()
                    // returns true for an empty list, so a parent with no child rows, or whose
                    // child lookup failed, also becomes Error. The change is made on the caller's
                    // HistoryItem object.
                    if (historyItem.InfoMessage.Contains(GESCOMEnum.ErrorMessage.DocumentSplited.ToString()))
                    {
                        if (GetHistoryChildrenStatus(historyItem.FileId).All(c => c.Value == GESCOMEnum.StatusDocument.Warning.ToString()))
                            historyItem.Status = GESCOMEnum.StatusDocument.Error.ToString();
                    }

                    // The connection opens only after the cancel call and the child lookup, which
                    // uses its own connection.
                    connection.Open();
                    // LogId is an int concatenated into the WHERE clause. An Id that matches no
                    // row makes the update do nothing, without any error.
                    string query = "UPDATE  T_HISTORIC SET EndProcessing = @EndProcessing,Status = @Status,InfoMessage = @InfoMessage,OutputType = @OutputType,IdOutput = @IdOutput, RootPathOrDmsAdress = @RootPathOrDmsAdress, OutputPath = @OutputPath, FileNameOrId = @FileNameOrId,FileIndex = @FileIndex, Model = @Model where Id =" + historyItem.LogId;
                    using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@EndProcessing", DbType.DateTime) { Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
                        cmd.Parameters.Add(new SQLiteParameter("@Status", DbType.String) { Value = historyItem.Status });
                        cmd.Parameters.Add(new SQLiteParameter("@InfoMessage", DbType.String) { Value = historyItem.InfoMessage });
                        cmd.Parameters.Add(new SQLiteParameter("@OutputType", DbType.String) { Value = historyItem.OutputType });
                        cmd.Parameters.Add(new SQLiteParameter("@IdOutput", DbType.String) { Value = historyItem.IdOutput });
                        cmd.Parameters.Add(new SQLiteParameter("@RootPathOrDmsAdress", DbType.String) { Value = historyItem.RootPathOrDmsAdress });
                        cmd.Parameters.Add(new SQLiteParameter("@OutputPath", DbType.String) { Value = historyItem.OutputPath });
                        cmd.Parameters.Add(new SQLiteParameter("@FileNameOrId", DbType.String) { Value = historyItem.FileNameOrId });
                        cmd.Parameters.Add(new SQLiteParameter("@FileIndex", DbType.String) { Value = historyItem.FileIndex });
                        cmd.Parameters.Add(new SQLiteParameter("@Model", DbType.String) { Value = historyItem.Model });
                        cmd.ExecuteNonQuery();
                        LogFileManager.Info("End UpdateHistoryItem", typeof(DBHelperHistory));
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
        }

        /// <summary>
        /// Replaces FileIndex on the row with this Id, but only when that FileIndex is already
        /// non-NULL. Rows without an index keep NULL.
        /// </summary>
        public static void UpdateFileIndexHistoryItem(HistoryItem historyItem)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    LogFileManager.Info("Begin UpdateFileIndexHistoryItem", typeof(DBHelperHistory));
                    connection.Open();
                    string query = "UPDATE  T_HISTORIC SET FileIndex = @fileIndex where Id ='" + historyItem.LogId + "' and FileIndex not Null";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@fileIndex", DbType.String) { Value = historyItem.FileIndex });
                        cmd.ExecuteNonQuery();
                        LogFileManager.Info("End UpdateFileIndexHistoryItem", typeof(DBHelperHistory));
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
        }

        /// <summary>
        /// Clears FileIndex to an empty string and sets ParentFileId to NULL, so the row shows up
        /// among top-level files again. Because an empty FileIndex is not NULL,
        /// GetHistoryItemWithDataByFileId still returns this row.
        /// </summary>
        public static void UpdateFileIndexToRevalidateHistoryItem(HistoryItem historyItem)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    LogFileManager.Info("Begin UpdateFileIndexHistoryItem", typeof(DBHelperHistory));
                    connection.Open();
                    string query = "UPDATE  T_HISTORIC SET FileIndex = '', ParentFileId = NULL where Id ='" + historyItem.LogId + "'";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                    {
                        cmd.ExecuteNonQuery();
                        LogFileManager.Info("End UpdateFileIndexHistoryItem", typeof(DBHelperHistory));
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
        }

        /// <summary>
        /// Overwrites only the Model column of the row with this Id.
        /// </summary>
        public static void UpdateModel(HistoryItem historyItem)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    LogFileManager.Info("Begin UpdateModel", typeof(DBHelperHistory));
                    connection.Open();
                    string query = "UPDATE  T_HISTORIC SET Model = @Model where Id ='" + historyItem.LogId + "'";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@Model", DbType.String) { Value = historyItem.Model });
                        cmd.ExecuteNonQuery();
                        LogFileManager.Info("End UpdateModel", typeof(DBHelperHistory));
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
        }

        /// <summary>
        /// Touches only the top-level rows of a FileId, where ParentFileId is NULL; rows stored
        /// with an empty ParentFileId are not matched. With updateEndProcessDate true, a non-empty
        /// status sets Status and EndProcessing, and an empty status sets EndProcessing alone. With
        /// updateEndProcessDate false, only Status is set.
        /// </summary>
        public static void UpdateStatusParentHistoryItem(string fileId, string status, bool updateEndProcessDate)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    LogFileManager.Info("Begin UpdateStatusParentHistoryItem", typeof(DBHelperHistory));
                    connection.Open();
                    string query = string.Empty;
                    if (updateEndProcessDate)
                    {
                        if (!string.IsNullOrEmpty(status))
                           query = "UPDATE  T_HISTORIC SET Status = @status,EndProcessing = @EndProcessing where FileId = @fileId and ParentFileId is Null";
                        else
                           query = "UPDATE  T_HISTORIC SET EndProcessing = @EndProcessing where FileId = @fileId and ParentFileId is Null";
                    }
                    else
                        query = "UPDATE  T_HISTORIC SET Status = @status where FileId = @fileId and ParentFileId is Null";

                    using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                    {
                        // The optional parameters are added under the same conditions that chose
                        // the placeholders in the query text above.
                        cmd.Parameters.Add(new SQLiteParameter("@fileId", DbType.String) { Value = fileId });
                        if (!string.IsNullOrEmpty(status))
                            cmd.Parameters.Add(new SQLiteParameter("@status", DbType.String) { Value = status });
                        if (updateEndProcessDate)
                            cmd.Parameters.Add(new SQLiteParameter("@EndProcessing", DbType.DateTime) { Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
                        cmd.ExecuteNonQuery();
                    }
                    LogFileManager.Info("End UpdateStatusParentHistoryItem", typeof(DBHelperHistory));
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
        }

        /// <summary>
        /// Sets IsFileSplitted to the text 'true' on every row of the FileId. The listing filter
        /// compares against this same text, and GetHistoryItems reads it back with bool.Parse.
        /// </summary>
        public static void UpdateIsFileSplittedHistoryItem(string fileId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    LogFileManager.Info("Begin UpdateIsFileSplittedHistoryItem", typeof(DBHelperHistory));
                    connection.Open();
                    string query = "UPDATE  T_HISTORIC SET IsFileSplitted = 'true' where FileId = @fileId";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@fileId", DbType.String) { Value = fileId });
                        cmd.ExecuteNonQuery();
                        LogFileManager.Info("End UpdateIsFileSplittedHistoryItem", typeof(DBHelperHistory));
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
        }

        /// <summary>
        /// Removes every row of a FileId except the one with logId. When logId belongs to that
        /// file, exactly one row is left. When it does not, every row of the FileId is deleted.
        /// </summary>
        public static void DeleteHistoryItems(string fileId, int logId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    LogFileManager.Info("Begin DeleteHistoryItems for fileId: " + fileId + " and Id <> " + logId, typeof(DBHelperHistory));
                    connection.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand("Delete FROM T_HISTORIC WHERE FileId = @fileId and Id !=" + logId, connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@fileId", DbType.String) { Value = fileId });
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors de la suppression des lignes de l'historique qui correspondent à des conditions non vérifiées", typeof(DBHelperHistory), ex);
            }
        }

        /// <summary>
        /// Deletes the single row with this Id. If no row matches, nothing is deleted and no error
        /// is logged.
        /// </summary>
        public static void DeleteHistoryItem(int logId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    LogFileManager.Info("Begin DeleteHistoryItem for Id: " + logId, typeof(DBHelperHistory));
                    connection.Open();
                    SQLiteCommand cmd = new SQLiteCommand("Delete FROM T_HISTORIC WHERE Id =" + logId, connection);
                    cmd.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors de la suppression de la ligne historique pour Id : " + logId, typeof(DBHelperHistory), ex);
            }
        }

        /// <summary>
        /// Deletes the rows of a FileId that have this exact Status. When parentFileId is given,
        /// only children of that parent are deleted; otherwise only top-level rows where
        /// ParentFileId IS NULL. Rows with an empty ParentFileId match neither case. Returns true
        /// when the command ran, even if it deleted nothing, and false when an exception was
        /// logged.
        /// </summary>
        public static bool DeleteHistoryItems(string fileId , string status, string parentFileId = null)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    LogFileManager.Info("Begin DeleteHistoryItems for fileId: " + fileId + "' and Status='" + status + "'", typeof(DBHelperHistory));
                    connection.Open();
                    string request = "Delete FROM T_HISTORIC WHERE FileId = @fileId and Status = @status";
                    if (!string.IsNullOrEmpty(parentFileId))
                        request += " and ParentFileId = @parentFileId";
                    else request += " and ParentFileId is NULL";
                    using (SQLiteCommand cmd = new SQLiteCommand(request, connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@fileId", DbType.String) { Value = fileId });
                        cmd.Parameters.Add(new SQLiteParameter("@status", DbType.String) { Value = status });
                        if (!string.IsNullOrEmpty(parentFileId))
                            cmd.Parameters.Add(new SQLiteParameter("@parentFileId", DbType.String) { Value = parentFileId });
                        cmd.ExecuteNonQuery();
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors de la suppression des lignes de l'historique.", typeof(DBHelperHistory), ex);
                return false;
            }
        }

        /// <summary>
        /// Computes the next free Id for AddHistoryItem.
        /// </summary>
        public static int GetMaxIdHistoryItem()
        {
            int logId = 0;
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    connection.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT MAX(Id) FROM T_HISTORIC", connection))
                    {
                        // On an empty table, MAX(Id) gives DBNull, whose ToString is empty, so the
                        // result is 0. Otherwise the maximum plus one is returned; if any step
                        // throws, 0 is returned.
                        string res = cmd.ExecuteScalar().ToString();
                        logId = string.IsNullOrEmpty(res) ? 0 : int.Parse(res) + 1;
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
            return logId;
        }

        /// <summary>
        /// Counts rows, not distinct files, with Status Warning for a FileId. Returns 0 when
        /// nothing matches or on error.
        /// </summary>
        public static int GetNumberOfWarningHistoryItems(string fileId)
        {
            int numberOfWarnings = 0;
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    LogFileManager.Info("Begin GetNumberOfWarningHistoryItems for fileId: " + fileId, typeof(DBHelperHistory));
                    connection.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand("Select count(*) as res FROM T_HISTORIC WHERE FileId = @fileId  and Status = '" + GESCOMEnum.StatusDocument.Warning + "'", connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@fileId", DbType.String) { Value = fileId });
                        using (var dataReader = cmd.ExecuteReader())
                        {
                            if (dataReader.Read())
                            {
                                // count(*) always yields one non-NULL row, so this parse succeeds
                                // whenever the query itself runs.
                                numberOfWarnings = int.Parse(dataReader["res"].ToString());
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
            return numberOfWarnings;
        }

        /// <summary>
        /// Returns the distinct values of the column that the Output filter in
        /// GetHistoryItemsRequest matches with LIKE. NULL values, empty values and whitespace-only
        /// values are skipped.
        /// </summary>
        public static List<string> GetOutputs()
        {
            List<string> outputs = new List<string>();
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    LogFileManager.Info("Begin GetOutputs", typeof(DBHelperHistory));
                    connection.Open();
                    string request = "select distinct(RootPathOrDmsAdress) as outPut from t_historic";
                    using (SQLiteCommand cmd = new SQLiteCommand(request, connection))
                    {
                        using (var dataReader = cmd.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                if (!string.IsNullOrWhiteSpace(dataReader["outPut"].ToString()))
                                    outputs.Add(dataReader["outPut"].ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
            return outputs;
        }

        /// <summary>
        /// Returns the distinct Model values across the whole table. Only NULL and empty values are
        /// skipped, so whitespace-only models are kept, unlike in GetOutputs.
        /// </summary>
        public static List<string> GetModels()
        {
            List<string> models = new List<string>();
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    LogFileManager.Info("Begin GetModels", typeof(DBHelperHistory));
                    connection.Open();
                    string request = "select distinct(Model) as models from t_historic";
                    using (SQLiteCommand cmd = new SQLiteCommand(request, connection))
                    {
                        using (var dataReader = cmd.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                if (!string.IsNullOrEmpty(dataReader["models"].ToString()))
                                    models.Add(dataReader["models"].ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
            return models;
        }

        /// <summary>
        /// Once the configured next purge date has been reached, deletes every row whose status is
        /// neither Error nor WaitingValidation. It then sets the next purge date to purgeDays after
        /// today and saves the configuration. Returns an empty string when it purges or skips, and
        /// the exception message when something fails.
        /// </summary>
        public static string PurgeHistoric(bool purgeNow)
        {
            try
            {
                // purgeNow replaces the stored date with today, so the date check passes. A
                // missing DateNextPurge becomes DateTime.MinValue through GetValueOrDefault, which
                // also passes the check.
                DateTime nextPurgeDate = !purgeNow ? GescomConfiguration.Instance.Preferences.DateNextPurge.GetValueOrDefault() : DateTime.Now.Date;
                int purgeDays = GescomConfiguration.Instance.Preferences.PurgeDay;

                if (DateTime.Now.Date >= nextPurgeDate)
                {
                    // A PurgeDay of 0 turns off scheduled purges but not forced ones. A forced
                    // purge with 0 days sets the next date to today.
                    if (!purgeNow && purgeDays == 0)
                    {
                        LogFileManager.Info("Pas de purge pour la date: " + DateTime.Now.Date + ". Prochain purge sera le: " + nextPurgeDate + " nombre de jours de purge :" + purgeDays, typeof(DBHelperHistory));
                        return string.Empty;
                    }

                    using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                    {
                        connection.Open();
                        // Rows with a NULL status are kept as well, since NULL <> 'x' is never
                        // true in SQL.
                        using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM T_HISTORIC WHERE status <> '" + GESCOMEnum.StatusDocument.Error.ToString() + "' and status <>'" + GESCOMEnum.StatusDocument.WaitingValidation + "'", connection))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                    // For example, with purgeDays = 7 the next purge is scheduled seven days after
                    // today. The Save call below writes the configuration to its store.
                    GescomConfiguration.Instance.Preferences.DateNextPurge = DateTime.Now.Date.AddDays(purgeDays);
                    LogFileManager.Info("Purge avec succès. Nouvelle date de purge :" + nextPurgeDate.AddDays(purgeDays), typeof(DBHelperHistory));
                    GescomConfiguration.Instance.Save();
                }
                else LogFileManager.Info("Pas de purge pour la date: " + DateTime.Now.Date + ". Prochain purge sera le: " + nextPurgeDate + " nombre de jours de purge :" + purgeDays, typeof(DBHelperHistory));
            
                return string.Empty;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
                return ex.Message;
            }
        }

        /// <summary>
        /// Counts distinct FileIds. A non-empty status counts files with a row in that status. With
        /// no status and no parent, it counts all files. With a parent, it counts that parent's
        /// children. The first two variants skip rows whose InfoMessage is the split-document
        /// message key, and rows whose InfoMessage is NULL, since &lt;&gt; against NULL is never
        /// true.
        /// </summary>
        public static int GetNumberOfHistoryItems(string status, string parentFileId)
        {
            int numberOfItems = 0;
            string request = string.Empty;
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    LogFileManager.Info("Begin GetNumberOfHistoryItems for status: " + status, typeof(DBHelperHistory));
                    connection.Open();
                    if (!string.IsNullOrEmpty(status))
                    {
                        request = "Select Count(distinct FileId) as res from T_Historic where Status = @status and InfoMessage <> 'NorvaNor.Core.HistoricManager.HistoryElements.Error.DocumentSplited'";
                    }
                    else if(string.IsNullOrEmpty(parentFileId))
                        request = "Select Count(distinct FileId) as res from T_Historic where InfoMessage<>'NorvaNor.Core.HistoricManager.HistoryElements.Error.DocumentSplited'";
                    else request = "Select Count(distinct FileId) as res from T_Historic where ParentFileId = @parentFileId";

                    using (SQLiteCommand cmd = new SQLiteCommand(request, connection))
                    {
                        // Both parameters are bound every time, whichever of the three query texts
                        // was chosen.
                        cmd.Parameters.Add(new SQLiteParameter("@status", DbType.String) { Value = status });
                        cmd.Parameters.Add(new SQLiteParameter("@parentFileId", DbType.String) { Value = parentFileId });
                        using (var dataReader = cmd.ExecuteReader())
                        {
                            if (dataReader.Read())
                            {
                                numberOfItems = int.Parse(dataReader["res"].ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
            return numberOfItems;
        }

        /// <summary>
        /// Counts the distinct child FileIds of a parent by grouping in a subquery. This gives the
        /// same number as COUNT(DISTINCT FileId) over the parent's rows.
        /// </summary>
        public static int GetNumberOfChildren(string parentFileId)
        {
            int numberOfChildren = 0;
            string request = string.Empty;
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    LogFileManager.Info("Begin GetNumberOfChildren for parent: " + parentFileId, typeof(DBHelperHistory));
                    connection.Open();
                    request = "Select Count(*) as res from (select * from T_Historic where ParentFileId = @parentFileId Group by FileId)";

                    using (SQLiteCommand cmd = new SQLiteCommand(request, connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@parentFileId", DbType.String) { Value = parentFileId });
                        using (var dataReader = cmd.ExecuteReader())
                        {
                            if (dataReader.Read())
                            {
                                numberOfChildren = int.Parse(dataReader["res"].ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
            return numberOfChildren;
        }

        /// <summary>
        /// Counts the distinct children that have an Error row, or that have a Warning row while no
        /// row of the same child under this parent is Success. For example, a child with Warning
        /// and Success rows is not counted, a child with only Warning rows is, and a child with
        /// Error and Success rows is.
        /// </summary>
        public static int GetNumberOfErronedChildren(string parentFileId)
        {
            int numberOfErroneChildren = 0;
            string request = string.Empty;
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    LogFileManager.Info("Begin GetNumberOfChildren for parent: " + parentFileId, typeof(DBHelperHistory));
                    connection.Open();
                    request = "Select Count(distinct FileId) as res from T_Historic where ParentFileId = @parentFileId and (status ='" + GESCOMEnum.StatusDocument.Error +
                        "' or (status ='" + GESCOMEnum.StatusDocument.Warning + "'and  FileId not in (select distinct FileId from T_Historic where ParentFileId = @parentFileId and status ='" +
                        GESCOMEnum.StatusDocument.Success + "')))";

                    using (SQLiteCommand cmd = new SQLiteCommand(request, connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@parentFileId", DbType.String) { Value = parentFileId });
                        using (var dataReader = cmd.ExecuteReader())
                        {
                            if (dataReader.Read())
                            {
                                numberOfErroneChildren = int.Parse(dataReader["res"].ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
            return numberOfErroneChildren;
        }

        /// <summary>
        /// Maps each output to the number of Success rows under the parent that went there.
        /// Count(FileId) counts rows with a non-NULL FileId, not distinct files. GROUP BY gives one
        /// row per output, and a NULL output is read as an empty-string key.
        /// </summary>
        public static Dictionary<string, int> GetChildrensOutputs(string parentFileId)
        {
            Dictionary<string, int> childrenOutputs = new Dictionary<string, int>();
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    connection.Open();
                    string request = "Select distinct RootPathOrDmsAdress,Count(FileId) as outputCount FROM T_HISTORIC where ParentFileId = @parentFileId and Status = '" + GESCOMEnum.StatusDocument.Success.ToString() + "' GROUP BY RootPathOrDmsAdress";
                    using (SQLiteCommand cmd = new SQLiteCommand(request, connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@parentFileId", DbType.String) { Value = parentFileId });
                        using (var dataReader = cmd.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                childrenOutputs.Add(dataReader["RootPathOrDmsAdress"].ToString(), int.Parse(dataReader["outputCount"].ToString()));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), e);
            }
            return childrenOutputs;
        }

        /// <summary>
        /// Builds the COUNT(DISTINCT FileId) query used for page totals, with the same filter rules
        /// as GetHistoryItemsRequest. The parent restriction comes first, as a WHERE condition
        /// rather than the HAVING used by the listing.
        /// </summary>
        private static string GetNumberOfPagesRequest(string parentFileId = null, FilterObject filter = null)
        {
            List<string> listWhereConditions = new List<string> { };
            string requestQuery = "Select count (distinct FileId) as Items from T_Historic ";

            try
            {
                if (!string.IsNullOrEmpty(parentFileId))
                {
                    listWhereConditions.Add("ParentFileId = '" + parentFileId.Replace("'", "''") + "'");
                }
                else
                {
                    listWhereConditions.Add("(ParentFileId is null or ParentFileId = '')");
                }

                if (filter != null && !filter.isNullFilterObject())
                {
                    if (!string.IsNullOrEmpty(filter.Status) && filter.Status != "StatusDoc.All") listWhereConditions.Add("Status like '" + filter.Status.Replace("'", "''") + "'");
                    if (!string.IsNullOrEmpty(filter.Title)) listWhereConditions.Add("Title like '%" + filter.Title.Replace("'", "''") + "%'");
                    if (!string.IsNullOrEmpty(filter.EndProcessingFrom.ToString())) listWhereConditions.Add("EndProcessing >= '" + filter.EndProcessingFrom.Value.ToString("yyyy-MM-dd HH:mm:ss") + "'");
                    if (!string.IsNullOrEmpty(filter.EndProcessingTo.ToString())) listWhereConditions.Add("EndProcessing <= '" + filter.EndProcessingTo.Value.ToString("yyyy-MM-dd 23:59:59") + "'");
                    if (!string.IsNullOrEmpty(filter.NumberOfPagesFrom.ToString())) listWhereConditions.Add("NumberOfPages >= '" + filter.NumberOfPagesFrom + "'");
                    if (!string.IsNullOrEmpty(filter.NumberOfPagesTo.ToString())) listWhereConditions.Add("NumberOfPages <= '" + filter.NumberOfPagesTo + "'");
                    if (!string.IsNullOrEmpty(filter.Output) && filter.Output != "StatusDoc.All") listWhereConditions.Add("RootPathOrDmsAdress like '" + filter.Output.Replace("'", "''") + "'");
                    if (!string.IsNullOrEmpty(filter.InfoMessage) && filter.InfoMessage != "StatusDoc.All") listWhereConditions.Add("InfoMessage like '" + filter.InfoMessage.Replace("'", "''") + "'");
                    // Because the parent condition is always in the list, the copied conditions
                    // are never empty here, so AND is appended without a check. With parent
                    // condition p and status condition s, the text becomes: p AND s AND Model like
                    // X or ParentFileId is null and ... AND p AND s.
                    if (!string.IsNullOrEmpty(filter.Model) && filter.Model != "StatusDoc.All") listWhereConditions.Add("Model like '" + filter.Model.Replace("'", "''") + "' or ParentFileId is null and IsFileSplitted = 'true' and FileId in (Select ParentFileId from T_historic where Model like '" + filter.Model.Replace("'", "''") + "') AND " + string.Join(" AND ", listWhereConditions.ToArray()));
                }
                
                if (listWhereConditions.Count > 0)
                    requestQuery += " WHERE " + string.Join(" AND ", listWhereConditions.ToArray());
            }
            catch (Exception e)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), e);
            }
            return requestQuery;
        }

        /// <summary>
        /// Returns the page count as a string, rounded up. For example, 45 items at 20 per page
        /// gives 45 / 20 = 2 with remainder 5, so 3 pages, while 40 items gives exactly 2. When
        /// nbItemsPerPage is 0 or not a number, the integer division throws DivideByZeroException;
        /// it is logged and "0" is returned.
        /// </summary>
        public static string GetNumberOfPages(string nbItemsPerPage, string parentFileId = null, FilterObject filter = null)
        {
            int nbAllItems = 0;
            int numberOfPages = 0;
            int itemsPerPage;
            int.TryParse(nbItemsPerPage, out itemsPerPage);

            // The count query is built before the try block. GetNumberOfPagesRequest catches its
            // own exceptions and returns whatever text it had built so far.
            string requestQuery = GetNumberOfPagesRequest(parentFileId, filter);
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    LogFileManager.Info("Begin Get total Number of pages", typeof(DBHelperHistory));
                    connection.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(requestQuery, connection))
                    {
                        using (var dataReader = cmd.ExecuteReader())
                        {
                            if (dataReader.Read())
                            {
                                nbAllItems = int.Parse(dataReader["Items"].ToString());
                            }
                        }
                    }
                }
                numberOfPages = nbAllItems / itemsPerPage;
                if (nbAllItems % itemsPerPage != 0)
                {
                    numberOfPages++;
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
            return numberOfPages.ToString();
        }

        /// <summary>
        /// Returns the distinct, non-empty Model values found among the children of one parent.
        /// </summary>
        public static List<string> GetModels(string fileId)
        {
            List<string> models = new List<string>();
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    connection.Open();
                    string request = "Select distinct Model FROM T_HISTORIC where Model is not null and  ParentFileId = @fileId and  Model is not null and Model <> ''";
                    using (SQLiteCommand cmd = new SQLiteCommand(request, connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@fileId", DbType.String) { Value = fileId });
                        using (var dataReader = cmd.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                models.Add(dataReader["Model"].ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
            return models;
        }

        /// <summary>
        /// Returns the distinct InfoMessage values, including empty ones; a NULL message is read as
        /// an empty string.
        /// </summary>
        public static List<string> GetInfoMessages()
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    connection.Open();
                    string request = "Select distinct(InfoMessage) as messages FROM T_HISTORIC";
                    string message = string.Empty;
                    using (SQLiteCommand cmd = new SQLiteCommand(request, connection))
                    {
                        List<string> infoMessages = new List<string>();
                        using (var dataReader = cmd.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                message = dataReader["messages"].ToString();
                                infoMessages.Add(message);
                            }
                        }
                        return infoMessages;
                    }
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(DBHelperHistory), ex);
            }
            // Only reached after an exception, so callers get null rather than an empty list when
            // the query fails.
            return null;
        }
        #endregion
    }
}
