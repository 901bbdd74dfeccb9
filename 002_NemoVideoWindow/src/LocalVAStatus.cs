/*
 * Holds whether the local audio is muted, in one field.
 */
namespace NemoVideoWindow
{
    public class LocalVAStatus
    {
        public bool m_bAudioMute;
    }
}
