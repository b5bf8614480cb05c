using System;
using OPI;

namespace PeldaRa.Output
{
    /// <summary>
    /// Contient les paramètre d'un dossier distant pour accés.
    /// </summary>
    public class RemoteFolderParams
    {
        /// <summary>
        /// Domaine
        /// </summary>
        public string Domaine { get; set; }

        /// <summary>
        /// Nom de login
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// Mot de passe
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Compare un objet avec un autre objet de ce type.
        /// </summary>
        /// <param name="remoteFolderParams">Objet RemoteFolderParams</param>
        /// <returns>son état</returns>
        public bool Equals(RemoteFolderParams remoteFolderParams)
        {
            // Any exception is logged and the method falls through to return false, so callers
            // never see a throw from this comparison.
            try
            {
                // Null never equals an instance; this overload does not override object.Equals, so
                // collections and object.Equals still use reference equality.
                if (remoteFolderParams == null)
                    return false;

                // Compare des valeures de proprietes
                if (Domaine == remoteFolderParams.Domaine &&
                    Login == remoteFolderParams.Login &&
                    Password == remoteFolderParams.Password)
                    return true;
            }
            catch (Exception ex)
            {
                // Logged with an empty message; only the type and exception identify the failure.
                LogFileManager.Error("", GetType(), ex);
            }
            return false;
        }
    }
}
