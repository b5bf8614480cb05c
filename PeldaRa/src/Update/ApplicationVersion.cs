namespace PeldaRa.Update
{
    /// <summary>
    /// The application version.
    /// </summary>
    public class ApplicationVersion
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationVersion"/> class.
        /// </summary>
        public ApplicationVersion()
        {
            // Strings start empty rather than null, so a new instance can be compared and
            // serialized without null checks on Number, ReleaseNote or UrlUpdate.
            this.Number = string.Empty;
            this.IsLicenceRequired = false;
            this.ReleaseNote = string.Empty;
            this.UrlUpdate = string.Empty;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether is licence required.
        /// </summary>
        public bool IsLicenceRequired { get; set; }

        /// <summary>
        /// Gets or sets the number.
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Gets or sets the release note.
        /// </summary>
        public string ReleaseNote { get; set; }

        /// <summary>
        /// Gets or sets the url update.
        /// </summary>
        public string UrlUpdate { get; set; }

        #endregion
    }
}
