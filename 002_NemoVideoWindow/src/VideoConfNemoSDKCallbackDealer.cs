/*
 * Extends the SDK callback dealer so each roster update, after the base handling, also reaches
 * InfomationCollector twice and is announced as a NotifySDKRosterSendBack event.
 */
using System;
using System.Collections.Generic;

using NemoSDK;
using NemoVideoWindow;
using Newtonsoft.Json;

namespace NemoVideoWindow
{
    class VideoConfNemoSDKCallbackDealer : NemoSDKCallbackDealer
    {
        public override void OnRosterInfo(SDKRosterInfo rosterArray)
        {
            try
            {
                // The base dealer hands the roster to NemoManager (tiles, content, active speaker).
                base.OnRosterInfo(rosterArray);

                InfomationCollector.Instance().OnNemoRosterInfoChanged(rosterArray);

                InfomationCollector.Instance().OnRosterInfoUpdateMemberListForVideoConf(rosterArray);

                // Gathers the keys of elementsMap in enumeration order; an empty map yields the
                // payload "[]".
                List<uint> lstUid = new List<uint>();
                foreach(var item in rosterArray.elementsMap)
                {
                    lstUid.Add(item.Key);
                }
                string strData = JsonConvert.SerializeObject(lstUid);
                EventCenter.Instance().PublishEvent(EmEventType.NotifySDKRosterSendBack, strData);
            }
            catch(Exception ex)
            {
                LogHelper.Instance().WriteError("OnRosterInfo error : " + ex.ToString());
            }
        }
    }
}
