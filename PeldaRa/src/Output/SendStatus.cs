namespace PeldaRa.Output
{
    /// <summary>
    /// Resultat d'envoi vers ERP.
    /// </summary>
    public class SendStatus
    {
        /// <summary>
        /// Vaut true si l'output est envoyé avec succès
        /// </summary>
        public bool SendResponse
        { get; private set; }

        /// <summary>
        /// Le dernier message d'erreur d'envoi
        /// </summary>
        public string LastError
        { get; internal set; }
        /// <summary>
        /// PathID de l'output du Model
        /// </summary>
        public string IdOutput
        { get; set; }

        /// <summary>
        /// Dossier racine de l'outputPath: DMS ou dossier UNC pour accès aux fichiers
        /// </summary>
        public string RootPathOrDmsAdress
        { get; set; }

        /// <summary>
        /// Dossier cible d'envoi du fichier
        /// </summary>
        public string OutputPath
        { get; set; }
        /// <summary>
        /// NumReference du fichier généré
        /// </summary>
        public string IdNameDocument
        { get; set; }

        /// <summary>
        /// Indique si l'erreur d'envoi est liée à une condition d'output
        /// </summary>
        public bool ErrorFromCondition
        { get; set; }

        /// <summary>
        /// Defaults values
        /// </summary>
        public SendStatus()
        {
            // Every string starts empty rather than null, so a default status can be read without
            // null checks and reports "not sent".
            SendResponse = false;
            LastError = string.Empty;
            IdOutput = string.Empty;
            RootPathOrDmsAdress = string.Empty;
            OutputPath = string.Empty;
            IdNameDocument = string.Empty;
            ErrorFromCondition = false;
        }
        /// <summary>
        /// The parameter names do not match their targets: dmsAdress goes to OutputPath and
        /// rootFolder goes to RootPathOrDmsAdress. Keep this mapping when adding callers. Optional
        /// arguments default to null, unlike the parameterless constructor, which uses empty
        /// strings.
        /// </summary>
        public SendStatus(bool sendRes, string error, string idNameDocument, string idserver=null, string dmsAdress=null, string rootFolder = null, bool errorFromCondition = false)
        {
            SendResponse = sendRes;
            LastError = error;
            IdOutput = idserver;
            RootPathOrDmsAdress = rootFolder;
            OutputPath = dmsAdress;
            IdNameDocument = idNameDocument;
            ErrorFromCondition = errorFromCondition;
        }
    }
}
