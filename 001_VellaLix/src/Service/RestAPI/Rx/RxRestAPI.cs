/*
 * Turns REST requests into single-result observables for the Rx API classes that derive from this
 * one. GetResultObservable sends a request through HttpConnector when subscribed, classifies the
 * answer into an RxHttpResult and passes it, with the UTF-8 body, to a converter. The object,
 * string and no-data variants differ only in that converter. GetRestResponseStatusCode maps a
 * status code and the body's errorCode to a RestAPIResults value.
 */
using System;
using System.Reactive.Linq;
using System.Text;
using log4net;
using VellaLix.Module.RestAPI;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;

namespace VellaLix.Service.RestAPI.Rx
{
    /// <summary>
    /// Base of the Rx REST APIs: each request becomes an observable that sends it through
    /// HttpConnector when subscribed and gives one result.
    /// </summary>
    public class RxRestAPI
    {
        /// <summary>
        /// Body error code telling the client to log in again with the plain password.
        /// </summary>
        public const int ERROR_CODE_NEED_NORMAL_LOGIN_AGAIN = 1000005;
        /// <summary>
        /// Body error codes that name the kind of a 401 answer; any other 401 is E_401_NOT_AUTHENTICATED.
        /// </summary>
        public const int ERROR_CODE_TOKEN_OVERDUE = 40101;
        public const int ERROR_CODE_REFRESH_TOKEN_OVERDUE = 40102;
        public const int ERROR_CODE_INVALID_CONF_PASSWORD = 40103;

        /// <summary>
        /// The RestAPI whose mUris builds the URLs here and whose GetRestResponseStatusCode
        /// classifies each answer.
        /// </summary>
        protected readonly Module.RestAPI.RestAPI restApi;
        protected readonly ILog Log;

        public RxRestAPI(Module.RestAPI.RestAPI restApi)
        {
            this.restApi = restApi;
            // The logger is named after the derived type, so each API's log lines carry its own
            // class name.
            Log = LogManager.GetLogger(GetType());
        }

        protected RestUris uris
        {
            get { return restApi.mUris; }
        }

        /// <summary>
        /// 2xx is NoError, no answer is NoResponse, a 401 is named by its body's errorCode, a body
        /// errorCode 1000005 is E_1000005_NeedNormalLoginAgain, anything else is ServerError.
        /// </summary>
        public static RestAPIResults GetRestResponseStatusCode(HttpResponse httpResponse)
        {
            // A status of 0 counts as no answer from the server, the same as a null response.
            if (httpResponse == null || httpResponse.StatusCode == 0)
            {
                return RestAPIResults.NoResponse;
            }
            if (httpResponse.StatusCode >= 200 && httpResponse.StatusCode < 300)
            {
                return RestAPIResults.NoError;
            }
            ErrorResponse error = httpResponse.hasData()
                ? JsonUtil.toObject<ErrorResponse>(Encoding.UTF8.GetString(httpResponse.Data))
                : null;
            // With no body, or a body that does not parse, the code is 0, which matches none of
            // the named codes.
            int errorCode = error != null ? error.errorCode : 0;
            // This is checked before the 401 test, so 1000005 wins at any status: a 401 or a 500
            // carrying it both give E_1000005_NeedNormalLoginAgain.
            if (errorCode == ERROR_CODE_NEED_NORMAL_LOGIN_AGAIN)
            {
                return RestAPIResults.E_1000005_NeedNormalLoginAgain;
            }
            if (httpResponse.StatusCode == 401)
            {
                // For example, a 401 whose body has errorCode 40102 gives
                // E_401_REFRESH_TOKEN_OVERDUE, and a 401 with no body gives
                // E_401_NOT_AUTHENTICATED.
                switch (errorCode)
                {
                    case ERROR_CODE_TOKEN_OVERDUE:
                        return RestAPIResults.E_401_TOKEN_OVERDUE;
                    case ERROR_CODE_REFRESH_TOKEN_OVERDUE:
                        return RestAPIResults.E_401_REFRESH_TOKEN_OVERDUE;
                    case ERROR_CODE_INVALID_CONF_PASSWORD:
                        return RestAPIResults.E_401_InvalidConfPassword;
                    default:
                        return RestAPIResults.E_401_NOT_AUTHENTICATED;
                }
            }
            // Any other status, such as 404 or 500, when the body does not carry 1000005.
            return RestAPIResults.ServerError;
        }

        /// <summary>
        /// The body of a successful answer parsed as T; a body that does not parse gives ServerError.
        /// </summary>
        /// <param name="timeoutSeconds">0 for the connector's own timeout</param>
        protected IObservable<RxHttpResult<T>> GetObjectResultObservable<T>(HttpRequest request, int timeoutSeconds = 0)
        {
            var observable = GetResultObservable(request, (result, body) =>
            {
                var typed = new RxHttpResult<T>() { Code = result.Code, ErrorDataBuf = result.ErrorDataBuf };
                if (typed.IsNoError())
                {
                    object data = JsonUtil.toObject(body, typeof(T));
                    // A success with no body keeps NoError and leaves Data at default(T). Only a
                    // non-empty body that toObject cannot turn into T becomes ServerError, with
                    // its text kept in ErrorDataBuf.
                    if (data == null && !string.IsNullOrEmpty(body))
                    {
                        typed.Code = RestAPIResults.ServerError;
                        typed.ErrorDataBuf = body;
                    }
                    else
                    {
                        typed.Data = data == null ? default(T) : (T)data;
                    }
                }
                return typed;
            });
            // With a timeout, a result that does not arrive in time ends the stream with a
            // TimeoutException through OnError instead of a result.
            return timeoutSeconds > 0 ? observable.Timeout(TimeSpan.FromSeconds(timeoutSeconds)) : observable;
        }

        protected IObservable<RxHttpResult<string>> GetStringResultObservable(HttpRequest request)
        {
            // Data holds the raw body only on success. On failure the body is in ErrorDataBuf and
            // Data is null.
            return GetResultObservable(request, (result, body) =>
                new RxHttpResult<string>() { Code = result.Code, ErrorDataBuf = result.ErrorDataBuf, Data = result.IsNoError() ? body : null });
        }

        protected IObservable<RxHttpResult> GetNoDataResultObservable(HttpRequest request)
        {
            return GetResultObservable(request, (result, body) => result);
        }

        private IObservable<R> GetResultObservable<R>(HttpRequest request, Func<RxHttpResult, string, R> convert)
        {
            // The observable is cold: nothing is sent until it is subscribed, and each
            // subscription calls postExecute again.
            return Observable.Create<R>(observer =>
            {
                HttpConnector.postExecute(request, response =>
                {
                    // The answer is classified by the RestAPI instance's
                    // GetRestResponseStatusCode, not by the static method above.
                    RxHttpResult result = new RxHttpResult() { Code = restApi.GetRestResponseStatusCode(response) };
                    string body = response != null && response.hasData() ? Encoding.UTF8.GetString(response.Data) : null;
                    if (!result.IsNoError())
                    {
                        result.ErrorDataBuf = body;
                    }
                    R converted;
                    try
                    {
                        // An exception from the converter goes to OnError, so the stream never
                        // gets both an error and a result.
                        converted = convert(result, body);
                    }
                    catch (Exception e)
                    {
                        observer.OnError(e);
                        return;
                    }
                    // Each request gives exactly one result followed by completion.
                    observer.OnNext(converted);
                    observer.OnCompleted();
                });
                // Disposing the subscription does not cancel the HTTP request.
                return System.Reactive.Disposables.Disposable.Empty;
            });
        }
    }
}
