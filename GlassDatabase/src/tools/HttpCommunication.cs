/*
 * Groups three HTTP clients, each tied through the generic base class to one endpoint URL and one
 * response model type.
 */
using System;
using System.Net.Http;
using DorneVex.Communication;
using GlassDatabase.model;

namespace GlassDatabase.tools
{
    public class HttpCommunication
    {
        /// <summary>
        /// Each constructor replaces the inherited _client with one whose base address is its
        /// endpoint URL from the inherited _endPoint; a malformed URL makes the Uri constructor
        /// throw.
        /// </summary>
        public class GetRegion : HttpCommunicationBase<GetRegion, GetRegionModel>
        {
            public GetRegion()
            {
                _client = new HttpClient
                {
                    BaseAddress = new Uri(_endPoint.URL_GET_REGION)
                };
            }
        }

        public class DefaultOptionFilter : HttpCommunicationBase<DefaultOptionFilter, DefaultOptionFiltersModel>
        {
            public DefaultOptionFilter()
            {
                _client = new HttpClient
                {
                    BaseAddress = new Uri(_endPoint.URL_DEFAULT_OPTION_FILTERS)
                };
            }
        }

        public class GetGlassDatabase : HttpCommunicationBase<GetGlassDatabase, LincModel>
        {
            public GetGlassDatabase()
            {
                _client = new HttpClient
                {
                    BaseAddress = new Uri(_endPoint.URL_LINC_DATA_GET)
                };
            }
        }
    }
}
