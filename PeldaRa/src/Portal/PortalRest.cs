// ReSharper disable once CheckNamespace
namespace PeldaRa.Portal
{
    using PeldaRa.Configuration;
    using PeldaRa.Input;
    using PeldaRa.Output;
    using OpenBeeApi;
    using OpenBeeApi.Common;
    using OpenBeeApi.Common.Request;
    using OpenBeeApi.Common.Response;
    using OpenBeeApi.Common.Serialisation;
    using OpenBeeApi.Common.Utility;
    using OpenBeeApi.WSRestRequest;
    using OpenBeeApi.WSRestRequest.GetRequest;
    using OpenBeeApi.WSRestV2Request;
    using OpenBeeApi.WSRestV2Request.DocumentTypes;
    using OpenBeeApi.WSRestV2Request.Documents;
    using OpenBeeApi.WSRestV2Request.Folders;
    using OpenBeeApi.WSRestV2Response;
    using OpenBeeApi.WSRestV2Response.DocumentTypes;
    using OpenBeeApi.WSRestV2Response.Documents;
    using OpenBeeApi.WSRestV2Response.Folders;
    using OPI;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Net;

    /// <summary>
    /// The portal using the REST like server OpenBee.
    /// </summary>
    /// <seealso cref="System.ICloneable" />
    public class PortalRest : IPortal, ICloneable
    {
        /// <summary>
        /// Output portal that Send looks up from the configuration by server id. GetIdIndexList,
        /// UpdateListItems, AddDocumentV2 and AddFolder take their address, port, login and
        /// password from it, so it must be set first. While it is null, each of those methods
        /// throws a NullReferenceException, and its own catch handles it.
        /// </summary>
        private PortalRest _outputPortal;

        /// <summary>
        /// Initializes a new instance of the <see cref="PortalRest"/> class.
        /// </summary>
        public PortalRest()
            {
            // The parameterless constructor starts IdServer as an empty string. The catch in Send
            // can then build a failure status from it even when no server id was ever assigned.
            this.IdServer = string.Empty;
            }

        /// <summary>
        /// Initializes a new instance of the <see cref="PortalRest" /> class.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        /// <param name="port">The port.</param>
        /// <param name="login">The login.</param>
        /// <param name="password">The password.</param>
        /// <param name="id">The identifier.</param>
        public PortalRest(string ipAddress, string port, string login, string password, string id = null)
            : base(ipAddress, port, login, password, id)
            {
            }

        /// <summary>
        /// Authentifications the specified use proxy.
        /// </summary>
        /// <param name="useProxy">if set to <c>true</c> [use proxy].</param>
        /// <returns><c>true</c> if succeeded, <c>false</c> otherwise.</returns>
        public override bool Authentification(ObProxy useProxy)
            {
            // Reuses the address, port, login and password already held by this instance, and
            // passes only the proxy choice through to the full overload.
            return this.Authentification(this.IPAddress, this.Port, this.Login, this.Password, useProxy);
            }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <param name="obWsRequest">The ob web service request.</param>
        /// <returns>System.Int32.</returns>
        private int GetVersion(ObWsRequest obWsRequest)
            {
            // Any failure here means the server gives no usable version: an unreachable host, bad
            // credentials or an unparsable version string. Each of these is turned into 0, which
            // the caller reads as a failed authentication.
            try
                {
                var req = new ObRequestVersion(obWsRequest);
                ObResponseVersion resp = WSRestV2Facade.Version(req);

                // The dotted version string is flattened into one integer by removing the dots.
                // For example, "2.5.1" becomes "251". An empty or non-numeric result makes
                // int.Parse throw, and the catch below returns 0.
                return int.Parse(resp.Version.app.version.Replace(".", string.Empty));
                }
            catch (Exception ex)
                {
                // LastError holds a resource key, not a readable message. The same key is used by
                // every REST failure path in this class.
                this.LastError = "PeldaRa.Portal.PortalRest.RestException";
                LogFileManager.Error("Une erreur est survenue lors de l'appel à la méthode GetVersion: " + ex.Message, typeof(PortalRest), ex);
                return 0;
                }
            }

        /// <summary>
        /// Authentifications the specified ip address.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        /// <param name="port">The port.</param>
        /// <param name="login">The login.</param>
        /// <param name="password">The password.</param>
        /// <param name="useProxy">if set to <c>true</c> [use proxy].</param>
        /// <returns><c>true</c> if succeeded, <c>false</c> otherwise.</returns>
        public override bool Authentification(string ipAddress, string port, string login, string password, ObProxy useProxy)
            {
            // Logging happens before the base call. The base call sits outside the try, so an
            // exception from it reaches the caller and is not turned into false.
            LogFileManager.Debug("Début de l'authentification REST:", typeof(PortalRest));
            base.Authentification(ipAddress, port, login, password);
            try
                {
                // HTTPS is detected from the scheme prefix of the raw address, compared
                // case-insensitively through ToLower. The scheme is checked before GetIpAdress
                // turns the address into the host value passed on, so the scheme must be read
                // first.
                var isHttps = false;

                if (ipAddress.ToLower().StartsWith("https://"))
                    {
                    isHttps = true;
                    }

                var ipFiltered = GESCOMUtility.GetIpAdress(ipAddress);
                bool isProxyUsed;
                // CreatProxy builds the proxy from the ObProxy setting. It also reports through
                // isProxyUsed whether one is really in use. This call does not pass that flag on
                // to the request, unlike the other requests in this class.
                var proxy = GESCOMUtility.CreatProxy(useProxy, out isProxyUsed);

                // Authentication uses its own timeout constant, separate from the
                // TIMEOUT_OTHER_REQUEST used by every other call in this class.
                var obWsRequest = new ObWsRequest(login, password, ipFiltered, port, isHttps, proxy, GESCOMConst.TIMEOUT_AUTHENTICATION, null);
                var version = this.GetVersion(obWsRequest);
                // A successful connection is judged only by getting a positive version number
                // back. GetVersion returns 0 on any failure, so 0 maps to false.
                return version > 0;
                }
            catch (Exception ex)
                {
                this.LastError = "PeldaRa.Portal.PortalRest.RestException";
                LogFileManager.Error("Une erreur est survenue lors de la connexion au DMS : " + ex.Message, this.GetType(), ex);
                return false;
                }
            }

