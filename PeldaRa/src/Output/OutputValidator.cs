using System.Collections.Generic;

namespace PeldaRa.Output
{
    /// <summary>
    /// Localisation d'un output dans la sequence d'OutputPath
    /// </summary>
    public class OutputValidator
    {
        /// <summary>
        /// Nom du modèle
        /// </summary>
        public string ModelName { get; private set; }
        /// <summary>
        /// Définit l'output dans le parcours des dossiers
        /// </summary>
        public List<string> IdServers { get; private set; }
        /// <summary>
        /// Parameterless constructor leaves ModelName and IdServers null; it is a separate overload
        /// so callers can build an empty instance.
        /// </summary>
        public OutputValidator()
        {
        }
        public OutputValidator(string modelName, List<string> idServers)
        {
            ModelName = modelName;
            // Copies the list so later changes to the caller's list do not alter this validator; a
            // null argument leaves IdServers null rather than empty.
            if (idServers != null) IdServers = new List<string>(idServers);
        }
    }
}
