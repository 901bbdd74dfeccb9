/*
 * Wraps a single layout mode field that defaults to CustomLShape_8.
 */
using NemoSDK;
using Newtonsoft.Json;
using System.Windows;

namespace NemoVideoWindow
{
    public class JsonLayoutMode
    {
        public LayoutMode layout = LayoutMode.CustomLShape_8;
    }
}