        /// <summary>
        /// Displays the document.
        /// </summary>
        /// <param name="portal">The portal.</param>
        /// <param name="portalUseProxy">if set to <c>true</c> [portal use proxy].</param>
        /// <param name="idDocument">The identifier document.</param>
        /// <param name="fullIpAdress">The full ip address.</param>
        /// <returns>System.String.</returns>
        public string DisplayDoc(PortalRest portal, ObProxy portalUseProxy, string idDocument, string fullIpAdress)
            {
            // Returns a browser link only for a document the portal confirms exists. Otherwise it
            // returns an empty string, whether the document is missing or the check failed.
            LogFileManager.Debug("DisplayDoc:", typeof(PortalRest));
            try
                {
                if (GESCOMUtility.IsDocumentExist(portal, portalUseProxy, idDocument))
                    {
                    return fullIpAdress + ":" + this.Port + "/browse/folder/view/documentId/" + idDocument;
                    }

                return string.Empty;
                }
            catch (Exception ex)
                {
                this.LastError = "PeldaRa.Portal.PortalRest.RestException";
                LogFileManager.Error("Une erreur est survenue lors la récupération du lien vers le document " + ex.Message, this.GetType(), ex);
                return string.Empty;
                }
            }

        /// <summary>
        /// Vers le portail REST.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <param name="startIndexForArgs">The start index for arguments.</param>
        /// <returns>The send status.</returns>
        public SendStatus Send(string[] args, int startIndexForArgs)
            {
            SendStatus status;
            try
                {
                LogFileManager.Debug("Début de l'envoi sur le Portal Rest", typeof(PortalRest));
                // Arguments are read at fixed offsets from startIndexForArgs: the server id 7
                // places before it, the model name 3 before, and the file path 1 before. The index
                // arguments start just after it. An index below zero throws, and the outer catch
                // turns that into a RestException status.
                var idServer = args[startIndexForArgs - 7];
                // When the configuration no longer holds this server id, the lookup gives null.
                // That leads to the FolderDeletedFromConfiguration status at the end of the
                // method.
                this._outputPortal = GescomConfiguration.GetDMS(idServer);
                if (this._outputPortal != null)
                    {
                    var path = args[startIndexForArgs - 1];
                    // Every document is created under this fixed parent folder id. AddFolder is
                    // not used on this path.
                    var idFolder = "1";
                    var model = ZoneModel.GetModelByName(args[startIndexForArgs - 3]);
                    // Keeps only the model's document-type mappings that belong to this server. A
                    // model can map to different DMS document types on different servers.
                    var idDocTypeDms = model.ListIdDocTypeDms.Where(idDocTypeDm => idDocTypeDm.IdServer.Equals(idServer)).ToList();
                    var idTypeDocument = string.Empty;
                    List<Index> indexesList = new List<Index>();
                    // Each index argument must have at least five '='-separated fields: name,
                    // value, DMS type, ERP type and DMS index id. With fewer fields the Split
                    // indexing throws, and the whole send fails through the outer catch.
                    for (int indexCpt = startIndexForArgs + 1; indexCpt < args.Length; indexCpt++)
                        {
                        var nameIndex = args[indexCpt].Split('=')[0];
                        // Multi-value separators in the value are turned into ';', the form the
                        // DMS list and metadata values receive.
                        var valueIndex = args[indexCpt].Split('=')[1].Replace(GESCOMConst.IdentiferMultiValuesSeparator, ";");
                        var typeIndex = args[indexCpt].Split('=')[2];
                        var typeErpIndex = args[indexCpt].Split('=')[3];
                        var idIndex = args[indexCpt].Split('=')[4];
                        // Every non-empty fifth field overwrites idTypeDocument, so the last
                        // non-empty one wins. The same value also goes into the Index as its DMS
                        // index id, used as the metadata key below.
                        if (!string.IsNullOrEmpty(idIndex))
                            {
                            idTypeDocument = idIndex;
                            }

                        //en premier lieu tester si l'index est de type list  : dans ce cas ajouter ses items si ils non pas present dans le DMS
                        if (typeErpIndex.Equals(DMSType.LIST.ToString()) && !string.IsNullOrEmpty(typeIndex))
                            {
                            // The LIST check uses only the id collected so far in this loop. A
                            // LIST argument that comes before any argument with a non-empty fifth
                            // field therefore skips the list update.
                            if (!string.IsNullOrEmpty(idTypeDocument))
                                {
                                var idIndexList = this.GetIdIndexList(idTypeDocument, typeIndex);
                                if (!string.IsNullOrEmpty(idIndexList))
                                    {
                                    // Adds the value to the DMS list before the document is sent,
                                    // so the metadata value is already a valid item. Failures in
                                    // here are only logged, and the send goes on.
                                    this.UpdateListItems(idIndexList, valueIndex);
                                    }
                                }
                            }

                        // Decimal values are normalised to a '.' decimal point with no grouping,
                        // based on the zone's configured decimal symbol for this index name. If no
                        // zone matches, the symbol is null and the else branch applies.
                        if (typeErpIndex.Equals(DMSType.DECIMAL.ToString()))
                            {
                            var decimalSymbol = model.Zones.FirstOrDefault(x => x.Value == nameIndex)?.DecimalSymbol;
                            var digitGroupingSymbol = model.Zones.FirstOrDefault(x => x.Value == nameIndex)?.DigitGroupingSymbol;
                            if (decimalSymbol == ",")
                                {
                                // With ',' as the decimal symbol, dots and spaces are treated as
                                // grouping. For example, "1.234,56" becomes "1234,56" and then
                                // "1234.56".
                                valueIndex = valueIndex.Replace(".", string.Empty).Replace(" ", string.Empty).Replace(",", ".");
                                }
                            else
                                {
                                // Otherwise ',' and spaces are treated as grouping, and the '.'
                                // decimal point is kept. For example, "1,234.56" becomes
                                // "1234.56".
                                valueIndex = valueIndex.Replace(" ", string.Empty).Replace(",", string.Empty);
                                }
                            }

                        indexesList.Add(new Index(nameIndex, valueIndex, typeIndex, typeErpIndex, idIndex));
                        }

                    bool isDocumentEligible = false;
                    // Picks the server mapping whose value equals the last document-type id found
                    // among the arguments. It is null when none matches, which leads to the
                    // DocumentTypeNotMapped status when the document is eligible.
                    var idDmsDocType = idDocTypeDms.FirstOrDefault(t => t.Value == idTypeDocument);
                    var sbCondition = new System.Text.StringBuilder();
                    // Only the first condition of the mapping is evaluated. A mapping with no
                    // condition list, or an empty one, makes the document eligible without a
                    // check.
                    if (idDmsDocType != null && idDmsDocType.ListConditions != null && idDmsDocType.ListConditions.Condition != null && idDmsDocType.ListConditions.Condition.Any())
                        {
                        var condition = idDmsDocType.ListConditions.Condition[0];
                        // This is null when no index argument has the condition's index name. The
                        // Append on forIndex.Name below then throws into the catch, unless the
                        // parse call throws first.
                        var forIndex = indexesList.FirstOrDefault(o => o.Name == condition.IndexName);
                        try
                            {
                            // If either value cannot be parsed and stays null, the condition
                            // counts as not met and the document is not eligible.
                            // Statically bound: under Mono a dynamic call into GESCOMUtility
                            // fails, as its WPF-typed members do not load there.
                            object value = null;
                            // Both parsed values must be non-null for the condition to be tested
                            // at all. A value that fails to parse leaves the document not
                            // eligible, but it is not an error.
                            object valueToVerify = null;
                            GESCOMUtility.ParseIndexAndConditionValues(forIndex, condition.Value, out value, out valueToVerify);
                            if (value != null && valueToVerify != null && GESCOMUtility.VerifyCondition(value, valueToVerify, condition.Operator))
                                isDocumentEligible = true;
                            // Records the condition text and the parsed index value. The failure
                            // message for an ineligible document is built from this, and it also
                            // appears in this catch block.
                            sbCondition.Append(condition.IndexName).Append(condition.Operator).Append(condition.Value).Append(" , ").Append(forIndex.Name).Append("=").Append(value);
                            }
                        catch (Exception ex)
                            {
                            // A failed condition check returns at once with the flag true, like
                            // the ineligible case below. The message is the formatted tooltip if
                            // any condition text was appended before the throw, and the plain
                            // UnverifiedCondition key otherwise.
                            status = new SendStatus(false, sbCondition.Length > 0 ? string.Format(I18n._("NorvaNor.ItemOutputModel.OutputToolTipMessage"), this._outputPortal.IPAddress, sbCondition.ToString()) : "PeldaRa.Output.UnverifiedCondition", string.Empty, idServer, string.Empty, this._outputPortal.IPAddress, true);
                            LogFileManager.Error("Problème de verification de la condition d'envoi au portal REST", typeof(PortalRest), ex);
                            return status;
                            }
                        }
                    else
                        {
                        // Without a condition, the document is always eligible.
                        isDocumentEligible = true;
                        }

                    if (isDocumentEligible)
                        {
                        // An eligible document still needs a mapped DMS document type with a
                        // non-empty id. Otherwise the DocumentTypeNotMapped status is returned.
                        if (idDmsDocType != null && !string.IsNullOrEmpty(idDmsDocType.Value))
                            {
                            string blankIndex = string.Empty;
                            // VerifyMandatoryIndex checks the mandatory DMS indexes for this type
                            // and server. When it fails, it writes the name of the blank index
                            // into blankIndex for the EmptyIndex message.
                            if (GESCOMUtility.VerifyMandatoryIndex(model.Zones, idDmsDocType.Value, idServer, indexesList, ref blankIndex))
                                {
                                // Only indexes with a DMS index id become metadata, keyed by that
                                // id, with special characters removed from the value. Two indexes
                                // with the same id make ToDictionary throw, and the outer catch
                                // reports that.
                                Dictionary<string, string> indexes = indexesList.Where(index => !string.IsNullOrEmpty(index.IdIndexDms)).ToDictionary(index => index.IdIndexDms, index => GESCOMUtility.RemoveSpecialCaracters(index.Sample));
                                // The document name is the file name without its extension. For
                                // example, "C:\out\INV-7.pdf" becomes "INV-7".
                                status = this.AddDocumentV2(idFolder, Path.GetFileNameWithoutExtension(new FileInfo(path).Name), path, indexes, string.Empty, string.Empty, idDmsDocType.Value);
                                // AddDocumentV2 returns a status that carries only success,
                                // message and document id. The server id and the portal address
                                // are filled in here.
                                status.IdOutput = idServer;
                                status.OutputPath = this._outputPortal.IPAddress;
                                status.RootPathOrDmsAdress = this._outputPortal.IPAddress;
                                return status;
                                }

                            // Mandatory-index failure: the message lists the first blank index
                            // name that VerifyMandatoryIndex reported.
                            status = new SendStatus(false, string.Format(I18n._("PeldaRa.Portal.SendDocument.EmptyIndex"), blankIndex), string.Empty, idServer, this._outputPortal.IPAddress, this._outputPortal.IPAddress, false);
                            return status;
                            }

                        this.LastError = "PeldaRa.Portal.PortalRest.DocumentTypeNotMapped";
                        status = new SendStatus(false, this.LastError, string.Empty, idServer, this._outputPortal.IPAddress, this._outputPortal.IPAddress, false);
                        return status;
                        }

                    // Reached only when the condition was evaluated and not met. LastError gets
                    // the formatted condition text, or the plain key if nothing was appended.
                    this.LastError = sbCondition.Length > 0 ? string.Format(I18n._("NorvaNor.ItemOutputModel.OutputToolTipMessage"), this._outputPortal.IPAddress, sbCondition.ToString()) : "PeldaRa.Output.UnverifiedCondition";
                    status = new SendStatus(false, this.LastError, string.Empty, idServer, this._outputPortal.IPAddress, this._outputPortal.IPAddress, true);
                    return status;
                    }

                this.LastError = "PeldaRa.Output.FolderDeletedFromConfiguration";
                LogFileManager.Info("Le DMS est supprimé du fichier de configuration", typeof(PortalRest));
                // No server data is available when the DMS entry is gone, so the id and address
                // fields of the status stay null.
                status = new SendStatus(false, this.LastError, string.Empty, null, null, null, false);
                }
            catch (Exception ex)
                {
                //A cause du design pattern, on peut se permettre d'instancié l'objet status avec des valeurs nulles et ajouter les parties non nulles après 
                status = new SendStatus(false, "PeldaRa.Portal.PortalRest.RestException", string.Empty, this.IdServer);
                // The server address is added only when the lookup had already succeeded before
                // the exception.
                if (this._outputPortal != null)
                    status.RootPathOrDmsAdress = this._outputPortal.IPAddress;
                LogFileManager.Error("Problème envoi sur le Portal Rest", typeof(PortalRest), ex);
                }

            return status;
            }

