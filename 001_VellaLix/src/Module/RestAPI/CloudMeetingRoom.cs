namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// A cloud meeting room: its id, its meeting number and the name it shows.
    /// </summary>
    public class CloudMeetingRoom
    {
        public string id;
        public string number;
        public string displayName;
    }
}
