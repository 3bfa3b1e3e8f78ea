using System.Windows.Controls;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using static Fennotor.WorkPlan.UserInterfaces.Main.ViewModels.WorkPlanSettingsViewModel;
using Xceed.Wpf.DataGrid;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Chooses an editor for each row from its setting's value type instead of using one editor per
    /// column.
    /// </summary>
    public class WorkPlanSettingsCellEditorSelector : CellEditorSelector
    {
        public CellEditor EndDateCalculationMethodCellEditor { get; set; }

        public override CellEditor SelectCellEditor(ColumnBase column, object item)
        {
            // A null item or one that is not a WorkPlanSetting makes setting null, so the switch
            // throws.
            var setting = item as WorkPlanSetting;
            switch (setting.ValueType)
            {
            case WorkPlanSettingType.Boolean:
                return CellEditor.CheckBoxEditor;
            case WorkPlanSettingType.Order:
                // The Order, Employee and HourActivity editors are shared ones looked up by name
                // from GridUtils.
                return GridUtils.SharedCellEditors.GetCellEditor("Order");
            case WorkPlanSettingType.Employee:
                return GridUtils.SharedCellEditors.GetCellEditor("Employee");
            case WorkPlanSettingType.HourActivity:
                return GridUtils.SharedCellEditors.GetCellEditor("HourActivity");
            case WorkPlanSettingType.EndDateCalculationMethod:
                // Supplied from outside through this property; if it is never set, null is
                // returned.
                return EndDateCalculationMethodCellEditor;
            }

            // Every type without a case, including text and numbers, is edited as plain text.
            return Xceed.Wpf.DataGrid.CellEditor.TextBoxEditor;
        }
    }
}