        /// <summary>
        /// Gets the index values of DMS.
        /// </summary>
        /// <param name="idDmsDocType">The type of the id document.</param>
        /// <param name="idIndex">The identifier index.</param>
        /// <returns>System.String.</returns>
        private string GetIdIndexList(string idDmsDocType, string idIndex)
            {
            // Looks up the DMS list id that backs index idIndex in document type idDmsDocType. It
            // returns null when there is none or when the call fails.
            try
                {
                var isHttps = false;

                // The connection data comes from _outputPortal, so Send must have set it. A null
                // field throws, and the catch returns null.
                if (this._outputPortal.IPAddress.ToLower().StartsWith("https://"))
                    {
                    isHttps = true;
                    }

                var ipAdress = GESCOMUtility.GetIpAdress(this._outputPortal.IPAddress);
                var login = this._outputPortal.Login;
                var port = this._outputPortal.Port;
                var password = this._outputPortal.Password;
                bool isProxyUsed;
                var proxy = GESCOMUtility.CreatProxy(GescomConfiguration.Instance.UseProxy, out isProxyUsed);

                var response = WSRestFacade.GetIndexes(
                    new ObGetRequestGetIndexes(new ObWsRequest(login, password, ipAdress, port, isHttps, proxy, GESCOMConst.TIMEOUT_OTHER_REQUEST, null, isProxyUsed),
                        idDmsDocType));

                // Last() takes the final matching index. When nothing matches, Last() throws
                // InvalidOperationException, the catch logs it at Debug level only, and it returns
                // null.
                return response.Indexes.IndexList.Where(index => index.idIndex.Equals(idIndex)).Select(index => index.idIndexList).Last();
                }
            catch (Exception ex)
                {
                LogFileManager.Debug("Aucun index de type list ne correspond", this.GetType(), ex);
                return null;
                }
            }

