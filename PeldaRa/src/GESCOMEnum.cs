namespace PeldaRa
{
    /// <summary>
    /// Product enums, used as
    /// `using static PeldaRa.GESCOMEnum;` or qualified. Each value has one name: statuses are
    /// written to the history table by name and parsed back with Enum.Parse.
    /// </summary>
    public static class GESCOMEnum
    {
        public enum StatusDocument
        {
            InProgress,
            Success,
            Warning,
            Error,
            WaitingValidation,
            Cancelled,
            Pending,
            InsertionSgbd,
            InputArchived,
            Ignored,
            Validé,
            Rejeté,
            // output states of the history screen
            ok,
            error,
            info
        }

        public enum ErrorMessage
        {
            None,
            NoError,
            Undefined,
            DocumentSplited,
            DocumentNotIdentified,
            VariableValueNotFound,
            FileAccessError,
            NoModel,
            NoReference,
            SqlError,
            HaveManyReference,
            NoResultSql,
            ParserError,
            PageError,
            FolderNote,
            EmptyControlIndexValues,
            NonIdenticalControlIndexValues,
            CheckIndex,
            Integer,
            Decimal,
            ERROR_SUCCESS,
            ERROR_LEADIN,
            ERROR_NO_PATTERN_DEFINED,
            EXCEPTION_NO_MATCHING_MODELS_FOUND,
            ERROR_LOAD_PDF
        }

        /// <summary>The name is what GESCOMOutPut dispatches on (Portal, WindowsFolder, ...).</summary>
        public enum OutputType
        {
            Unknown,
            Archive,
            Portal,
            WindowsFolder,
            PortalFolderRemove,
            GESCOMOutput,
            ErrorOutput,
            watchedFolder
        }

        /// <summary>Messenger token of the page navigator (one type for every screen).</summary>
        public enum TokenNavigation
        {
            Validation
        }

        public enum FileType
        {
            Exe
        }
    }
}
