/*
 * Defines the main window's routed UI commands as shared static instances. Each one carries a
 * display text, a name taken from its own field through nameof, and MainCommands as its owner
 * type. All of them are built by one factory method. Only Save has a keyboard shortcut; the others
 * take an empty gesture collection, so they fire only through the controls bound to them.
 */
using System.Windows.Input;

namespace Fennotor.WorkPlan.UserInterfaces.Main
{
    /// <summary>
    /// The main window's commands; MainView binds each to its handler.
    /// </summary>
    public static class MainCommands
    {
        public static readonly RoutedUICommand Exit = Create("Exit", nameof(Exit));
        public static readonly RoutedUICommand ChangeClient = Create("Change client", nameof(ChangeClient));
        public static readonly RoutedUICommand SelectToday = Create("Today", nameof(SelectToday));
        public static readonly RoutedUICommand CreateRule = Create("New rule", nameof(CreateRule));
        /// <summary>
        /// Ctrl+S is attached to the command itself, so the shortcut works wherever a binding for
        /// Save is in scope.
        /// </summary>
        public static readonly RoutedUICommand Save = Create("Save", nameof(Save), new KeyGesture(Key.S, ModifierKeys.Control));
        public static readonly RoutedUICommand NextWeek = Create("Next week", nameof(NextWeek));
        public static readonly RoutedUICommand PreviousWeek = Create("Previous week", nameof(PreviousWeek));
        public static readonly RoutedUICommand OpenFinalizeView = Create("Finalize hours", nameof(OpenFinalizeView));
        public static readonly RoutedUICommand OpenHourImport = Create("Hour import", nameof(OpenHourImport));
        public static readonly RoutedUICommand OpenUsers = Create("Users", nameof(OpenUsers));
        public static readonly RoutedUICommand OpenWorkPlanImport = Create("Work plan import", nameof(OpenWorkPlanImport));
        public static readonly RoutedUICommand OpenCopyWorkPlan = Create("Copy work plans", nameof(OpenCopyWorkPlan));
        public static readonly RoutedUICommand OpenMoveWorkPlan = Create("Move work plans", nameof(OpenMoveWorkPlan));
        public static readonly RoutedUICommand OpenScheduleView = Create("Schedule", nameof(OpenScheduleView));
        public static readonly RoutedUICommand OpenGroupModeSelector = Create("Group mode", nameof(OpenGroupModeSelector));
        public static readonly RoutedUICommand OpenEmployeeColorSettings = Create("Employee colours", nameof(OpenEmployeeColorSettings));
        public static readonly RoutedUICommand OpenReports = Create("Reports", nameof(OpenReports));
        public static readonly RoutedUICommand OpenBudgetsView = Create("Budgets", nameof(OpenBudgetsView));
        public static readonly RoutedUICommand OpenRenewBudgetView = Create("Renew budgets", nameof(OpenRenewBudgetView));
        public static readonly RoutedUICommand OpenRuleRenewalView = Create("Renew rules", nameof(OpenRuleRenewalView));
        public static readonly RoutedUICommand About = Create("About", nameof(About));
        public static readonly RoutedUICommand SelectLanguage = Create("Language", nameof(SelectLanguage));
        public static readonly RoutedUICommand OpenSettings = Create("Settings", nameof(OpenSettings));

        /// <summary>
        /// Every command is created here so the owner type and gesture handling stay the same for
        /// all of them. With no gestures passed, the params array is empty and the command has no
        /// input gestures.
        /// </summary>
        private static RoutedUICommand Create(string text, string name, params InputGesture[] gestures)
        {
            return new RoutedUICommand(text, name, typeof(MainCommands), new InputGestureCollection(gestures));
        }
    }
}
