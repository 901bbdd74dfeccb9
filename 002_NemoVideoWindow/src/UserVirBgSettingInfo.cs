/*
 * Holds a user's virtual background and beauty settings for JSON storage, where the per-filter
 * values live in a list the serializer skips and are mirrored into a comma-separated string. The
 * constructor fills the list with defaults. TransEffectValueToDbValues must run before serializing
 * and TransDbValuesToEffectValue after loading so that the list and the string stay in step.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace NemoVideoWindow
{
    //虚拟背景用户配置信息
    public class UserVirBgSettingInfo
    {
        public string SelectedImgGuid { get; set; } = string.Empty;

        //开关
        public bool IsNoBeautyEffect{ get; set; } = true;

        //滤镜、虚拟背景和人像的模式
        public int VirtualBgMode { get; set; }

        //美白程度
        public uint BeautyWhitenEffectValue { get; set; }

        //磨皮程度
        public uint BeautySmoothEffectValue { get; set; }

        //红润程度
        public uint BeautyBlushEffectValue { get; set; }

        //新的美颜滤镜配置
        [JsonIgnore]public List<int> FilterEffectValues { get; set; } = new List<int>();
        public string FilterEffectDbValues { get; set; } = string.Empty;
        public int FilterMode { get; set; }


        public UserVirBgSettingInfo()
        {
            InitFilterValues();
        }
        
        private void InitFilterValues()
        {
            // Builds 21 slots where slot 0 stays 0 and slots 1 to 20 start at 50.
            const int count = 21;
            var defaultValue = 50;
            var values = new int[count];
            for (int i = 1; i < values.Length; i++)
                values[i] = defaultValue;

            FilterEffectValues = new List<int>(values);
        }
        public void TransEffectValueToDbValues()
        {
            // Example: a list of 0, 50, 50 becomes "0,50,50".
            FilterEffectDbValues = string.Join(",", FilterEffectValues.ToArray());
        }

        public void TransDbValuesToEffectValue()
        {
            if (!string.IsNullOrWhiteSpace(FilterEffectDbValues))
            {
                // A blank string keeps the current list; otherwise the list gets one entry per
                // comma-separated item, so its length follows the stored string rather than the
                // default 21.
                string[] strArr = FilterEffectDbValues.Split(",".ToCharArray());
                FilterEffectValues = strArr?.ToList().ConvertAll(str =>
                {
                    int tempInt = 50;
                    int.TryParse(str, out tempInt);
                    return tempInt;
                });
            }
        }
    }

}
