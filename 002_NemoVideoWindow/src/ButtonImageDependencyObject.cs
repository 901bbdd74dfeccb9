/*
 * Registers three WPF attached properties that hold image sources for a normal, hover and clicked
 * state, so markup can attach them to any DependencyObject, such as a button, and templates can
 * bind to them. The static constructor creates all three before any accessor can run. Each Get/Set
 * pair reads or writes the value on the object passed in, and each property defaults to null.
 */
using System.Windows;
using System.Windows.Media;

namespace NemoVideoWindow
{
    public  class ButtonImageDependencyObject : DependencyObject
    {
        public static readonly DependencyProperty NormalImageProperty;
        /// <summary>
        /// 依赖属性 - 鼠标移入状态的图片
        /// </summary>
        public static readonly DependencyProperty HoverImageProperty;


        public static readonly DependencyProperty ClickImageProperty  ;


        public static ImageSource GetNormalImage(DependencyObject obj)
        {
            // Returns the null default from the metadata when nothing has been set on this object.
            return (ImageSource)obj.GetValue(NormalImageProperty);
        }

        public static void SetNormalImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(NormalImageProperty, value);
        }

        public static ImageSource GetHoverImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(HoverImageProperty);
        }

        public static void SetHoverImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(HoverImageProperty, value);
        }

        public static ImageSource GetClickImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(ClickImageProperty);
        }

        public static void SetClickImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(ClickImageProperty, value);
        }

        static ButtonImageDependencyObject()
        {
            // WPF finds attached properties in XAML through static GetX/SetX methods named after
            // the registered name, so the accessor names above must stay in step with these
            // strings.
            NormalImageProperty = DependencyProperty.RegisterAttached("NormalImage", typeof(ImageSource), typeof(ButtonImageDependencyObject), new FrameworkPropertyMetadata((object)null));
            HoverImageProperty = DependencyProperty.RegisterAttached("HoverImage", typeof(ImageSource), typeof(ButtonImageDependencyObject), new FrameworkPropertyMetadata((object)null));
            ClickImageProperty = DependencyProperty.RegisterAttached("ClickImage", typeof(ImageSource), typeof(ButtonImageDependencyObject), new FrameworkPropertyMetadata((object)null));
        }
    }
}
