namespace PeldaRa.Process
{
    #region

    using System;
    using System.Collections.Generic;

    using PeldaRa.Input;
    using PeldaRa.Output;

    using static PeldaRa.GESCOMEnum;

    #endregion

    /// <summary>
    /// The processed file event args.
    /// </summary>
    public class ProcessedFileEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// The _file input.
        /// </summary>
        private readonly FileInputEventArgs _fileInput;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessedFileEventArgs"/> class.
        /// </summary>
        public ProcessedFileEventArgs()
        {
            // OutputType keeps its enum default, and IdOutput and ModelName stay null.
            this._fileInput = new FileInputEventArgs();
            this.PortalFileName = string.Empty;
            this.Indexes = new List<Index>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessedFileEventArgs"/> class.
        /// </summary>
        /// <param name="fileInput">
        /// The file input.
        /// </param>
        /// <param name="portalFileName">
        /// The portal file name.
        /// </param>
        /// <param name="indexes">
        /// The indexes.
        /// </param>
        /// <param name="portalDocType">
        /// The portal doc type.
        /// </param>
        public ProcessedFileEventArgs(
            FileInputEventArgs fileInput, 
            string portalFileName, 
            List<Index> indexes, 
            string portalDocType)
        {
            this._fileInput = fileInput;
            this.PortalFileName = portalFileName;
            // The caller's list is copied, so later changes to it do not reach Indexes. A null
            // indexes makes AddRange throw ArgumentNullException.
            this.Indexes = new List<Index>();
            this.Indexes.AddRange(indexes);
            this.ModelName = portalDocType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessedFileEventArgs"/> class.
        /// </summary>
        /// <param name="fileInput">
        /// The file input.
        /// </param>
        /// <param name="indexes">
        /// The indexes.
        /// </param>
        /// <param name="idOutput">
        /// The id output.
        /// </param>
        /// <param name="outputType">
        /// The output type.
        /// </param>
        /// <param name="portalDocType">
        /// The portal doc type.
        /// </param>
        public ProcessedFileEventArgs(
            FileInputEventArgs fileInput, 
            List<Index> indexes, 
            string idOutput, 
            OutputType outputType, 
            string portalDocType)
        {
            this._fileInput = fileInput;
            this.PortalFileName = string.Empty;
            this.Indexes = new List<Index>();
            this.Indexes.AddRange(indexes);
            this.ModelName = portalDocType;
            this.IdOutput = idOutput;
            this.OutputType = outputType;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the file path.
        /// </summary>
        public string FilePath
        {
            get
            {
                // Reads through FileInput, so if a constructor received a null fileInput, this
                // property and OriginalFileName both throw.
                return this.FileInput.FullPath;
            }
        }

        /// <summary>
        /// Gets the file input.
        /// </summary>
        public FileInputEventArgs FileInput
        {
            get
            {
                return this._fileInput;
            }
        }

        /// <summary>
        /// Gets or sets the id output.
        /// </summary>
        public string IdOutput { get; set; }

        /// <summary>
        /// Gets or sets the indexes.
        /// </summary>
        public List<Index> Indexes { get; set; }

        /// <summary>
        /// Gets or sets the model name.
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// Gets the original file name.
        /// </summary>
        public string OriginalFileName
        {
            get
            {
                return this.FileInput.FileName;
            }
        }

        /// <summary>
        /// Gets or sets the output type.
        /// </summary>
        public OutputType OutputType { get; set; }

        /// <summary>
        /// Gets or sets the output path.
        /// </summary>
        public string OutputPath { get; set; }

        /// <summary>
        /// Gets the portal directory.
        /// </summary>
        public string PortalDirectory
        {
            get
            {
                // Reading this property rewrites PortalFileName: one leading backslash is removed
                // and stays removed. For example, "\A\B\doc.pdf" becomes "A\B\doc.pdf" and the
                // result is "A\B".
                if (this.PortalFileName.StartsWith(@"\"))
                {
                    this.PortalFileName = this.PortalFileName.Remove(0, 1);
                }

                // When no backslash is left, the file is at the root and the directory is empty,
                // e.g. for "doc.pdf".
                if (PortalFileName.Contains(@"\"))
                    return this.PortalFileName.Remove(this.PortalFileName.LastIndexOf(@"\"));
                return string.Empty;
                
            }
        }

        /// <summary>
        /// Gets or sets the portal file name.
        /// </summary>
        public string PortalFileName { get; set; }

        #endregion
    }
}