        /// <summary>
        /// Adds the type of the document.
        /// </summary>
        /// <param name="portal">The portal.</param>
        /// <param name="nameDocumentType">Name of the document type.</param>
        /// <param name="grammar">The grammar.</param>
        /// <param name="isActiveRule">The is active rule.</param>
        /// <returns>The created document type, or the exception.</returns>
        public object AddDocumentType(PortalRest portal, string nameDocumentType, OpenBeeApi.WSRestV2Response.DocumentTypes.Grammar grammar, string isActiveRule)
            {
            try
                {
                // The portal argument is cloned before use. Every request here is built from the
                // clone's address, port and credentials, not from this instance.
                var tmpPortal = (PortalRest)portal.Clone();
                var isHttps = false;

                if (tmpPortal.IPAddress.ToLower().StartsWith("https://"))
                    {
                    isHttps = true;
                    }

                var ipAdress = GESCOMUtility.GetIpAdress(tmpPortal.IPAddress);
                var login = tmpPortal.Login;
                var port = tmpPortal.Port;
                var password = tmpPortal.Password;
                bool isProxyUsed;
                // The proxy comes from the global configuration, not from a parameter.
                var proxy = GESCOMUtility.CreatProxy(GescomConfiguration.Instance.UseProxy, out isProxyUsed);
                var obWeb = new ObWsRequest(login, password, ipAdress, port, isHttps, proxy, GESCOMConst.TIMEOUT_OTHER_REQUEST, null, isProxyUsed);
                var obResponsePost = WSRestV2Facade.AddDocumentType(new ObRequestDocumentTypesPOST(obWeb, nameDocumentType, grammar, isActiveRule));
                // A null response gives null. Otherwise it returns the created type object. An
                // ObException is returned as a value, so callers must check the runtime type of
                // the result. Other exceptions are not caught and reach the caller.
                if (obResponsePost == null)
                    return null;

                // A successful creation clears any earlier error.
                this.LastError = string.Empty;
                return obResponsePost.DocumentType.type;
                }
            catch (ObException e)
                {
                LogFileManager.Error("Problème d'ajout de document Type", typeof(PortalRest), e);
                this.LastError = e.Message;
                return e;
                }
            }

        /// <summary>
        /// Adds the type of the document.
        /// </summary>
        /// <param name="portal">The portal.</param>
        /// <param name="nameDocumentType">Name of the document type.</param>
        /// <returns>The created document type, or the exception.</returns>
        public object AddDocumentType(PortalRest portal, string nameDocumentType)
            {
            try
                {
                // Same steps as the overload above, but without a grammar or rule flag in the
                // request.
                var tmpPortal = (PortalRest)portal.Clone();
                var isHttps = false;

                if (tmpPortal.IPAddress.ToLower().StartsWith("https://"))
                    {
                    isHttps = true;
                    }

                var ipAdress = GESCOMUtility.GetIpAdress(tmpPortal.IPAddress);
                var login = tmpPortal.Login;
                var port = tmpPortal.Port;
                var password = tmpPortal.Password;
                bool isProxyUsed;
                var proxy = GESCOMUtility.CreatProxy(GescomConfiguration.Instance.UseProxy, out isProxyUsed);
                var obWeb = new ObWsRequest(login, password, ipAdress, port, isHttps, proxy, GESCOMConst.TIMEOUT_OTHER_REQUEST, null, isProxyUsed);
                var obResponsePost = WSRestV2Facade.AddDocumentType(new ObRequestDocumentTypesPOST(obWeb, nameDocumentType));
                // Return values are as in the grammar overload: null, the created type, or the
                // caught ObException object.
                if (obResponsePost == null)
                    return null;

                this.LastError = string.Empty;
                return obResponsePost.DocumentType.type;
                }
            catch (ObException e)
                {
                LogFileManager.Error("Problème d'ajout de document Type", typeof(PortalRest), e);
                this.LastError = e.Message;
                return e;
                }
            }

