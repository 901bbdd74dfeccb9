using Newtonsoft.Json;

namespace NemoVideoWindow
{
    /// <summary>
    /// Each implementation handles one kind of pipe action and applies the parsed data to the given
    /// video window.
    /// </summary>
    interface PipeActionDealer
    {
        /// <summary>
        /// 根据不同的Action类型处理 PipeData 
        /// stuNemoSDKJsonDefine：PipeData内容对象
        /// stuVideoWindow：事件处理后的视频窗口
        /// </summary>
        /// <param name="stuNemoSDKJsonDefine"></param>
        /// <param name="stuVideoWindow"></param>
        void OnPipeDataComingImp(NemoSDKJsonDefine stuNemoSDKJsonDefine, MeetingWindow stuVideoWindow);
    }
}
