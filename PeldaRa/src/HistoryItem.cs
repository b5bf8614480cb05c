namespace PeldaRa
{
    /// <summary>
    /// Classe de gestion de l'historique
    /// </summary>
    public class HistoryItem
    {
        /// <summary>
        /// Identifiant du fichier logique (dans l'historique)
        /// </summary>
        public int LogId { get; set; }

        /// <summary>
        /// Identifiant du fichier
        /// </summary>
        public string FileId { get; set; }

        /// <summary>
        /// Titre du fichier
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Identifiant du fichier parent
        /// </summary>
        public string ParentFileId { get; set; }

        /// <summary>
        /// boolean permettant de savoir si le fichier est issu d'une division
        /// </summary>
        public bool IsFileSplitted { get; set; }

        /// <summary>
        /// Auteur du fichier
        /// </summary>
        public string Author { get; set; }

        /// <summary>
        /// Date d'impression / reception
        /// </summary>
        public string PrintDate { get; set; }

        /// <summary>
        /// Date du début du traitement
        /// </summary>
        public string BeginProcessing { get; set; }

        /// <summary>
        /// Date de fin du traîtement
        /// </summary>
        public string EndProcessing { get; set; }

        /// <summary>
        /// Status du fichier (Mis sous image/ Echec de mise sous image)
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Nom du fichier image créé
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// Description de l'action effectuée
        /// </summary>
        public string InfoMessage { get; set; }

        /// <summary>
        /// Methode de sortie utilisée
        /// </summary>
        public string OutputType { get; set; }

        /// <summary>
        /// Identifiant de la sortie
        /// </summary>
        public string IdOutput { get; set; }

        /// <summary>
        /// Chemin racine de la sortie
        /// </summary>
        public string RootPathOrDmsAdress { get; set; }

        /// <summary>
        /// Dossier de la sortie
        /// </summary>
        public string OutputPath { get; set; }

        /// <summary>
        /// Nom du fichier resultant de la sortie
        /// </summary>
        public string FileNameOrId { get; set; }

        /// <summary>
        ///  Nombre de pages du fichier
        /// </summary>
        public string NumberOfPages { get; set; }

        /// <summary>
        /// Index du fichier transmis pour la LRA
        /// </summary>
        public string FileIndex { get; set; }

        /// <summary>
        /// Nom du modèle utilisé pour ce fichier
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Constructeur vide
        /// </summary>
        public HistoryItem() { }
    }
}
