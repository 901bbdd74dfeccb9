/*
 * An exception carrying a failed request's RestAPIResults code, which Code returns and the message
 * names.
 */
using System;
using VellaLix.Module.RestAPI;

namespace VellaLix.Service.RestAPI.Rx
{
    public class RxHttpException : Exception
    {
        public RestAPIResults Code { get; }

        public RxHttpException(RestAPIResults code) : base("rest request failed: " + code)
        {
            Code = code;
        }
    }
}
