// Stands in for the Telerik UI for WPF calendar (handed on to WPF's Calendar), buttons and ribbon, and maps its XAML namespace.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// WPF's own calendar, with its SelectedDate and DisplayDate.
    /// </summary>
    public class RadCalendar : Calendar
    {
    }

    public class RadButton : Button
    {
    }

    public class RadRibbonView : ItemsControl
    {
    }

    public class RadRibbonTab : HeaderedItemsControl
    {
    }

    public class RadRibbonGroup : HeaderedItemsControl
    {
    }

    public class RadRibbonButton : RadButton
    {
    }

    public class RadRibbonToggleButton : ToggleButton
    {
    }
}
