// Stand-in for the data classes of NemoSDK, the maker's managed wrapper of its native video engine, which cannot be had.
// Only the members the program reads or writes.
using System;
using System.Collections.Generic;

namespace NemoSDK
{
    public class SDKProxy
    {
        public string hostAddress;
        public int port;
    }

    public class SDKConfig
    {
        public SDKMaxVideoResolution maxRecvVideoResolution;
        public SDKMaxVideoResolution maxSendVideoResolution;
        public bool enableThumbVdieo360p;
        public string loginServer;
        public SDKProxy httpProxy;
    }

    public class SDKCallStateInfo
    {
        public SDKCallState callState;
        public string disconnectReason;
    }

    public class SDKConfDevInfo
    {
        public string deviceId;
        public SDKDeviceType devType;
    }

    public class SDKLoginInfo
    {
        public string id;
        public SDKConfDevInfo confDevInfo;
    }

    public class SDKRosterElement
    {
        public uint participantId;
        public string extUserId;
        public string deviceAlias;
        public string deviceId;
        public string deviceName;
        public SDKDeviceType deviceType;
        public bool isAudioMute;
    }

    public class SDKRosterInfo
    {
        public Dictionary<uint, SDKRosterElement> elementsMap;
        public uint contentSenderPid;
        public uint activeSpeakerPid;
    }

    public class SDKVideoStreamInfo
    {
        public uint participantId;
        public bool isContent;
        public bool audioMute;
        public uint videoWidth;
        public uint videoHeight;
        public string videoSourceId;
        public string extUserId;
        public string displayName;
        public SDKVideoState videoState;
    }

    public class SDKAudioDevInfo
    {
        public bool isDefault;
    }

    public class SDKMediaDevInfo
    {
        public string devId;
        public string devName;
        public SDKAudioDevInfo audioDevInfo;
    }

    public class SDKMonitorInfo
    {
        public string monitorName;
    }

    public class SDKAppInfoManaged
    {
        public string appName;
        public IntPtr hwnd;
    }

    public class SDKLocalRecordBusinessInfo
    {
        public string confNum;
        public string speaker;
        public string title;
    }

    public class SDKRecordLayout
    {
        public int layoutMode;
        public List<uint> participantIds;
        public bool localAudioMute;
        public bool localVideoMute;
    }

    public class SDKCustomLayoutElement
    {
        public uint participantId;
        public bool isContent;
        public uint width;
        public uint height;
    }

    public class SDKCustomLayoutInfo
    {
        public List<SDKCustomLayoutElement> layoutElements;
    }

    public class SDKAnnotationStateInfo
    {
    }

    public class SDKClientParam
    {
    }

    public class SDKUserUploadImgInfo
    {
        internal string imgPath;
        internal string imgGuid;
    }

    public class SDKNetToolServerResponse
    {
    }

    public class SDKMediaFileInfo
    {
        public SDKMediaFileType type;
        public int width;
        public int height;
    }

    public class SDKMediaFileEvent
    {
        public SDKMediaFileEventType eventType;
        public SDKMediaFileErrorCode errorCode;
        public long duration;
        public long position;
        public bool hasAudio;
        public bool hasVideo;
    }

    public class SDKStatistics
    {
        public class NetworkInfo
        {
            public int txDetectBw;
            public int txLost;
            public int rtt;
            public int txJitter;
            public int rxDetectBw;
            public int rxLost;
            public int rxJitter;
        }

        public class VideoTxInfo
        {
            public string codecType;
            public string resolution;
            public float frameRate;
            public int actBw;
        }

        public class VideoRxInfo
        {
            public string codecType;
            public string resolution;
            public float frameRate;
            public int actBw;
            public string disName;
        }

        public class AudioInfo
        {
            public string codecType;
            public int actBw;
            public string disName;
        }

        public class MediaInfo
        {
            public VideoTxInfo[] videoTxInfo;
            public VideoRxInfo[] videoRxInfo;
            public AudioInfo[] audioTxInfo;
            public AudioInfo[] audioRxInfo;
        }

        public NetworkInfo networkInfo;
        public MediaInfo people;
        public MediaInfo content;
    }

    public class SDKBwDetectResult
    {
        public uint sendQualityLevel;
        public uint recvQualityLevel;
        public string serverIp;
        public int serverPort;
    }

    public class SDKBwTestResult
    {
        public SDKBwDetectResult detectResult;
    }

    public class SDKBwTestException
    {
        public int errorCode;
        public string serverIp;
        public int serverPort;
    }

    public class SDKRoutePath
    {
        public string sitePathId;
        public string networkType;
        public string netToolServer;
    }

    public class SDKRouteSite
    {
        public string enterpriseId;
        public string displayName;
        public List<SDKRoutePath> pathList;
    }

    public class SDKRouteOptionsResponse
    {
        public string currentSitePathId;
        public List<SDKRouteSite> siteList;
    }

    public class SDKWhiteboardPoint
    {
        public double x;
        public double y;
        public int w;
        public string c;
    }

    public class SDKDrawLineResponseData
    {
        public string id;
        public int seq;
        public string cid;
        public SDKWhiteboardPoint[] p;
    }

    public class SDKNotifyRecvedCommandMetaData
    {
        public string cid;
    }

    public static class SDKUtils
    {
        /// <summary>
        /// The engine's address of a device: its type and id.
        /// </summary>
        public static string GetUriFromDevice(string deviceId, SDKDeviceType type)
        {
            return string.Format("{0}@{1}", deviceId, type);
        }
    }
}