        /// <summary>
        /// Adds the type of the document type metadata.
        /// </summary>
        /// <param name="portal">The portal.</param>
        /// <param name="index">The index.</param>
        /// <param name="idType">Type of the identifier.</param>
        /// <returns><c>true</c> if succeeded, <c>false</c> otherwise.</returns>
        public bool AddDocumentTypeMetadata(PortalRest portal, ZoneIndex index, string idType)
            {
            try
                {
                // The clone gives the connection details. The created metadata goes to document
                // type idType on that portal.
                var tmpPortal = (PortalRest)portal.Clone();
                var isHttps = false;

                if (tmpPortal.IPAddress.ToLower().StartsWith("https://"))
                    {
                    isHttps = true;
                    }

                var ipAdress = GESCOMUtility.GetIpAdress(tmpPortal.IPAddress);
                var login = tmpPortal.Login;
                var port = tmpPortal.Port;
                var password = tmpPortal.Password;
                bool isProxyUsed;
                var proxy = GESCOMUtility.CreatProxy(GescomConfiguration.Instance.UseProxy, out isProxyUsed);
                var obWeb = new ObWsRequest(login, password, ipAdress, port, isHttps, proxy, GESCOMConst.TIMEOUT_OTHER_REQUEST, null, isProxyUsed);

                // This writes the VARCHAR default back into the caller's ZoneIndex, not just into
                // the request. The caller sees the changed ERPType afterwards.
                if (index.ERPType == DMSType.None)
                    index.ERPType = DMSType.VARCHAR; //on force le type à varchar

                // The type is sent by its enum name, for example "VARCHAR" or "DECIMAL". The
                // response is not inspected: success means only that no ObException was thrown.
                // Other exceptions reach the caller.
                var obResponsePost = WSRestV2Facade.AddMetadata(new ObRequestCreateMetadata(obWeb, idType, index.Value, Enum.GetName(typeof(DMSType), index.ERPType), string.Empty, string.Empty, "True", "False"));
                this.LastError = string.Empty;
                return true;
                }
            catch (ObException ex)
                {
                LogFileManager.Error("Problème d'ajout de metadata", typeof(PortalRest), ex);
                this.LastError = ex.message;
                return false;
                }
            }

        /// <summary>
        /// Updates the items of the list index.
        /// </summary>
        /// <param name="idIndex">The idIndex.</param>
        /// <param name="valueIndex">The new item.</param>
        private void UpdateListItems(string idIndex, string valueIndex)
            {
            // Read-modify-write of a whole DMS list. Any failure, including a null _outputPortal,
            // is logged at Debug level only, so Send goes on without an error.
            try
                {
                var isHttps = false;

                if (this._outputPortal.IPAddress.ToLower().StartsWith("https://"))
                    {
                    isHttps = true;
                    }

                var ipAdress = GESCOMUtility.GetIpAdress(this._outputPortal.IPAddress);
                var login = this._outputPortal.Login;
                var port = this._outputPortal.Port;
                var password = this._outputPortal.Password;
                bool isProxyUsed;
                var proxy = GESCOMUtility.CreatProxy(GescomConfiguration.Instance.UseProxy, out isProxyUsed);

                var response = WSRestFacade.GetListItems(
                    new ObGetRequestGetListItems(new ObWsRequest(login, password, ipAdress, port, isHttps, proxy, GESCOMConst.TIMEOUT_OTHER_REQUEST, null, isProxyUsed),
                        idIndex));

                // Takes the current item values from the server and appends the new value at the
                // end.
                var items = response.Items.items.Select(item => item.metadataListValue).ToList();
                items.Add(valueIndex);
                // The list is replaced with the de-duplicated items. A value already present does
                // not add a copy, and Distinct keeps first occurrences in order. For example,
                // ["A","B"] plus "A" stays ["A","B"].
                WSRestV2Facade.EditList(
                    new ObRequestEditList(new ObWsRequest(login, password, ipAdress, port, isHttps, proxy, GESCOMConst.TIMEOUT_OTHER_REQUEST, null, isProxyUsed),
                        idIndex, string.Empty, items.Distinct().ToList()));
                }
            catch (Exception ex)
                {
                LogFileManager.Debug("Impossible de mettre à jour les élément de la liste d'id : " + idIndex + "avec la valeur " + valueIndex, this.GetType(), ex);
                }
            }

        /// <summary>
        /// Add a document via OpenBee V2 API.
        /// </summary>
        /// <param name="idParent">The identifier of the folder parent.</param>
        /// <param name="name">Name of the document.</param>
        /// <param name="file">The path of file.</param>
        /// <param name="indexes">The indexes.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="user">The user.</param>
        /// <param name="idDMSDocType">Type of the identifier document.</param>
        /// <returns>The send status.</returns>
        private SendStatus AddDocumentV2(
            string idParent, string name, string file, Dictionary<string, string> indexes, string signature, string user, string idDMSDocType)
            {
            // Stays empty unless the upload succeeds. It is passed into every failure status so
            // the status shape is the same.
            var idDocument = string.Empty;
            try
                {
                var isHttps = false;

                // The connection data again comes from _outputPortal, which Send sets before it
                // calls this method.
                if (this._outputPortal.IPAddress.ToLower().StartsWith("https://"))
                    {
                    isHttps = true;
                    }

                var ipAdress = GESCOMUtility.GetIpAdress(this._outputPortal.IPAddress);
                var login = this._outputPortal.Login;
                var port = this._outputPortal.Port;
                var password = this._outputPortal.Password;
                bool isProxyUsed;
                var proxy = GESCOMUtility.CreatProxy(GescomConfiguration.Instance.UseProxy, out isProxyUsed);

                // Request body for the V2 document creation. The index dictionary is passed
                // directly as the metadata map.
                var data = new Document2()
                {
                    idParentFolder = idParent,
                    name = name,
                    file = file,
                    description = string.Empty,
                    type = idDMSDocType,
                    metadatas = indexes,
                    signature = signature,
                    todolist = user,
                };
                ObResponseCreateDocumentPost obResponsePost = null;
                bool isWebExceptionOccured;
                // Only WebException is retried. An ObException or any other exception leaves the
                // loop at once and goes to the outer catches.
                int maxNumberOfTries = GescomConfiguration.Instance.WebExceptionSendTryTimes;
                int numberOfTries = 1;
                // Each attempt builds a new request and hashes the file again with SHA-256 for the
                // checksum. numberOfTries goes up in finally after every attempt. With a
                // configured maximum of 3, attempts 1, 2 and 3 run. A maximum of 0 or 1 still
                // allows one attempt.
                do
                    {
                    try
                        {
                        obResponsePost = WSRestV2Facade.CreateDocumentPost(new ObRequestCreateDocumentPost(new ObWsRequest(login, password, ipAdress, port, isHttps, proxy, GESCOMConst.TIMEOUT_OTHER_REQUEST, null, isProxyUsed), data, GESCOMUtility.GetSHA256HashFromFile(file), ObChecksumAlgo.SHA256));
                        isWebExceptionOccured = false;
                        }
                    catch (WebException e)
                        {
                        LogFileManager.Error("Problème d'ajout de document WebException, tentative d'envoi num = " + numberOfTries, typeof(PortalRest), e);
                        isWebExceptionOccured = true;
                        }
                    finally
                        {
                        numberOfTries++;
                        }
                    }
                while (isWebExceptionOccured && (numberOfTries <= maxNumberOfTries));

                // If all attempts fail with WebException, obResponsePost stays null and the
                // generic error is returned. Success requires a Content-Location header in the
                // response.
                if (obResponsePost != null && !string.IsNullOrEmpty(obResponsePost.ContentLocation))
                    {
                    // The document id is the last path segment of the Content-Location value. For
                    // example, ".../documents/42" gives "42".
                    idDocument = obResponsePost.ContentLocation.Split('/').Last();
                    return new SendStatus(true, string.Empty, idDocument);
                    }

                return new SendStatus(false, "PeldaRa.PortalRest.AddDocument.Error.Other", idDocument);
                }
            catch (ObException obException)
                {
                LogFileManager.Error("Problème d'ajout de document : " + obException.message, typeof(PortalRest), obException);

                // Maps the API error code to a resource key in LastError. Codes that are not
                // listed get the generic AddDocument error key.
                switch (obException.code)
                    {
                    case "INTERNAL_ERROR":
                        this.LastError = "INTERNAL_ERROR_ErrorConnectingToServer";
                        break;
                    case "PERMISSION_DENIED":
                    case "NOT_AUTHORIZED_USER":
                        this.LastError = "NOT_AUTHORIZED_USER";
                        break;
                    case "INVALID_CREDENTIALS":
                    case "MISSING_CREDENTIALS":
                        this.LastError = "PeldaRa.Portal.PortalRest.RestException";
                        break;
                    case "INVALID_REQUEST_PARAMETER":
                        this.LastError = "INVALID_REQUEST_PARAMETER";
                        break;
                    default:
                        this.LastError = "PeldaRa.PortalRest.AddDocument.Error.Other";
                        break;
                    }

                return new SendStatus(false, this.LastError, idDocument);
                }
            catch (Exception ex)
                {
                LogFileManager.Error("Problème d'ajout de document", typeof(PortalRest), ex);
                return new SendStatus(false, "PeldaRa.PortalRest.AddDocument.Error.Other", idDocument);
                }
            }

