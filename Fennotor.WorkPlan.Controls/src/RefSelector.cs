using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Fennotor.WorkPlan.Controls
{
    /// <summary>
    /// Editable combo box offering the items of Source that match the typed text. The chosen
    /// item's Key is the SelectedValue, so a binding on SelectedValue holds the selected reference.
    /// </summary>
    public class RefSelector : ComboBox
    {
        private const int MaxResults = 20;

        public static readonly DependencyProperty SourceProperty
            = DependencyProperty.Register("Source", typeof(IIntelliCompleteSource), typeof(RefSelector),
                new FrameworkPropertyMetadata(null));
        public IIntelliCompleteSource Source
        {
            get { return (IIntelliCompleteSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public RefSelector()
        {
            IsEditable = true;
            IsTextSearchEnabled = false;
            DisplayMemberPath = "Description";
            SelectedValuePath = "Key";
            AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnTextChanged));
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // The text of the chosen item itself starts no new lookup.
            IntelliCompleteItem selected = SelectedItem as IntelliCompleteItem;
            if (Source == null || (selected != null && selected.Description == Text))
                return;

            ItemsSource = Source.Query(Text, MaxResults, null).ToList();
            IsDropDownOpen = HasItems;
            // Opening the list selects the whole text; the caret goes back to its end.
            TextBox textBox = e.OriginalSource as TextBox;
            if (textBox != null)
                textBox.Select(textBox.Text.Length, 0);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // A reference set from outside is looked up, so that its description shows.
            if ((e.Property == SelectedValueProperty || e.Property == SourceProperty)
                && SelectedValue != null && SelectedItem == null && Source != null)
            {
                object value = SelectedValue;
                ItemsSource = Source.Query(value.ToString(), MaxResults, null).Where(i => Equals(i.Key, value)).ToList();
            }
        }
    }
}
