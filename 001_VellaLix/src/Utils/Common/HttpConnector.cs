using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using log4net;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using VellaLix.Utils.http;

namespace VellaLix.Utils.Common
{
    /// <summary>
    /// Sends the REST requests. Requests and posted actions run one after another on the
    /// connector's worker, and each callback is called there with the response. A request that
    /// gets no answer (or a 5xx answer) is sent again while tries remain; a callback always gets a
    /// response object, whose StatusCode is 0 when nothing came back.
    /// </summary>
    public static class HttpConnector
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(HttpConnector));

        private static readonly HttpClient mClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(15) };
        private static readonly Handler mHandler = new Handler("HttpConnector");
        private static readonly Handler mSecondHandler = new Handler("HttpConnector2");

        private const int RETRY_INTERVAL_MS = 500;

        /// <summary>
        /// The device type named to the server in every request id (see GetGatewayClientType).
        /// </summary>
        public static WinDeviceType ClientDeviceType = WinDeviceType.PC_CLIENT;

        public static string GetGatewayClientType()
        {
            return RestUris.GetGatewayClientType(ClientDeviceType);
        }

        public static void postExecute(HttpRequest request, Action<HttpResponse> callback)
        {
            postExecute(request, callback, 1, null, false);
        }

        /// <param name="retryTimes">how many times the request is sent at most</param>
        /// <param name="headers">headers added to this request, may be null</param>
        /// <param name="retryOnFailure">when false the request is sent once</param>
        public static void postExecute(HttpRequest request, Action<HttpResponse> callback, int retryTimes,
            Dictionary<string, string> headers, bool retryOnFailure)
        {
            mHandler.postAction(() =>
            {
                HttpResponse response = execute(request, headers, retryOnFailure ? retryTimes : 1);
                callback?.Invoke(response);
            });
        }

        /// <summary>
        /// Runs on a second worker, so a slow request here does not hold up the others.
        /// </summary>
        /// <param name="delay">milliseconds to wait before sending</param>
        public static void postExecuteOnSecondThread(HttpRequest request, Action<HttpResponse> callback, int retryTimes, double delay)
        {
            mSecondHandler.postAction(() =>
            {
                if (delay > 0)
                {
                    Thread.Sleep(TimeSpan.FromMilliseconds(delay));
                }
                HttpResponse response = execute(request, null, retryTimes);
                callback?.Invoke(response);
            });
        }

        public static void postRunAction(Action action)
        {
            mHandler.postAction(action);
        }

        private static HttpResponse execute(HttpRequest request, Dictionary<string, string> headers, int retryTimes)
        {
            HttpResponse response = null;
            for (int i = 0; i < Math.Max(1, retryTimes); i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(RETRY_INTERVAL_MS);
                    log.Info(string.Format("retry {0} {1}", i, request.Method));
                }
                response = send(request, headers);
                if (response.StatusCode != 0 && response.StatusCode < 500)
                {
                    break;
                }
            }
            return response;
        }

        private static HttpResponse send(HttpRequest request, Dictionary<string, string> headers)
        {
            HttpResponse response = new HttpResponse();
            try
            {
                using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(request.Method), request.Uri))
                {
                    string contentType = HttpRequest.CONTENT_TYPE_JSON;
                    var allHeaders = new List<KeyValuePair<string, string>>(request.Headers);
                    if (headers != null)
                    {
                        allHeaders.AddRange(headers);
                    }
                    foreach (var header in allHeaders)
                    {
                        if (string.Equals(header.Key, HttpRequest.HEADER_CONTENT_TYPE, StringComparison.OrdinalIgnoreCase))
                        {
                            contentType = header.Value;
                        }
                        else
                        {
                            message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    if (request.hasData())
                    {
                        message.Content = new ByteArrayContent(request.getData());
                        message.Content.Headers.TryAddWithoutValidation(HttpRequest.HEADER_CONTENT_TYPE, contentType);
                    }

                    using (HttpResponseMessage answer = mClient.Send(message))
                    {
                        response.StatusCode = (int)answer.StatusCode;
                        response.Data = answer.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    }
                }
            }
            catch (Exception e)
            {
                log.Info(string.Format("{0} request got no response: {1}", request.Method, e.Message));
                response.StatusCode = 0;
                response.Data = new byte[0];
            }
            return response;
        }
    }
}