        /// <summary>
        /// Gets the document information.
        /// </summary>
        /// <param name="portal">The portal.</param>
        /// <param name="useProxy">if set to <c>true</c> [use proxy].</param>
        /// <param name="idDocument">The identifier document.</param>
        /// <returns>OpenBeeApi.Common.Serialisation.DocumentWF.</returns>
        public DocumentWF GetDocumentInfo(PortalRest portal, ObProxy useProxy, string idDocument)
            {
            try
                {
                // LastError is cleared first. An ObException with a code not listed below
                // therefore leaves it empty while the method still returns null.
                this.LastError = string.Empty;
                LogFileManager.Debug("begin get document info :", typeof(PortalRest));
                var tmpPortal = (PortalRest)portal.Clone();
                var isHttps = false;

                if (tmpPortal.IPAddress.ToLower().StartsWith("https://"))
                    {
                    isHttps = true;
                    }

                var ipAdress = GESCOMUtility.GetIpAdress(tmpPortal.IPAddress);
                // Changes only the clone's address, because MemberwiseClone copies the fields and
                // the caller's instance keeps its own value.
                tmpPortal.IPAddress = ipAdress;
                bool isProxyUsed;
                var proxy = GESCOMUtility.CreatProxy(useProxy, out isProxyUsed);
                var login = tmpPortal.Login;
                var port = tmpPortal.Port;
                var password = tmpPortal.Password;

                ObResponseDocumentGet obResponseGet = WSRestV2Facade.DocumentGet(new ObRequestDocumentGET(new ObWsRequest(login, password, ipAdress, port, isHttps, proxy, GESCOMConst.TIMEOUT_OTHER_REQUEST, null, isProxyUsed), idDocument));

                // Null anywhere in the response chain gives null without setting LastError. A null
                // result can therefore mean an empty response as well as a failure.
                return obResponseGet?.DocumentGET?.document;
                }
            catch (ObException obException)
                {
                // Unlike AddDocumentV2, LastError here is the translated message from I18n, not a
                // resource key. The internal-error message includes the caller's original address.
                switch (obException.code)
                    {
                    case "INTERNAL_ERROR":
                        this.LastError = string.Format(I18n._("INTERNAL_ERROR_ErrorConnectingToServer"), portal.IPAddress);
                        break;
                    case "DOCUMENT_NOTFOUND":
                        this.LastError = I18n._("NorvaNor.Controls.HistoryManagerUserControl.msg.FileNotExistOnDMS");
                        break;
                    case "PERMISSION_DENIED":
                    case "NOT_AUTHORIZED_USER":
                        this.LastError = I18n._("NOT_AUTHORIZED_USER");
                        break;
                    case "INVALID_CREDENTIALS":
                    case "MISSING_CREDENTIALS":
                        this.LastError = I18n._("PeldaRa.Portal.PortalRest.RestException");
                        break;
                    }

                LogFileManager.Error("error get document info ", typeof(PortalRest), obException);
                return null;
                }
            catch (WebException webex)
                {
                LogFileManager.Error("error get document info :", typeof(PortalRest), webex);
                this.LastError = I18n._("PeldaRa.Portal.PortalRest.RestException");
                return null;
                }
            catch (Exception ex)
                {
                LogFileManager.Error("error get document info :", typeof(PortalRest), ex);
                // Any other exception is reported as if the file did not exist on the DMS.
                this.LastError = I18n._("NorvaNor.Controls.HistoryManagerUserControl.msg.FileNotExistOnDMS");
                return null;
                }
            }

