namespace NemoVideoWindow
{
    /// <summary>
    /// One participant. Read under two namings: the m_ fields of the member views and the plain fields of the
    /// invitation and roster code.
    /// </summary>
    public class MemberInfo
    {
        public bool m_bIsContent;
        public MemberStatus m_emStatus = MemberStatus.MemberStatusNotJoined;
        public MemberAudioStatus m_emAudioStatus;
        public MemberVideoStatus m_emVideoStatus;
        public string m_strUniqId = "";
        public string m_strName = "";

        public string name;
        public string uniqid;
        public RoleType role;
        public bool removed;

        public MemberInfo()
        {
        }

        public void Update(MemberInfo info)
        {
            m_bIsContent = info.m_bIsContent;
            m_emStatus = info.m_emStatus;
            m_emAudioStatus = info.m_emAudioStatus;
            m_emVideoStatus = info.m_emVideoStatus;
            m_strUniqId = info.m_strUniqId;
            m_strName = info.m_strName;
            name = info.name;
            uniqid = info.uniqid;
            role = info.role;
            removed = info.removed;
        }

        public bool IsSameMember(MemberInfo info)
        {
            return info != null && m_strUniqId == info.m_strUniqId && m_bIsContent == info.m_bIsContent;
        }
    }
}
