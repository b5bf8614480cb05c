/*
 * Holds a document's reference, type and client name, all set by the constructor; the private
 * setters make them read-only to other code.
 */
using PeldaRa.Input;
using System.Collections.Concurrent;

namespace GESCOMProcessing.Core
{
    public class PdfDocument
    {
        public PdfDocument(string documentReference, string documentType, string clientName)
        {
            DocumentReference = documentReference;
            DocumentType = documentType;
            ClientName = clientName;
        }

        public string DocumentType { get; private set; }
        public string ClientName { get; private set; }
        public string DocumentReference { get; private set; }
    }
}
