/*
 * Exception that carries a numeric code, cast from an EmGlobalErrorCode value, and a separate
 * error string, both settable after construction.
 */
using System;

namespace NemoVideoWindow
{
    public class CustomException:Exception
    {

        private int nErrCode;//错误代码
        public int NErrCode { get => nErrCode; set => nErrCode = value; }
        private string strErr = "";
        public string StrErr { get => strErr; set => strErr = value; }
        public CustomException(EmGlobalErrorCode emErrorCode,string strErr)
        {
            NErrCode = (int)emErrorCode;
            // The text goes only into StrErr; the base Exception Message stays the default, so
            // readers must use StrErr.
            StrErr = strErr;
        }
    }
}
