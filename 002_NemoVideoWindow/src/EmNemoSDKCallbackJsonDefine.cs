/*
 * Codes for the m_emSDKCallbackFuncType field of NemoSDKCallbackJsonDefine: SDK callback codes
 * numbered up from 0, then custom callback codes from 300.
 */
namespace NemoVideoWindow
{
    public enum EmNemoSDKCallbackJsonDefine
    {
        EmNemoSDKCallback_Error,
        EmNemoSDKCallback_OnSDKError,
        EmNemoSDKCallback_OnLoginState,
        EmNemoSDKCallback_OnCallState,
        EmNemoSDKCallback_OnAddCalleeSate,
        EmNemoSDKCallback_OnVideoStreams,
        EmNemoSDKCallback_OnDeviceEvent,
        EmNemoSDKCallback_OnVideoInputLockedState,
        EmNemoSDKCallback_OnIncomingCall,
        EmNemoSDKCallback_OnContentState,
        EmNemoSDKCallback_OnConfManagmentState,
        /// <summary>
        /// Setting 12 skips the value 11, so OnConfManagmentState is 10 and later codes count on
        /// from 13, which makes EmNemoSDKCallback_End equal 28.
        /// </summary>
        EmNemoSDKCallback_OnRosterInfo = 12,
        EmNemoSDKCallback_OnMicArrayBestMicChanged,
        EmNemoSDKCallback_OnNetworkTopologyDetectionFinished,
        EmNemoSDKCallback_onMicDataByAEReady,
        EmNemoSDKCallback_OnNetworkIndicatorLevel,
        EmNemoSDKCallback_OnNetworkStateChanged,
        EmNemoSDKCallback_CommonResult,

        EmNemoSDKCallback_SwitchMainPreview,
        EmNemoSDKCallback_OnWholeScreenAction, // SDK通知切换全屏状态
        EmNemoSDKCallback_OnStreamVAStatusChaned, // SDK通知音量变化信息
        EmNemoSDKCallback_OnLayoutModeChanged, // SDK通知窗口切换布局模式
        EmNemoSDKCallback_OnStartScreenSharing, // SDK通知开始共享
        EmNemoSDKCallback_OnStopScreenSharing, // SDK通知停止共享
        EmNemoSDKCallback_OnScreenShareStreamChanged, // SDK通知是否存在共享元素
        EmNemoSDKCallback_OnNeedToastMsg, // SDK通知UI窗口输出toast提醒
        EmNemoSDKCallback_VideoNemoWndHandle,
        EmNemoSDKCallback_End,


        /// <summary>
        /// Custom codes start at 300, well clear of the SDK codes that end at 28, so SetPipeName is
        /// 301 and Exit is 302; adding a member in either group renumbers every later member of
        /// that group.
        /// </summary>
        EmCustomCallback_Begin = 300,
        EmCustomCallback_SetPipeName,
        EmCustomCallback_Exit,
        EmCustomCallback_PipeConnected,
        EmCustomCallback_PipeDisconnected,
    }
}
