// Stand-in for the OpenBee DMS REST SDK (not the real thing): the v1 calls (document type indexes and
// list items) used by PortalRest.
namespace OpenBeeApi.WSDto
{
    using System.Collections.Generic;

    public class IndexDto
    {
        public string idIndex { get; set; }
        public string idIndexList { get; set; }
    }

    public class IndexesObj
    {
        public List<IndexDto> IndexList { get; set; }
    }

    public class ObResponseGetIndexes
    {
        public IndexesObj Indexes { get; set; }
    }

    public class ItemDto
    {
        public string metadataListValue { get; set; }
    }

    public class ItemsObj
    {
        public List<ItemDto> items { get; set; }
    }

    public class ObResponseGetListItems
    {
        public ItemsObj Items { get; set; }
    }
}

namespace OpenBeeApi.WSRestRequest.GetRequest
{
    using OpenBeeApi.Common.Request;

    public class ObGetRequestGetIndexes : ObRequest
    {
        public ObGetRequestGetIndexes(ObWsRequest ws, string idDocumentType) : base(ws)
        {
            IdDocumentType = idDocumentType;
        }

        public string IdDocumentType { get; }
    }

    public class ObGetRequestGetListItems : ObRequest
    {
        public ObGetRequestGetListItems(ObWsRequest ws, string idList) : base(ws)
        {
            IdList = idList;
        }

        public string IdList { get; }
    }
}

namespace OpenBeeApi.WSRestRequest
{
    using System;
    using OpenBeeApi.Common.Utility;
    using OpenBeeApi.WSDto;
    using OpenBeeApi.WSRestRequest.GetRequest;

    public static class WSRestFacade
    {
        /// <summary>Indexes of a document type; idIndexList is set for LIST indexes.</summary>
        public static ObResponseGetIndexes GetIndexes(ObGetRequestGetIndexes r)
        {
            return new ObResponseGetIndexes { Indexes = ObHttp.Call<IndexesObj>(r.Ws, "GET", "/api/v1/documenttypes/" + Uri.EscapeDataString(r.IdDocumentType) + "/indexes", null) };
        }

        public static ObResponseGetListItems GetListItems(ObGetRequestGetListItems r)
        {
            return new ObResponseGetListItems { Items = ObHttp.Call<ItemsObj>(r.Ws, "GET", "/api/v1/lists/" + Uri.EscapeDataString(r.IdList) + "/items", null) };
        }
    }
}
