namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Scheduled-call config of a meeting number: whether it can only be called when scheduled.
    /// </summary>
    public class ConferenceConfigData
    {
        public bool onlyScheduledCall;

        public ConferenceConfigData(bool onlyScheduledCall)
        {
            this.onlyScheduledCall = onlyScheduledCall;
        }
    }
}
