/*
 * Declares three network quality levels, listed from worst to best.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using NemoSDK;
using Newtonsoft.Json;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Forms;
using log4net;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;
using DataFormats = System.Windows.DataFormats;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Size = System.Windows.Size;

namespace NemoVideoWindow
{
    /// <summary>
    /// No explicit values are given, so Level_Veak is 0, Level_Normal is 1 and Level_Good is 2, and
    /// reordering the members changes these numbers for any comparison or stored value that uses
    /// them.
    /// </summary>
    public enum NetworkLevel
    {
        Level_Veak, //差的情况
        Level_Normal, //一般
        Level_Good //好的
    }
}
