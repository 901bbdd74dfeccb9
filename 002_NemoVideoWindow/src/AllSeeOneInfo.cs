/*
 * Holds a device id and, on each assignment, records in AllSeeOneChanged whether the new id
 * differed from the one it replaced.
 */
using Newtonsoft.Json;
namespace NemoVideoWindow
{
    public class AllSeeOneInfo
    {
        public bool AllSeeOneChanged { get; set; }
        public string AllSeeOneDeviceId {
            get
            {
                return m_allSeeOneDeviceId;
            }
            set
            {
                // The comparison runs before the store so it sees the old id; assigning the same
                // id again sets the flag back to false.
                AllSeeOneChanged = m_allSeeOneDeviceId != value;
                m_allSeeOneDeviceId = value;
            }
        }
        private string m_allSeeOneDeviceId = "";
    }
}