        /// <summary>
        /// Adds a folder.
        /// </summary>
        /// <param name="idParent">The identifier parent.</param>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <returns>System.String.</returns>
        private string AddFolder(string idParent, string name, string description)
            {
            try
                {
                // The URL is built by simple joining of address, port and the controller path. The
                // address is used as stored, with no GetIpAdress filtering.
                var urlController = this._outputPortal.IPAddress + ":" + this._outputPortal.Port + GESCOMConst.REST_METHOD_ADD_FOLDER;
                var nameValueCollection = new NameValueCollection()
                                              {
                                                      { GESCOMConst.REST_IDPARENT, idParent },
                                                      { GESCOMConst.REST_NAME, name },
                                                      { GESCOMConst.REST_DESCRIPTION, description },
                                                  };

                // LastError is a property, so it cannot be passed by ref. A local copy goes to
                // ExecutePOSTRequest, and whatever it leaves is written back.
                var lastError = this.LastError;
                var result = GESCOMUtility.ExecutePOSTRequest(this._outputPortal.Login, this._outputPortal.Password, urlController, nameValueCollection, ref lastError, GescomConfiguration.Instance.UseProxy);
                this.LastError = lastError;
                return result;
                }
            catch (Exception ex)
                {
                LogFileManager.Error("Problème de requete POST sur PortalRest", typeof(PortalRest), ex);
                // A failure gives an empty string rather than null, and LastError is not changed.
                return string.Empty;
                }
            }

        /// <summary>
        /// Browses the specified portal.
        /// </summary>
        /// <param name="portal">The portal.</param>
        /// <param name="useProxy">if set to <c>true</c> [use proxy].</param>
        /// <param name="racine">The racine.</param>
        /// <returns>Dictionary&lt;System.String, System.String&gt;.</returns>
        public override Dictionary<string, string> Browse(PortalRest portal, ObProxy useProxy, string racine)
            {
            // Maps folder id to folder name for the folders directly under racine.
            Dictionary<string, string> listFolder = new Dictionary<string, string>();
            try
                {
                var tmpPortal = (PortalRest)portal.Clone();
                var isHttps = false;

                if (tmpPortal.IPAddress.ToLower().StartsWith("https://"))
                    {
                    isHttps = true;
                    }

                var ipAdress = GESCOMUtility.GetIpAdress(tmpPortal.IPAddress);
                var login = tmpPortal.Login;
                var port = tmpPortal.Port;
                var password = tmpPortal.Password;
                bool isProxyUsed;
                var proxy = GESCOMUtility.CreatProxy(GescomConfiguration.Instance.UseProxy, out isProxyUsed);
                var obWeb = new ObWsRequest(login, password, ipAdress, port, isHttps, proxy, GESCOMConst.TIMEOUT_OTHER_REQUEST, null, isProxyUsed);

                // The request asks for the children of racine filtered to type "folder". The other
                // three filters are left null.
                var obResponseV2 = WSRestV2Facade.FolderGet(new ObRequestFolderGet(obWeb, racine, "folder", null, null, null));

                List<Folder> folders = obResponseV2.FolderGetObj.folders;
                foreach (Folder folder in folders)
                    {
                    // Add throws on a duplicate folder id. The catch then logs it and returns null
                    // instead of a partial dictionary.
                    listFolder.Add(folder.folder.idFolder, folder.folder.name);
                    }

                return listFolder;
                }
            catch (Exception e)
                {
                LogFileManager.Error(string.Empty, this.GetType(), e);
                // Null means failure. An empty dictionary means the request worked and no folders
                // were returned.
                return null;
                }
            }

        /// <summary>
        /// Gets the document types.
        /// </summary>
        /// <param name="portal">The portal.</param>
        /// <param name="useProxy">if set to <c>true</c> [use proxy].</param>
        /// <param name="allZonesModel">All the zone models.</param>
        /// <returns>List&lt;ZoneModel&gt;.</returns>
        public List<ZoneModel> GetDocumentTypes(PortalRest portal, ObProxy useProxy, ref List<ZoneModel> allZonesModel)
            {
            // Holds the returned subset: types whose rule is active and whose grammar name and
            // tree are both set. The ref list receives every type that has metadata.
            var listGespiZoneModel = new List<ZoneModel>();
            // The cast is done outside the try, so a null portal throws to the caller. The clone's
            // IPAddress is changed below without affecting the caller's instance.
            var tmpPortal = portal.Clone() as PortalRest;
            try
                {
                var isHttps = false;
                if (tmpPortal.IPAddress.ToLower().StartsWith("https://"))
                    {
                    isHttps = true;
                    }

                var ipAdress = GESCOMUtility.GetIpAdress(tmpPortal.IPAddress);
                tmpPortal.IPAddress = ipAdress;
                bool isProxyUsed;
                var proxy = GESCOMUtility.CreatProxy(useProxy, out isProxyUsed);
                LogFileManager.Debug("begin retrieve all document types :", typeof(PortalRest));
                var obResp = WSRestV2Facade.DocumentTypes(new ObRequestDocumentTypesGET(new ObWsRequest(tmpPortal.Login, tmpPortal.Password, tmpPortal.IPAddress, tmpPortal.Port, isHttps, proxy, GESCOMConst.TIMEOUT_OTHER_REQUEST, null, isProxyUsed)));

                // allZonesModel is cleared only after the request has succeeded, so a failed
                // request leaves it as it was. A failure during the loop below leaves it partly
                // filled, while the method returns null.
                allZonesModel.Clear();

                foreach (DocumentType dmsDocumentType in obResp.DocumentTypes.types)
                    {
                    var zones = new List<ZoneIndex>();
                    foreach (Metadatas metadata in dmsDocumentType.type.metadatas)
                        {
                        // Each DMS metadata becomes one index zone holding a single DMSIndex. It
                        // starts as VARCHAR with the metadata's mandatory flag, id and name.
                        var zone = new ZoneIndex { TypeZone = TypeZone.Index };
                        zone.ListDmsIndex.Add(new DMSIndex(DMSType.VARCHAR, metadata.metadata.mandatory, metadata.metadata.id, metadata.metadata.name));
                        // The type name is matched case-insensitively through ToUpper. A name not
                        // listed keeps the VARCHAR default.
                        switch (metadata.metadata.type.ToUpper())
                            {
                            case "VARCHAR":
                                zone.ListDmsIndex.First().DMSType = DMSType.VARCHAR;
                                break;
                            case "DATE":
                                zone.ListDmsIndex.First().DMSType = DMSType.DATE;
                                break;
                            case "DECIMAL":
                                zone.ListDmsIndex.First().DMSType = DMSType.DECIMAL;
                                break;
                            case "INT":
                                zone.ListDmsIndex.First().DMSType = DMSType.INT;
                                break;
                            case "LIST":
                                zone.ListDmsIndex.First().DMSType = DMSType.LIST;
                                break;
                            case "TEXTE":
                                zone.ListDmsIndex.First().DMSType = DMSType.TEXTE;
                                break;
                            case "BOOLEAN":
                                zone.ListDmsIndex.First().DMSType = DMSType.BOOLEAN;
                                break;
                            }

                        zones.Add(zone);
                        }

                    // Document types with no metadata are skipped completely and appear in neither
                    // list.
                    if (zones.Count > 0)
                        {
                        // Each model gets one document-type mapping with an empty server id and
                        // the DMS type id. For example, type id "5" gives a mapping ("", "5").
                        var listDocType = new List<IdDocTypeDMSObject>
                                              {
                                                  new IdDocTypeDMSObject(string.Empty, dmsDocumentType.type.id)
                                              };
                        // Grammar name and tree become the model's two Naming values. A type
                        // without a rule or grammar object would throw here and end the whole
                        // retrieval in the catch.
                        var zoneGespi = new ZoneModel(
                            dmsDocumentType.type.name, new Naming(dmsDocumentType.type.rule.grammar.name), new Naming(dmsDocumentType.type.rule.grammar.tree), new System.Collections.ObjectModel.Collection<ZoneIndex>(zones), listDocType);
                        allZonesModel.Add(zoneGespi);
                        // Only active rules that have both a grammar name and a grammar tree go
                        // into the returned list.
                        if (dmsDocumentType.type.rule.active)
                            {
                            if (!string.IsNullOrEmpty(dmsDocumentType.type.rule.grammar.name) && !string.IsNullOrEmpty(dmsDocumentType.type.rule.grammar.tree))
                                {
                                listGespiZoneModel.Add(zoneGespi);
                                }
                            }
                        }
                    }

                LogFileManager.Debug("end retrieve all document types :", typeof(PortalRest));
                return listGespiZoneModel;
                }
            catch (Exception ex)
                {
                // The failure is reported by a null result and LastError.
                LogFileManager.Error("error retrieve all document types :", typeof(PortalRest), ex);
                // LastError gets the raw exception message here, not a resource key.
                this.LastError = ex.Message;
                listGespiZoneModel = null;
                }

            return listGespiZoneModel;
            }

