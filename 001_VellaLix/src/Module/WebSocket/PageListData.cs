/*
 * Data contracts for page-list and start/stop media messages, with helpers that read a width and
 * height from a prop string shaped like 1920x1080. Every member is optional when deserialized.
 * Both GetSize methods default to 1280 by 720 and split on the letter x.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization;

namespace VellaLix.Module.WebSocket
{
    [DataContract]
    public class PageListData
    {
        [DataMember(IsRequired = false)]
        public int type{ set; get; }      // 询问类型 //0：start 1: stop 2：response

        [DataMember(IsRequired = false)]
        public Page[] p { set; get; }     // 需要本地进行媒体加载的页面URL

        [DataMember(IsRequired = false)]
        public int c { set; get; }        // 终端本地缓存管理控制，1：需要进行缓存，0：不需要进行缓存

        /// <summary>
        /// Uses the first page whose prop splits into at least two parts and stops there even if
        /// parsing fails; int.TryParse writes 0 on failure, so prop abcx720 gives width 0 and
        /// height 720. Pages with a null or empty prop are skipped, and a null page array keeps the
        /// defaults.
        /// </summary>
        public void GetSize(out int width, out int height)
        {
            width = 1280; // Default value
            height = 720; // Default value
            if (p != null)
            {
                foreach (Page page in p)
                {
                    if (!string.IsNullOrEmpty(page.prop))
                    {
                        string[] sizeArray = page.prop.Split('x');
                        if (sizeArray.Length >= 2)
                        {
                            int.TryParse(sizeArray[0], out width);
                            int.TryParse(sizeArray[1], out height);
                            break;
                        }
                    }
                }
            }
        }
    }

    [DataContract]
    public class Page
    {
        [DataMember(IsRequired = false)]
        public string url { set; get; }   // Html页面地址

        [DataMember(IsRequired = false)]
        public int media { set; get; }    // 媒体类型：0：未知，1：图片，2：Flash，3：视频；

        /// <summary>
        /// GetSize in both classes reads this value as width x height text.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string prop { set; get; }  // 媒体属性：  例如：jpg | html | flv等

    }

    [DataContract]
    public class StartOrStopData
    {
        [DataMember(IsRequired = false)]
        public int type { set; get; }     // 询问类型 //0：start 1: stop 2：response

        /// <summary>
        /// Typed as object, so any JSON value can land here; IsStart only checks it against null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public object url{ set; get; }    // Html页面地址

        [DataMember(IsRequired = false)]
        public int media { set; get; }    // 媒体类型：0：未知，1：图片，2：Flash，3：视频；

        [DataMember(IsRequired = false)]
        public string prop { set; get; }  // 媒体属性：  例如：jpg | html | flv等

        /// <summary>
        /// Start versus stop is decided by url alone, not by type; InitializeAsStopData sets url to
        /// null to make this false.
        /// </summary>
        public bool IsStart()
        {
            bool isStart = false;
            if (url != null)
            {
                isStart = true;
            }
            return isStart;
        }

        public void InitializeAsStartData(string targetUrl, int mediaType)
        {
            type = 0;
            url = targetUrl;
            media = mediaType; 
            prop = "";
        }

        public void InitializeAsStartData(string targetUrl, int mediaType, string detailProp)
        {
            type = 0;
            url = targetUrl;
            media = mediaType;
            prop = detailProp;
        }

        /// <summary>
        /// Only type and url are reset; media and prop keep their earlier values.
        /// </summary>
        public void InitializeAsStopData()
        {
            type = 0; 
            url = null;
        }

        /// <summary>
        /// Returns true only when both parts parse. Because &amp;&amp; stops early, a failed width
        /// leaves width 0 and height 720, and a failed height leaves height 0. Parts past the
        /// second are ignored, so 640x480x2 gives 640 by 480.
        /// </summary>
        public bool GetSize(out int width, out int height)
        {
            bool isOK = false;
            width = 1280;  // Default value
            height = 720; // Default value
            if (!string.IsNullOrEmpty(prop))
            {
                string[] sizeArray = prop.Split('x');
                if (sizeArray.Length >= 2)
                {
                    if (int.TryParse(sizeArray[0], out width) && int.TryParse(sizeArray[1], out height))
                    {
                        isOK = true;
                    }
                }
            }
            return isOK;
        }


    }
}
