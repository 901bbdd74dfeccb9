/*
 * Passes the REST client to RxRestAPI and adds no members of its own.
 */
namespace VellaLix.Service.RestAPI.Rx
{
    public class MeetingRestAPI : RxRestAPI
    {
        public MeetingRestAPI(Module.RestAPI.RestAPI restApi) : base(restApi)
        {
        }
    }
}
