// Stand-in for the enums of NemoSDK, the maker's managed wrapper of its native video engine, which cannot be had.
// Where the program spells one engine enum in several ways, the spellings are aliases of one value.
namespace NemoSDK
{
    public enum SDKError
    {
        SDKErr_OK = 0,
        SDKErr_Failed = 1
    }

    public enum SDKLoginState
    {
        SDKLoginStateLogout = 0,
        SDKLoginStateLogining = 1,
        SDKLoginStateLogined = 2,
        SDKLoginStateFailed = 3
    }

    /// <summary>
    /// The program keeps the call state as an int in which 0 means "in a call", so the connected state is 0.
    /// </summary>
    public enum SDKCallState
    {
        SDKCallAcked = 0,
        SDKCallConnecting = 1,
        SDKCallDisconnected = 2
    }

    public enum SDKCallMode
    {
        SDKMakeCall = 0
    }

    public enum SDKCameraOrdinal
    {
        SDKCameraOrdinalHD = 0
    }

    public enum SDKAudioEndPointOrdinal
    {
        SDKAudioEndpointCommunication = 0
    }

    public enum SDKVideoState
    {
        SDKVideoMemberStart = 0,
        SDKVideoMemberStop = 1
    }

    public enum SDKLocalRecordType
    {
        SDKLocalRecordFile = 0
    }

    public enum SDKLocalRecordMode
    {
        SDKLocalRecord1080Only = 0
    }

    public enum SDKVideoResolution
    {
        SDKVideoResolution720p = 0
    }

    public enum SDKMaxVideoResolution
    {
        SDKMaxVideoResolution720P = 0
    }

    public enum SDKConfAudioMuteState
    {
        eSDKConfAudioUnmuted = 0,
        eSDKConfAudioMuted = 1
    }

    public enum SDKMediaFileErrorCode
    {
        SDKMediaFileErrorCodeNone = 0,
        SDKMediaFileErrorCodeOpenFailed = 1
    }

    public enum SDKMediaFileEventType
    {
        SDKMediaFileEventTypePrepared = 0,
        SDKMediaFileEventTypeStarted = 1,
        SDKMediaFileEventTypePosition = 2,
        SDKMediaFileEventTypeCompletion = 3,
        SDKMediaFileEventTypeError = 4
    }

    public enum SDKMediaFileType
    {
        SDKMediaFileTypeUnKnow = 0,
        SDKMediaFileTypeImage = 1,
        SDKMediaFileTypePic = 2,
        SDKMediaFileTypeVideo = 3,
        SDKMediaFileTypeAudio = 4
    }

    public enum SDKShareState
    {
        SDKShareStateIdle = 0,
        CONTENT_SHARING = 1,
        SDKShareStateContinue = CONTENT_SHARING
    }

    /// <summary>
    /// Stored by the program as an int, so the numbers are fixed.
    /// </summary>
    public enum SDKVirtualBackgroundMode
    {
        SDKNoVirtual = 0,
        SDKVirtualBgMode_None = SDKNoVirtual,
        SDKBlurVirtual = 1,
        SDKVirtualBgMode_Blur = SDKBlurVirtual,
        SDKCustomImgVirtual = 2,
        SDKVirtualBgMode_Image = SDKCustomImgVirtual
    }

    public enum SDKMediaDevType
    {
        SDKCamera = 0,
        DevType_VIDEO = SDKCamera,
        SDKMediaDevType_Video_Capture = SDKCamera,
        ecameraDev = SDKCamera,
        SDKMicphone = 1,
        DevType_MIC = SDKMicphone,
        SDKMediaDevType_Audio_Capture = SDKMicphone,
        ecaptureDev = SDKMicphone,
        SDKSpeakers = 2,
        DevType_SPK = SDKSpeakers,
        SDKMediaDevType_Audio_Render = SDKSpeakers,
        eplayout = SDKSpeakers
    }

    /// <summary>
    /// The XTDE_ names are the older spelling: a mobile is a phone, a hardware endpoint an API device, an MCM an H.323 one.
    /// </summary>
    public enum SDKDeviceType
    {
        SDKDeviceType_PCWin = 0,
        SDKDeviceType_PCMac = 1,
        SDKDeviceType_Phone = 2,
        SDKPhone = SDKDeviceType_Phone,
        XTDE_MOBILE = SDKDeviceType_Phone,
        SDKDeviceType_ApiV3 = 3,
        XTDE_HARDWARE = SDKDeviceType_ApiV3,
        SDKDeviceType_H323 = 4,
        XTDE_MCM = SDKDeviceType_H323
    }
}
