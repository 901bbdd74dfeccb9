/*
 * Wraps startup and login endpoints as observables of HTTP results. Most methods build one request
 * through the uris builder and return the base helper's observable directly. A few add Rx
 * operators on top: to retry and reshape a lookup, to merge an old and a new endpoint, or to wait
 * for a zone domain lookup before the main request. Login can serialize an encrypted copy of the
 * request.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using log4net;
using Newtonsoft.Json.Linq;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using VellaLix.Service.Utils;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;

namespace VellaLix.Service.RestAPI.Rx
{
    public class InitRestAPI : RxRestAPI
    {
        public InitRestAPI(Module.RestAPI.RestAPI restApi) : base(restApi)
        {
        }


        public IObservable<RxHttpResult<string>> GetZoneDomain(Dictionary<string, object> paramMap)
        {
            // Each lookup falls back to a default when its key is missing: PC_CLIENT for Type,
            // false for IsTouch and an empty string for the rest. A present key holding another
            // type makes the cast throw InvalidCastException.
            var uri = uris.GetZoneDomainUrl(
                paramMap.ContainsKey("Type") ? (WinDeviceType)paramMap["Type"] : WinDeviceType.PC_CLIENT,
                paramMap.ContainsKey("sn") ? (string)paramMap["sn"] : "",
                paramMap.ContainsKey("IsTouch") ? (bool)paramMap["IsTouch"] : false,
                paramMap.ContainsKey("Account") ? (string)paramMap["Account"] : "",
                paramMap.ContainsKey("machineCode") ? (string)paramMap["machineCode"] : ""
            );

            Log.Info("GetZoneDomain,Url : " + LogUtil.Base64Log(uri.AbsoluteUri ?? ""));

            HttpRequest request = new HttpGet(uri);
            // Retry(3) resubscribes only when the inner observable errors, for at most three
            // attempts in all; a result that carries an error code is passed on without retrying.
            // The 10 goes to the base helper along with the request.
            return GetObjectResultObservable<Dictionary<string, string>>(request, 10).Retry(3)
                .Select<RxHttpResult<Dictionary<string, string>>, RxHttpResult<string>>(result =>
                {
                    // The code is always copied, but Data stays null unless the call succeeded and
                    // the response dictionary has a "domain" entry. For example, a successful
                    // reply {"domain":"x"} yields Data "x", while a success without that key
                    // yields the success code with null Data.
                    RxHttpResult<string> domainResult = new RxHttpResult<string>() { Code = result.Code };
                    if (result.IsNoError() && result.Data.ContainsKey("domain"))
                    {
                        string domain = result.Data["domain"];
                        domainResult.Data = domain;
                    }
                    return domainResult;
                });
        }

        public IObservable<RxHttpResult> GetVerificationCode(string cellPhone, bool isRegister)
        {
            var uri = uris.getVerificationCodeUrl(isRegister);
            HttpRequest request = new HttpPost(uri);
            // The POST body carries the phone number and the local system serial.
            var data = new VerificationCodeProfile()
            {
                phone = cellPhone,
                deviceSn = SysInfoUtil.getSystemSerial()
            };
            var body = JsonUtil.toJson(data);
            request.setData(body);
            return GetNoDataResultObservable(request);
        }

        public IObservable<RxHttpResult<string>> GetThirdPlatform()
        {
            var uri = uris.getThirdPlatform();
            Log.Info("GetThirdPlatform:" + LogUtil.Base64Log(string.Format("{0}", uri)));
            HttpRequest request = new HttpGet(uri);
            return GetStringResultObservable(request);
        }

        public IObservable<RxHttpResult<ServerConfigResponse>> GetDefaultServerConfig(string ConfigName)
        {
            Log.Info("<--GetDefaultServerConfig--> ConfigName :" + ConfigName);
            var uri = uris.getDefaultServerConfig(ConfigName);
            HttpRequest request = new HttpGet(uri);
            return GetObjectResultObservable<ServerConfigResponse>(request);
        }

        public IObservable<RxHttpResult<PublicKey>> GetPublicKey()
        {
            Log.Info("GetPublicKey");
            var uri = uris.GetPublicKeyUri();
            HttpRequest request = new HttpGet(uri);
            return GetObjectResultObservable<PublicKey>(request);
        }

        public IObservable<RxHttpResult<IAuthLoginType>> GetLoginType(string account, string domain)
        {
            Log.Info("GetLoginType");
            var uri = uris.GetLoginType();
            HttpRequest request = new HttpPost(uri);
            // The body is a JSON object with exactly the two fields account and domain.
            JObject param = new JObject()
            {
                ["account"] = account,
                ["domain"] = domain
            };
            request.setData(param.ToString());
            return GetObjectResultObservable<IAuthLoginType>(request);
        }

        public IObservable<RxHttpResult<LoginResponse>> Login(LoginRequest loginRequest, bool encryptLogin = false)
        {
            Log.Info($"NormalLogin:{loginRequest}");
            // The flag also selects the address, so encrypted and plain logins go to whichever
            // address the builder returns for each case.
            var uri = uris.getLogin(encryptLogin);
            HttpRequest request = new HttpPut(uri);

            if (encryptLogin && loginRequest != null)
            {
                // The cipher goes into a copy, so the shared request keeps the plain password for a plain retry.
                loginRequest = JsonUtil.toObject<LoginRequest>(JsonUtil.toJson(loginRequest));
                loginRequest.password = PasswordProtection.GetEncryptPwd(loginRequest.password, loginRequest.pubKey);
            }

            // Without encryption, the caller's object is serialized as given.
            var body = JsonUtil.toJson(loginRequest);
            request.setData(body);
            return GetObjectResultObservable<LoginResponse>(request);
        }

        public IObservable<RxHttpResult<RouteOptionsResponse>> GetRouteOptions(long devId)
        {
            var uri = uris.getRouteOptionUrl();
            HttpRequest request = new HttpGet(uri);
            Log.Info("<----GetRouteOptions----->" + uri);
            // Both the original and the V2 route option requests are built here, and Zip below
            // pairs their results in order.
            var result1 = GetObjectResultObservable<RouteOptionsResponse>(request);

            var uriV2 = uris.getRouteOptionUrlV2(devId);
            HttpRequest requestV2 = new HttpGet(uriV2);
            Log.Info("<----GetRouteOptionsV2----->" + uriV2);
            var result2 = GetStringResultObservable(requestV2);

            // Zip emits once both results arrive. The V2 result wins when it has no error;
            // otherwise the original result is used if it has no error. If both failed, the caller
            // gets NoResponse.
            return Observable.Zip(result1, result2,
                (result1, result2) =>
                {
                    if (result2?.IsNoError() ?? false)
                    {
                        // The AES key is the MD5 string of the device id in decimal, so devId 42
                        // is hashed from "42". The decrypted JSON is then parsed into the same
                        // response type the original endpoint returns.
                        var deviceStr = SignatureUtilsV2.GenerateStringMD5(devId.ToString());
                        var decryptResponse = AesEncryption.Decrypt(result2.Data, deviceStr);
                        Log.Info("handleGetRouteOptionsResponseV2: " + decryptResponse);
                        var routeOptions = (RouteOptionsResponse)JsonUtil.toObject(decryptResponse,
                            typeof(RouteOptionsResponse));

                        return new RxHttpResult<RouteOptionsResponse>() { Code = result2.Code, Data = routeOptions };
                    }
                    else if (result1?.IsNoError() ?? false)
                    {
                        return result1;
                    }
                    else
                    {
                        return new RxHttpResult<RouteOptionsResponse>()
                            { Code = RestAPIResults.NoResponse };
                    }
                });
        }

        public IObservable<RxHttpResult<int[]>> GetUnsafeAbility()
        {
            var uri = uris.GetUnsafeAbility();
            Log.Info("GetUnsafeAbility: " + uri.AbsoluteUri);
            HttpRequest request = new HttpPost(uri);
            // The POST body is an empty JSON array.
            request.setData(JsonUtil.toJson(new int[] { }));
            // The zone domain lookup runs first only when the builder says it is needed and the
            // gateway client type is not "windows_sdk"; otherwise the request is sent directly.
            if (uris.IsNeedQueryZoneDomain() && HttpConnector.GetGatewayClientType() != "windows_sdk")
            {
                return restApi.GetZoneDomainObs(restApi.CreateZoneDomainParam(WinDeviceType.PC_CLIENT, ""))
                    .SelectMany<RxHttpResult<string>, RxHttpResult<int[]>>(hostRes =>
                    {
                        // On success the ability request is sent. On failure it is not, and the
                        // caller gets a result whose Data is a one-element array holding 0 and
                        // whose Code is left at its default.
                        if (hostRes.IsNoError())
                            return GetObjectResultObservable<int[]>(request);
                        else
                            return Observable.Return(new RxHttpResult<int[]>() { Data = new int[1] });
                    });
            }
            return GetObjectResultObservable<int[]>(request);
        }

        public IObservable<RxHttpResult<int[]>> GetCombinedAbility(int localAbility)
        {
            var uri = uris.GetCombinedAbility();
            Log.Info("GetCombinedAbility: " + uri.AbsoluteUri);
            HttpRequest request = new HttpPost(uri);
            // For example, localAbility 5 gives a body holding the builder's deviceId and
            // localAbility [5].
            var requestInfo = new
            {
                deviceId = uris.deviceId,
                localAbility = new int[] { localAbility }
            };
            var body = JsonUtil.toJson(requestInfo);
            Log.Info("GetCombinedAbility, body:" + body);
            request.setData(body);
            return GetObjectResultObservable<int[]>(request);
        }
    }
}
