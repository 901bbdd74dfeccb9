/*
 * Builds a device-choice popup at run time: each Add method appends an auto-height row to the
 * devList grid and places its element in the last row, so the order of calls sets the on-screen
 * order. Choosing a device item raises DevSelectedEvent with the device key, type and whether it
 * is the localized default entry. The window closes when it loses activation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NemoVideoWindow
{
    /// <summary>
    /// Carries one selection: the device key, its media type, and whether the chosen entry is the
    /// default device.
    /// </summary>
    public class DevSelectedEventArgs : EventArgs
    {
        public string DevId { get; set; }
        public NemoSDK.SDKMediaDevType DevType { get; set; }
        public bool IsDefault { get; set; }
        public DevSelectedEventArgs(string devid, NemoSDK.SDKMediaDevType devType, bool isDefault)
        {
            DevId = devid;
            DevType = devType;
            IsDefault = isDefault;
        }
    }

    /// <summary>
    /// DevSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DevSelectWindow : Window
    {
        /// <summary>
        /// Raised from item click handlers only when the clicked item ends up checked.
        /// </summary>
        public event EventHandler<DevSelectedEventArgs> DevSelectedEvent = null;

        public DevSelectWindow(AppInfo appinfo)
        {
            InitializeComponent();
            this.watermark.AInfo = appinfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            this.Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };
        }

        /// <summary>
        /// A heading takes its own row, so items added afterwards appear beneath it.
        /// </summary>
        public void AddDevTitle(string title)
        {
            TextBlock text = new TextBlock();
            text.Text = title;
            text.HorizontalAlignment = HorizontalAlignment.Left;
            text.VerticalAlignment = VerticalAlignment.Bottom;
            text.FontSize = 14;
            text.Foreground = new SolidColorBrush(Color.FromArgb(222, 0, 0, 0));
            text.Margin = new Thickness(20, 0, 20, 0);
            text.Height = 20;

            RowDefinition row = new RowDefinition();
            row.Height = new GridLength(1, GridUnitType.Auto);

            this.devList.RowDefinitions.Add(row);
            
            Grid.SetRow(text, this.devList.RowDefinitions.Count - 1);
            this.devList.Children.Add(text);   
        }

        public void AddDevItem(string name, string key, bool selected, string groupName, NemoSDK.SDKMediaDevType devType)
        {
            DevItem btn = new DevItem();

            btn.item.Content = name;
            btn.item.IsChecked = selected;
            btn.item.GroupName = groupName;
            btn.item.Click += (sender, e) =>
            {
                // IsChecked is a nullable bool, so comparing with true treats both false and null
                // as unchecked and raises nothing.
                if(btn.item.IsChecked == true)
                {
                    // IsDefault is decided by comparing the shown name with the localized
                    // default-device text, so it is true only for the entry captioned that way.
                    DevSelectedEventArgs args = new DevSelectedEventArgs(key, devType, name == CommonFunc.GetLanguageText("DefaultDevice"));
                    DevSelectedEvent(this, args);
                }
            };

            RowDefinition row = new RowDefinition();
            row.Height = new GridLength(1, GridUnitType.Auto);
            this.devList.RowDefinitions.Add(row);

            Grid.SetRow(btn, this.devList.RowDefinitions.Count - 1);
            this.devList.Children.Add(btn);
        }

        public void AddDisableItem(string content)
        {
            TextBlock text = new TextBlock();
            text.Text = content;
            text.FontSize = 14;
            text.Foreground = new SolidColorBrush(Color.FromArgb(122, 36, 46, 62));

            // No row is added here; the text is placed in the row most recently added, sharing it
            // with that row's element.
            Grid.SetRow(text, this.devList.RowDefinitions.Count - 1);
            this.devList.Children.Add(text);
        }

        /// <summary>
        /// Draws an 18-high row whose 1-pixel bottom border forms the divider; with addBottom a
        /// second 18-high border with zero thickness follows as blank spacing.
        /// </summary>
        public void AddSplitLine(bool addBottom)
        {
            Border line = new Border();
            line.BorderThickness = new Thickness(0, 0, 0, 1);
            line.BorderBrush = new SolidColorBrush(Color.FromArgb(21,36,46, 62));
            line.Height = 18;
            line.Width = 206;

            RowDefinition row = new RowDefinition();
            row.Height = new GridLength(1, GridUnitType.Auto);
            this.devList.RowDefinitions.Add(row);

            Grid.SetRow(line, this.devList.RowDefinitions.Count - 1);
            this.devList.Children.Add(line);

            if(addBottom)
            {
                line = new Border();
                line.BorderThickness = new Thickness(0, 0, 0, 0);
                line.BorderBrush = new SolidColorBrush(Color.FromArgb(21, 36, 46, 62));
                line.Height = 18;
                line.Width = 206;

                row = new RowDefinition();
                row.Height = new GridLength(1, GridUnitType.Auto);
                this.devList.RowDefinitions.Add(row);

                Grid.SetRow(line, this.devList.RowDefinitions.Count - 1);
                this.devList.Children.Add(line);
            }
        }

        public DevSetItem AddDevSet(string img, string text)
        {
            DevSetItem btn = new DevSetItem();
            btn.SetDevImg(img);
            btn.SetDevText(text);

            RowDefinition row = new RowDefinition();
            row.Height = new GridLength(1, GridUnitType.Auto);
            this.devList.RowDefinitions.Add(row);
            Grid.SetRow(btn, this.devList.RowDefinitions.Count - 1);
            this.devList.Children.Add(btn);

            // Returned so the caller can configure or subscribe to the settings entry after it is
            // placed.
            return btn;
        }

        /// <summary>
        /// Closing on deactivation dismisses the list when focus moves elsewhere.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            this.Close();
        }

    }
}
