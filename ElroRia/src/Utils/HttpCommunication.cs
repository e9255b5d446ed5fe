/*
 * Groups four web service clients for solar loads, surface heat gain, regional codes and snapshot
 * reports. Each is a nested subclass of HttpCommunicationBase, parameterized by itself and a
 * response type. Each constructor assigns _client a new HttpClient whose base address is the
 * matching _endPoint URL, so every instance holds its own client.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using DorneVex.Communication;
using ElroRia.Utils.Objects.ApiObjects;
using ElroRia.Utils.Objects.SnapshotsObjects;

namespace ElroRia.Utils;

public class HttpCommunication
{
    public class SurfaceSolarLoads : HttpCommunicationBase<SurfaceSolarLoads, SolarLoadsResponse>
    {
        public SurfaceSolarLoads() => _client = new HttpClient { BaseAddress = new Uri(_endPoint.SURFACE_SOLAR_LOADS) };
    }

    public class SurfaceHeatGain : HttpCommunicationBase<SurfaceHeatGain, List<SurfaceTransient>>
    {
        public SurfaceHeatGain() => _client = new HttpClient { BaseAddress = new Uri(_endPoint.SURFACE_HEAT_GAIN) };
    }

    public class GetRegionalCodes : HttpCommunicationBase<GetRegionalCodes,CodeObject>
    {
        public GetRegionalCodes() => _client = new HttpClient() { BaseAddress = new Uri(_endPoint.URL_GET_CODES) };
    }
    
    public class Reports : HttpCommunicationBase<Reports,ReportResponse>
    {
        public Reports() => _client = new HttpClient { BaseAddress = new Uri(_endPoint.URL_TORNEVIO_SNAPSHOT) };
    }
}
