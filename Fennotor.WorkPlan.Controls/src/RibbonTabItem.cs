/*
 * A tab item carrying a second piece of content, RibbonContent, which RibbonTabControl copies into
 * SelectedRibbonContent when this item becomes selected.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fennotor.WorkPlan.Controls
{
    public class RibbonTabItem : TabItem
    {
        public static readonly DependencyProperty RibbonContentProperty
            = DependencyProperty.Register("RibbonContent", typeof(object), typeof(RibbonTabItem),
                new FrameworkPropertyMetadata(null));
        public object RibbonContent
        {
            get { return this.GetValue(RibbonContentProperty); }
            set { this.SetValue(RibbonContentProperty, value); }
        }
    }
}
