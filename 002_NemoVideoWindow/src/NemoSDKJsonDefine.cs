/*
 * Message shapes that pair an SDK function or callback code with string parameters, in a list that
 * starts empty rather than null.
 */
using System.Collections.Generic;

namespace NemoVideoWindow
{
    public class NemoSDKJsonDefine
    {
        public EmNemoSDKJsonDefine m_emSDKFuncType;
        public List<string> m_arrayParams = new List<string>();
    }

    public class NemoSDKCallbackJsonDefine
    {
        public EmNemoSDKCallbackJsonDefine m_emSDKCallbackFuncType;
        public List<string> m_arrayParams = new List<string>();
    }
}
