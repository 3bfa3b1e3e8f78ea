using System.Windows.Input;

namespace Fennotor.WorkPlan.Controls.Commands
{
    /// <summary>
    /// Commands of the Wizzard buttons; the Wizzard handles them for its own template.
    /// </summary>
    public static class WizzardCommands
    {
        public static readonly RoutedCommand Back = new RoutedCommand("Back", typeof(WizzardCommands));
        public static readonly RoutedCommand Next = new RoutedCommand("Next", typeof(WizzardCommands));
        public static readonly RoutedCommand Finish = new RoutedCommand("Finish", typeof(WizzardCommands));
        public static readonly RoutedCommand Close = new RoutedCommand("Close", typeof(WizzardCommands));
    }
}
