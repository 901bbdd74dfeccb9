/*
 * Named image slots: participant status indicators, four-state images for the caption buttons
 * (close, max, min, revert), and a screen-sharing indicator.
 */
using NemoSDK;
using System.Windows;

namespace NemoVideoWindow
{
	public enum ImageID
    {
        /// <summary>
        /// Members count up from this zero, so ImageCloseDisable is 8 and ImageScreenSharing is 24.
        /// </summary>
        ImageOffLine = 0,
        ImageNoCameraClose,
        ImageNoCameraMuted,
        ImageSpeaking,
        ImageMicMute,
        ImageLoading,
        ImageLeave,
        ImagePhoneIn,

        /// <summary>
        /// Each button group keeps the order disable, normal, hover, press.
        /// </summary>
        ImageCloseDisable,
        ImageCloseNormal,
        ImageCloseHover,
        ImageClosePress,
        ImageMaxDisable,
        ImageMaxNormal,
        ImageMaxHover,
        ImageMaxPress,
        ImageMinDisable,
        ImageMinNormal,
        ImageMinHover,
        ImageMinPress,
        ImageRevertDisable,
        ImageRevertNormal,
        ImageRevertHover,
        ImageRevertPress,

        ImageScreenSharing,
    }
}
