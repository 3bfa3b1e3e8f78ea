using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Fennotor.WorkPlan.Strings;
using Xceed.Wpf.DataGrid;

namespace Fennotor.WorkPlan.GridUtils
{
    /// <summary>
    /// Helper class for grids.
    /// </summary>
    public static class GridUtil
    {
        /// <summary>
        /// Ensures that the datagrid is in a state where are upcoming operation will succeed.
        /// </summary>
        /// <param name="dataGrid">What is the datagrid that requires attention?</param>
        /// <returns><c>true</c> if no problem where detected, <c>false</c> otherwise.</returns>
        public static bool EnsureEndEdit(DataGridControl dataGrid)
        {
            // Commits any pending cell or row edit so the caller can act on settled data.
            try
            {
                dataGrid.EndEdit();
            }
            catch (DataGridException)
            {
                // A rejected value keeps the grid in edit mode; the user is warned and the
                // operation should not go ahead.
                MessageBox.Show(
                    SharedStrings.GetString("workplan.common.messages.invalid_grid_value"),
                    SharedStrings.GetString("workplan.common.messages.captions.invalid_grid_value"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }
            catch (System.InvalidOperationException)
            {
                // Grid states that cannot end editing are reported as failure without a message.
                return false;
            }

            return true;
        }
        
        
        /// <summary>
        /// Ensures that any datagrids involved in the current focused control, are free to perform some operation.
        /// </summary>
        /// <returns>Whether the operation succeeded</returns>
        public static bool EnsureEndEdit()
        {
            // Climbs the visual tree from the focused element to its first enclosing grid,
            // matching the exact type only, so subclasses are not found.
            var focused = Keyboard.FocusedElement as DependencyObject;
            while (focused != null && focused.GetType() != typeof(DataGridControl))
                focused = VisualTreeHelper.GetParent(focused);

            // When no grid holds focus there is nothing to commit, so this counts as success.
            return focused == null || EnsureEndEdit(focused as DataGridControl);
        }
    }
}