        /// <summary>
        /// Gets all document types V2.
        /// </summary>
        /// <param name="portal">The portal.</param>
        /// <param name="useProxy">if set to <c>true</c> [use proxy].</param>
        /// <returns>System.Object.</returns>
        public object GetAllDocumentTypes(PortalRest portal, ObProxy useProxy)
            {
            // Same conversion as GetDocumentTypes, but it returns every type that has metadata,
            // with no rule filter. The catch returns the exception object, so callers must check
            // the result's type.
            var listGespiZoneModel = new List<ZoneModel>();
            try
                {
                var tmpPortal = (PortalRest)portal.Clone();
                var isHttps = false;
                if (tmpPortal.IPAddress.ToLower().StartsWith("https://"))
                    {
                    isHttps = true;
                    }

                var ipAdress = GESCOMUtility.GetIpAdress(tmpPortal.IPAddress);
                tmpPortal.IPAddress = ipAdress;
                bool isProxyUsed;
                var proxy = GESCOMUtility.CreatProxy(useProxy, out isProxyUsed);
                LogFileManager.Debug("begin retrieve all document types :", typeof(PortalRest));
                // Uses the useProxy argument and the filtered address kept on the clone, as
                // GetDocumentTypes does.
                var obResp = WSRestV2Facade.DocumentTypes(new ObRequestDocumentTypesGET(new ObWsRequest(tmpPortal.Login, tmpPortal.Password, tmpPortal.IPAddress, tmpPortal.Port, isHttps, proxy, GESCOMConst.TIMEOUT_OTHER_REQUEST, null, isProxyUsed)));

                foreach (DocumentType dmsDocumentType in obResp.DocumentTypes.types)
                    {
                    var zones = new List<ZoneIndex>();
                    foreach (Metadatas metadata in dmsDocumentType.type.metadatas)
                        {
                        var zone = new ZoneIndex { TypeZone = TypeZone.Index };
                        zone.ListDmsIndex.Add(new DMSIndex(DMSType.VARCHAR, metadata.metadata.mandatory, metadata.metadata.id, metadata.metadata.name));
                        switch (metadata.metadata.type.ToUpper())
                            {
                            case "VARCHAR":
                                zone.ListDmsIndex.First().DMSType = DMSType.VARCHAR;
                                break;
                            case "DATE":
                                zone.ListDmsIndex.First().DMSType = DMSType.DATE;
                                break;
                            case "DECIMAL":
                                zone.ListDmsIndex.First().DMSType = DMSType.DECIMAL;
                                break;
                            case "INT":
                                zone.ListDmsIndex.First().DMSType = DMSType.INT;
                                break;
                            case "LIST":
                                zone.ListDmsIndex.First().DMSType = DMSType.LIST;
                                break;
                            case "TEXTE":
                                zone.ListDmsIndex.First().DMSType = DMSType.TEXTE;
                                break;
                            case "BOOLEAN":
                                zone.ListDmsIndex.First().DMSType = DMSType.BOOLEAN;
                                break;
                            }

                        zones.Add(zone);
                        }

                    if (zones.Count > 0)
                        {
                        var listDocType = new List<IdDocTypeDMSObject>
                                                 {
                                                     new IdDocTypeDMSObject(string.Empty, dmsDocumentType.type.id)
                                                 };
                        var zoneGespi = new ZoneModel(
                            dmsDocumentType.type.name, new Naming(dmsDocumentType.type.rule.grammar.name), new Naming(dmsDocumentType.type.rule.grammar.tree), new System.Collections.ObjectModel.Collection<ZoneIndex>(zones), listDocType);
                        // Every converted type is kept, whatever the state of its rule.
                        listGespiZoneModel.Add(zoneGespi);
                        }
                    }

                LogFileManager.Info("end retrieve all document types :", typeof(PortalRest));
                return listGespiZoneModel;
                }
            catch (Exception ex)
                {
                LogFileManager.Error("error retrieve all document types :", typeof(PortalRest), ex);
                this.LastError = ex.Message;
                // The exception itself is returned instead of null, with its message also in
                // LastError.
                return ex;
                }
            }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>Nouvelle instance et exacte copie de l'instance courante.</returns>
        public object Clone()
            {
            // Shallow copy: value and string fields are copied, and reference-typed fields such as
            // _outputPortal are shared with the original. The helper methods only reassign the
            // clone's IPAddress, which does not affect the source.
            return this.MemberwiseClone();
            }
        }
}
