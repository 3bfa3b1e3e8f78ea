/*
 * A tab control that copies the RibbonContent of the selected RibbonTabItem into
 * SelectedRibbonContent whenever the selection changes, and applies its own default style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fennotor.WorkPlan.Controls
{
    public class RibbonTabControl : TabControl
    {
        static RibbonTabControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonTabControl), new FrameworkPropertyMetadata(typeof(RibbonTabControl)));
        }

        public static readonly DependencyProperty SelectedRibbonContentProperty
            = DependencyProperty.Register("SelectedRibbonContent", typeof(object), typeof(RibbonTabControl),
                new FrameworkPropertyMetadata(null));
        public object SelectedRibbonContent
        {
            get { return this.GetValue(SelectedRibbonContentProperty); }
            set { this.SetValue(SelectedRibbonContentProperty, value); }
        }

        /// <summary>
        /// If the new selection is empty or is not a RibbonTabItem, SelectedRibbonContent keeps its
        /// previous value; the content is copied at selection time rather than bound.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            
            RibbonTabItem selectedItem = this.SelectedItem as RibbonTabItem;
            if (selectedItem == null)
                return;
            
            this.SelectedRibbonContent = selectedItem.RibbonContent;
        }
    }
}
