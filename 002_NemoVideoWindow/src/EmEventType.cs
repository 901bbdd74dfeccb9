/*
 * Lists the kinds of event that EventReceiver.OnEvent takes with a string payload, and that
 * VideoConfNemoSDKCallbackDealer publishes through EventCenter.
 */
namespace NemoVideoWindow
{
    public enum EmEventType
    {
        NotifyLocalVAChange,
        NotifyAllSeeOneMemberSet, // SDK通知进入/退出allseeone状态，以及allseeone模式下看到的成员id列表
        NotifyFullScreenAction, // SDK通知切换全屏状态
        NotifyLayoutModeChange, // SDK通知窗口切换布局模式
        NotifyStartScreenSharing, // SDK通知开始共享
        NotifyStopScreenSharing, // SDK通知停止共享
        NotifyScreenShareStreamChanged, // SDK通知是否存在共享元素
        NotifyToastMsg, // SDK通知UI窗口输出toast提醒
        NotifyLayoutInfoNeedUpdate, // SDK设置布局变更，UI刷新
        NotifySDKLayoutUpdate,
        NotifySDKRosterSendBack,
        /// <summary>
        /// Sits after every real kind, so its value, 11, equals the number of kinds before it.
        /// </summary>
        EventTypeEnd
    }
}
