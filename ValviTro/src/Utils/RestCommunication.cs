/*
 * Declares the REST client for automatic glazing distribution, whose response is typed as a list
 * of SurfaceTransient.
 */
using DorneVex.Communication;
using ElroRia.Utils;
using ElroRia.Utils.Objects.ApiObjects;
using System;
using System.Collections.Generic;

namespace ValviTro.Utils
{
    public class RestCommunication
    {
        public class AutoDistributeGlazing : HttpCommunicationBase<AutoDistributeGlazing, List<SurfaceTransient>>
        {
            /// <summary>
            /// Both _client and _endPoint are members of HttpCommunicationBase; the HttpClient is
            /// given its base address from the AUTODISTRIBUTE_GLAZING endpoint.
            /// </summary>
            public AutoDistributeGlazing()
            {
                _client = new System.Net.Http.HttpClient
                {
                    BaseAddress = new Uri(_endPoint.AUTODISTRIBUTE_GLAZING)
                };
            }
        }
    }

}
