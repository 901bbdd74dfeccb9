/*
 * Declares the callback that receives an EmEventType with its string data.
 */
namespace NemoVideoWindow
{
    interface EventReceiver
    {
        void OnEvent(EmEventType emEvtType, string strEvtData);
    }
}
