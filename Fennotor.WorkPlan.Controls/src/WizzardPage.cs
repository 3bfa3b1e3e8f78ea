/*
 * A page control holding arbitrary content plus an identifier and three flags, IsAvailable,
 * CanBack and CanNext. This class only stores these values and applies its own default style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Fennotor.WorkPlan.Controls
{
    /// <summary>
    /// Lets child elements written inside the page in XAML become its Content.
    /// </summary>
    [ContentProperty("Content")]
    public class WizzardPage : Control
    {
        static WizzardPage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WizzardPage), new FrameworkPropertyMetadata(typeof(WizzardPage)));
        }

        /// <summary>
        /// This is a plain CLR property rather than a dependency property, so it cannot be a
        /// binding target and raises no change notification.
        /// </summary>
        public string Ref { get; set; }

        public static readonly DependencyProperty ContentProperty
            = DependencyProperty.Register("Content", typeof(object ), typeof(WizzardPage),
                new FrameworkPropertyMetadata(null));
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// All three flags default to true, so a page that sets none of them reports itself
        /// available with both CanBack and CanNext on.
        /// </summary>
        public static readonly DependencyProperty IsAvailableProperty
            = DependencyProperty.Register("IsAvailable", typeof(bool), typeof(WizzardPage),
                new FrameworkPropertyMetadata(true));
        public bool IsAvailable
        {
            get { return (bool)GetValue(IsAvailableProperty); }
            set { SetValue(IsAvailableProperty, value); }
        }

        public static readonly DependencyProperty CanBackProperty
            = DependencyProperty.Register("CanBack", typeof(bool), typeof(WizzardPage),
                new FrameworkPropertyMetadata(true));
        public bool CanBack
        {
            get { return (bool)GetValue(CanBackProperty); }
            set { SetValue(CanBackProperty, value); }
        }

        public static readonly DependencyProperty CanNextProperty
            = DependencyProperty.Register("CanNext", typeof(bool), typeof(WizzardPage),
                new FrameworkPropertyMetadata(true));
        public bool CanNext
        {
            get { return (bool)GetValue(CanNextProperty); }
            set { SetValue(CanNextProperty, value); }
        }
    }
}
