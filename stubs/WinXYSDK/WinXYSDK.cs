// Stand-in for WinXYSDK, the maker's native SDK wrapper (C++/CLI), which cannot be had.
// It holds only what the library uses: the SDK object RestAPI keeps, and the call-state info it reads.
namespace WinXYSDK
{
    public class WinXYSDK
    {
    }

    public class CallStateChangedInfoManaged
    {
        public string commonStr;
        public string vcnumber;
    }
}
