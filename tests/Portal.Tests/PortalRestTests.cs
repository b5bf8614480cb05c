/*
 * DmsFixture starts DmsServer.exe under mono on a free local port, waits until PortalRest can
 * authenticate, and builds a document type with three metadata fields. It then registers the
 * portal in the configuration and saves a model whose zones map to those fields. xUnit creates the
 * fixture once and shares it across all of PortalRestTests. The tests call Send with argument
 * arrays built by Args, then check the outcome through the server's API and its store folder. The
 * last test uses a short-lived HttpListener that answers 500 to check the error text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using OpenBeeApi;
using OpenBeeApi.WSRestRequest;
using OpenBeeApi.WSRestRequest.GetRequest;
using OpenBeeApi.WSRestV2Response.DocumentTypes;
using OPI;
using PeldaRa;
using PeldaRa.Configuration;
using PeldaRa.Input;
using PeldaRa.Portal;
using Xunit;

namespace Portal.Tests
{
    /// <summary>
    /// Starts the stand-in document server on a free port of 127.0.0.1, makes a document type on it
    /// through PortalRest, names the server in the settings and writes a model mapped to the type.
    /// </summary>
    public class DmsFixture : IDisposable
    {
        /// <summary>
        /// The portal is registered under this id, so Args with any other id targets a server that
        /// is not configured.
        /// </summary>
        public const string IdServer = "7";
        public const string ModelName = "PortalTestModel";
        private readonly Process _server;

        public DmsFixture()
        {
            I18n.Init(GESCOMConst.DefaultLang, GESCOMConst.DefaultLang, GESCOMConst.I18N_FILE, GESCOMConst.PRODUCT_NAME);
            // Binding to port 0 lets the system choose a free port. The listener is stopped so the
            // server process can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Store = Path.Combine(Path.GetTempPath(), "dms-" + Guid.NewGuid().ToString("N"));
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DmsServer.exe");
            // The server is given its port, its store folder, and the user name and password
            // PortalRest logs in with.
            _server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port + " \"" + Store + "\" gescom secret") { UseShellExecute = false });

            Portal = new PortalRest("http://127.0.0.1", port.ToString(), "gescom", "secret", IdServer);
            // Retries authentication up to 100 times at 100 ms intervals, about 10 s in all, while
            // the server process starts.
            for (var i = 0; i < 100 && !Portal.Authentification(new ObProxy()); i++)
                Thread.Sleep(100);
            // Makes this portal the only configured document server, so Send can find it by
            // IdServer.
            GescomConfiguration.Instance.ListSyvirioDms = new List<PortalRest> { Portal };

            TypeId = ((DocumentTypeObj)Portal.AddDocumentType(Portal, "Invoice")).id;
            Portal.AddDocumentTypeMetadata(Portal, new ZoneIndex { Value = "Number", ERPType = DMSType.VARCHAR }, TypeId);
            Portal.AddDocumentTypeMetadata(Portal, new ZoneIndex { Value = "Client", ERPType = DMSType.LIST }, TypeId);
            Portal.AddDocumentTypeMetadata(Portal, new ZoneIndex { Value = "Amount", ERPType = DMSType.DECIMAL }, TypeId);
            // Single expects exactly one document type on the fresh server.
            var type = ((List<ZoneModel>)Portal.GetAllDocumentTypes(Portal, new ObProxy())).Single();
            // Maps each metadata name to the id the server gave it. Zone and Args look names up
            // here, so Ids must be filled before either is called.
            Ids = type.Zones.Select(z => z.ListDmsIndex[0]).ToDictionary(d => d.Name, d => d.ID);

            var model = new ZoneModel { Name = ModelName };
            model.Zones.Add(Zone("Number", DMSType.VARCHAR, true));
            model.Zones.Add(Zone("Client", DMSType.LIST, false));
            model.Zones.Add(Zone("Amount", DMSType.DECIMAL, false));
            // Zone 2 is Amount, and its comma decimal symbol makes "1.234,56" read as 1234.56.
            model.Zones[2].DecimalSymbol = ",";
            model.ListIdDocTypeDms.Add(new IdDocTypeDMSObject(IdServer, TypeId));
            var models = new Models();
            // The model is stored under an ERP named Other and saved to the models file that the
            // send reads.
            models.Erps.Add(new ERP { Name = "Other", ZoneModels = { model } });
            models.Save(GESCOMConst.MODELESDOCUMENTS_FILE);

            // The PDF lives inside the store folder, so Dispose removes it with the folder.
            Pdf = Path.Combine(Store, "INV-01.pdf");
            File.WriteAllText(Pdf, "%PDF-1.4\n%test document\n%%EOF\n");
        }

        public string Store { get; }
        public string Pdf { get; }
        public PortalRest Portal { get; }
        public string TypeId { get; }
        public Dictionary<string, string> Ids { get; }

        private ZoneIndex Zone(string name, DMSType type, bool mandatory)
        {
            var zone = new ZoneIndex { Value = name, TypeZone = TypeZone.Index, ERPType = type };
            // Binds the zone to its metadata id on this server and document type, with the given
            // mandatory flag.
            zone.ListDmsIndex.Add(new DMSIndex(type, mandatory, Ids[name], name, IdServer, TypeId));
            return zone;
        }

        /// <summary>GESCOMOutPut's argument layout (as 009 builds it): the send starts reading at index 8.</summary>
        public string[] Args(string idServer, params string[] indexes)
        {
            // The head takes indexes 0 to 8: output kind, server id, model name, PDF path and a
            // final "false".
            var head = new[] { "Portal", idServer, "F1", "1", "INV-01", ModelName, string.Empty, Pdf, "false" };
            // Each index is appended as Name=Value=id=TYPE=typeId=1===. For example,
            // "Number=F-001" becomes "Number=F-001=" + Ids["Number"] + "=VARCHAR=" + TypeId +
            // "=1===".
            return head.Concat(indexes.Select(i => i + "=" + Ids[i.Split('=')[0]] + "=" + Type(i) + "=" + TypeId + "=1===")).ToArray();
        }

        private static string Type(string index)
        {
            // Only the name before the first '=' decides the type, and names other than Client and
            // Amount fall back to VARCHAR.
            switch (index.Split('=')[0])
            {
                case "Client": return "LIST";
                case "Amount": return "DECIMAL";
                default: return "VARCHAR";
            }
        }

        public void Dispose()
        {
            // The server is stopped and waited for before its store folder, including stored
            // documents, is deleted.
            _server.Kill();
            _server.WaitForExit();
            Directory.Delete(Store, true);
        }
    }

    /// <summary>
    /// IClassFixture gives every test in this class the same DmsFixture instance.
    /// </summary>
    public class PortalRestTests : IClassFixture<DmsFixture>
    {
        private readonly DmsFixture _dms;

        public PortalRestTests(DmsFixture dms)
        {
            _dms = dms;
        }

        [Fact]
        public void Send_ArchivesTheDocumentWithItsMetadata()
        {
            // The 8 passed to Send is the index at which it starts reading the argument array.
            var status = new PortalRest().Send(_dms.Args(DmsFixture.IdServer, "Number=F-001", "Amount=1.234,56"), 8);

            Assert.True(status.SendResponse, status.LastError);
            Assert.Equal(DmsFixture.IdServer, status.IdOutput);
            var doc = _dms.Portal.GetDocumentInfo(_dms.Portal, new ObProxy(), status.IdNameDocument);
            Assert.Equal("INV-01", doc.name);
            Assert.Equal(_dms.TypeId, doc.type);
            Assert.Equal("F-001", doc.metadatas[_dms.Ids["Number"]]);
            // With the comma decimal symbol, "1.234,56" is expected to reach the server as
            // "1234.56".
            Assert.Equal("1234.56", doc.metadatas[_dms.Ids["Amount"]]);
            Assert.Equal(File.ReadAllBytes(_dms.Pdf), File.ReadAllBytes(Path.Combine(_dms.Store, "files", doc.id, "INV-01.pdf")));
        }

        [Fact]
        public void Send_AddsANewListValueToTheServerList()
        {
            var status = new PortalRest().Send(_dms.Args(DmsFixture.IdServer, "Number=F-002", "Client=ACME Corp"), 8);

            Assert.True(status.SendResponse, status.LastError);
            // A web-service client built separately from PortalRest reads the server's lists
            // directly.
            var ws = new ObWsRequest("gescom", "secret", "127.0.0.1", _dms.Portal.Port, false, null, 5000, null);
            // Finds the id of the list behind the Client metadata field.
            var idList = WSRestFacade.GetIndexes(new ObGetRequestGetIndexes(ws, _dms.TypeId)).Indexes.IndexList.Single(i => i.idIndex == _dms.Ids["Client"]).idIndexList;
            Assert.Contains("ACME Corp", WSRestFacade.GetListItems(new ObGetRequestGetListItems(ws, idList)).Items.items.Select(i => i.metadataListValue));
        }

        [Fact]
        public void Send_RefusesAMissingMandatoryIndex()
        {
            // Number is the only mandatory zone, and it is sent empty.
            var status = new PortalRest().Send(_dms.Args(DmsFixture.IdServer, "Number=", "Amount=10"), 8);

            Assert.False(status.SendResponse);
            Assert.False(status.ErrorFromCondition);
            Assert.Equal("Index vide : Number", status.LastError);
        }

        [Fact]
        public void Send_UnknownServer_GivesFolderDeletedFromConfiguration()
        {
            // Server id 99 is not in the configured portal list.
            var status = new PortalRest().Send(_dms.Args("99", "Number=F-003"), 8);

            Assert.False(status.SendResponse);
            Assert.Equal("PeldaRa.Output.FolderDeletedFromConfiguration", status.LastError);
        }

        [Fact]
        public void GetDocumentInfo_InternalErrorNamesTheServerAsked()
        {
            // a server that answers with an internal error, asked before any Send
            var probe = new TcpListener(IPAddress.Loopback, 0);
            // The same free-port lookup as the fixture.
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                // Answers only the first request, with status 500 and an INTERNAL_ERROR JSON body.
                server.BeginGetContext(r =>
                {
                    var response = server.EndGetContext(r).Response;
                    var body = System.Text.Encoding.UTF8.GetBytes("{\"code\":\"INTERNAL_ERROR\",\"message\":\"store unreadable\"}");
                    response.StatusCode = 500;
                    response.OutputStream.Write(body, 0, body.Length);
                    response.Close();
                }, null);
                var rest = new PortalRest();

                // The portal being called is a different object from the one whose LastError is
                // read. The failure is expected to give null and to record a message built from
                // the server address.
                Assert.Null(rest.GetDocumentInfo(new PortalRest("http://127.0.0.1", port.ToString(), "gescom", "secret", "8"), new ObProxy(), "1"));
                Assert.Equal(string.Format(I18n._("INTERNAL_ERROR_ErrorConnectingToServer"), "http://127.0.0.1"), rest.LastError);
            }
        }
    }
}
