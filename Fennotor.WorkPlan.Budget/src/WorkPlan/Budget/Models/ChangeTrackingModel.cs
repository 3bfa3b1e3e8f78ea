using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.Budget.Models
{
    /// <summary>
    /// Every property change marks the model changed, so a freshly loaded model counts as changed
    /// until AcceptChanges.
    /// </summary>
    public abstract class ChangeTrackingModel : NotifyPropertyChangedBase, IIsChanged
    {
        public bool IsChanged { get; set; }

        protected override void OnPropertyChanged(string propertyName)
        {
            IsChanged = true;
            base.OnPropertyChanged(propertyName);
        }
    }
}
