namespace PeldaRa.Update
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// The application versions.
    /// </summary>
    [XmlRoot]
    public class ApplicationVersions
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationVersions"/> class.
        /// </summary>
        /// <param name="applicationVersions">
        /// The application versions.
        /// </param>
        public ApplicationVersions(List<ApplicationVersion> applicationVersions)
        {
            // The list is stored as given, not copied, and _path stays null.
            this.Versions = applicationVersions;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationVersions"/> class.
        /// </summary>
        public ApplicationVersions()
        {
            this.Versions = new List<ApplicationVersion>();
            this._path = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationVersions"/> class.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        public ApplicationVersions(string path)
        {
            this.Versions = new List<ApplicationVersion>();
            this._path = path;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the versions.
        /// </summary>
        [XmlArrayItem("Version")]
        public List<ApplicationVersion> Versions { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The get last version.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string GetLastVersion()
        {
            // Numbers are compared as versions, part by part: "1.10" sorts after "1.9". An empty
            // Versions list makes Last() throw InvalidOperationException.
            var versionsNumber = this.Versions.Select(version => version.Number).ToList();
            versionsNumber.Sort((a, b) => new System.Version(a).CompareTo(new System.Version(b)));
            return versionsNumber.Last();
        }

        /// <summary>
        /// The get new versions.
        /// </summary>
        /// <param name="currentVersion">
        /// The current version.
        /// </param>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        public List<ApplicationVersion> GetNewVersions(string currentVersion)
        {
            // Keeps only versions whose Number compares strictly greater than currentVersion,
            // using the same version ordering as GetLastVersion, so an equal number is excluded. A
            // null currentVersion compares below any Number, so every version is returned. The
            // result is ordered newest first.
            var newVersions = this.Versions.Where(version => currentVersion == null || new System.Version(currentVersion) < new System.Version(version.Number));
            return newVersions.OrderByDescending(version => new System.Version(version.Number)).ToList();
        }

        /// <summary>
        /// The load.
        /// </summary>
        public void Load()
        {

            try
            {
                // Only Versions is taken from the loaded file, and _path stays as set. On any
                // failure the error is logged, not rethrown, and the previous Versions list is
                // kept.
                this.Versions = OPI.ObjectXMLSerializer<ApplicationVersions>.Load(this._path).Versions;
            }
            catch (System.Exception ex)
            {
                OPI.LogFileManager.Error("unable to load information", this.GetType(), ex);
            }
        }

        /// <summary>
        /// The load.
        /// </summary>
        /// <param name="xmlContent">
        /// The xml content.
        /// </param>
        public void Load(string xmlContent)
        {
            try
            {
                this.Versions = OPI.ObjectXMLSerializer<ApplicationVersions>.XmlToObject(xmlContent).Versions;
            }
            catch (System.Exception ex)
            {
                OPI.LogFileManager.Error("unable to load information", this.GetType(), ex);
            }
        }

        /// <summary>
        /// The save.
        /// </summary>
        public void Save()
        {
            try
            {
                // Failures are logged and rethrown, so the caller knows the file was not written.
                OPI.ObjectXMLSerializer<ApplicationVersions>.Save(this, this._path);
            }
            catch (System.Exception ex)
            {
                OPI.LogFileManager.Error("unable to save information", this.GetType(), ex);
                throw;
            }
        }

        #endregion

        [XmlIgnore]
        private string _path;
    }
}
