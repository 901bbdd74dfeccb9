/*
 * The outcome code of a REST request; the RestAPI handlers treat NoError as success and every
 * other value as failure.
 */
namespace VellaLix.Module.RestAPI
{
    public enum RestAPIResults
    {
        NoError,
        ServerError,
        NoResponse,
        E_401_InvalidConfPassword,
        E_401_TOKEN_OVERDUE,
        E_401_NOT_AUTHENTICATED,
        E_401_REFRESH_TOKEN_OVERDUE,
        E_1000005_NeedNormalLoginAgain
    }
}
