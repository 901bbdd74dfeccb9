using System;
using NemoSDK;

namespace NemoVideoWindow
{
    /// <summary>
    /// The callback object handed to the engine's Startup: one virtual per engine callback, each passing it on to
    /// the program (its delegate, NemoManager or InfomationCollector). The engine raises them on the UI dispatcher.
    /// </summary>
    class NemoSDKCallbackDealer : INemoSDKCallback
    {
        public event LoginStateEventHandler LoginStateEvent;
        /// <summary>
        /// A field, not an event: NemoManager raises it itself for a call that cannot be placed.
        /// </summary>
        public CallStateEventHandler CallStateEvent;
        public AnnotationLineRecvedHandler AnnotationLineRecvedEvent;
        public AnnotationLineDrawedHandler AnnotationLineDrawedEvent;
        public AnnotationLineClearedHandler AnnotationLineClearedEvent;
        public MultiMediaEventHandler MultiMediaEvent;
        public GetRouteEventHandler GetRouteEvent;
        public SetRouteEventHandler SetRouteEvent;
        public TestResultEventHandler TestResultEvent;
        public TestExceptionEventHandler TestExceptionEvent;
        public TestCompletedEventHandler TestCompletedEvent;

        public virtual void OnLoginState(SDKLoginState state, SDKError error, SDKLoginInfo info)
        {
            if (info != null)
            {
                InfomationCollector.LoginInfo = info;
            }
            LoginStateEvent?.Invoke(state, error);
        }

        public virtual void OnCallState(SDKCallStateInfo info)
        {
            CallStateEvent?.Invoke(info);
        }

        public virtual void OnRosterInfo(SDKRosterInfo rosterInfo)
        {
            NemoManager.Instance.UpdateRosterInfo(rosterInfo);
            // The video grid follows the roster
            GlobalControl.G_MeetingWindow?.RefreshAll();
        }

        public virtual void OnVideoStreams(SDKVideoStreamInfo[] streams, int participantNumber)
        {
            NemoManager.Instance.UpdateStreamInfo(streams, participantNumber);
            // The video grid follows the streams
            GlobalControl.G_MeetingWindow?.RefreshAll();
        }

        public virtual void OnLocalVideoFrameReady()
        {
            NemoManager.Instance.VideoFrameReady = true;
            // The local tile and the pre-meeting preview fetch the camera element now that it has frames.
            GlobalControl.G_MeetingWindow?.UpdateAllVideo();
            NemoManager.Instance.VideoStateChangedEvent?.Invoke(InfomationCollector.CurrentVideoStatus);
        }

        public virtual void OnContentState(SDKShareState state)
        {
            InfomationCollector.G_ContentState = state;
            GlobalControl.Instance.OnContentStateChanged(state);
        }

        public virtual void OnConfManagmentState(SDKConfAudioMuteState audioState)
        {
            InfomationCollector.CurrentAudioState = audioState;
        }

        public virtual void OnNetworkIndicatorLevel(int level)
        {
            GlobalControl.G_MeetingWindow?.updateNetworkLevel(level);
        }

        public virtual void OnAnnotationLineRecved(SDKNotifyRecvedCommandMetaData data)
        {
            AnnotationLineRecvedEvent?.Invoke(data);
        }

        public virtual void OnAnnotationLineDrawed(SDKDrawLineResponseData data)
        {
            AnnotationLineDrawedEvent?.Invoke(data);
        }

        public virtual void OnAnnotationLineCleared()
        {
            AnnotationLineClearedEvent?.Invoke();
        }

        public virtual void OnMediaFileEvent(SDKMediaFileEvent fileEvent)
        {
            MultiMediaEvent?.Invoke(fileEvent);
        }

        public virtual void OnGetRouteOptions(SDKRouteOptionsResponse routeOptions)
        {
            GetRouteEvent?.Invoke(routeOptions);
        }

        public virtual void OnSetRouteOption(string sitePath, SDKError result)
        {
            SetRouteEvent?.Invoke(sitePath, result);
        }

        public virtual void OnBwTestResult(SDKBwTestResult result)
        {
            TestResultEvent?.Invoke(result);
        }

        public virtual void OnBwTestException(SDKBwTestException exception)
        {
            TestExceptionEvent?.Invoke(exception);
        }

        public virtual void OnBwTestCompleted()
        {
            TestCompletedEvent?.Invoke();
        }
    }
}
