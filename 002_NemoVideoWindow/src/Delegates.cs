/*
 * Declares the delegate signatures for callbacks in this namespace. Most take one NemoSDK type as
 * their payload, some take no arguments, and a few take plain strings, a byte array or a
 * BtnStatus.
 */
using NemoSDK;

namespace NemoVideoWindow
{
    public delegate void AnnotationLineClearedHandler();

    public delegate void AnnotationLineDrawedHandler(SDKDrawLineResponseData data);

    public delegate void AnnotationLineRecvedHandler(SDKNotifyRecvedCommandMetaData data);

    public delegate void CallStateEventHandler(SDKCallStateInfo info);

    public delegate void GetNetTestEventHandler(SDKNetToolServerResponse response);

    public delegate void GetRouteEventHandler(SDKRouteOptionsResponse routeOptions);

    /// <summary>
    /// Carries its pair as two strings, so any typed value must be converted to text by the caller
    /// and parsed back by the handler.
    /// </summary>
    public delegate void ItemSelectedHandler(string key, string value);

    public delegate void LoginStateEventHandler(SDKLoginState info, SDKError error);

    public delegate void MemberHeaderChanged();

    public delegate void MultiMediaEventHandler(SDKMediaFileEvent fileState);

    public delegate void NetworkImageHandler(byte[] buffer);

    public delegate void NetworkLineSelected();

    public delegate void SetRouteEventHandler(string sitePath, SDKError result);

    public delegate void StartupSucess();

    /// <summary>
    /// The only delegate whose argument is declared in this namespace, the BtnStatus enum, rather
    /// than in NemoSDK.
    /// </summary>
    public delegate void StateChangeHandler(BtnStatus e);

    public delegate void TestCompletedEventHandler();

    public delegate void TestExceptionEventHandler(SDKBwTestException exception);

    public delegate void TestResultEventHandler(SDKBwTestResult result);
}
