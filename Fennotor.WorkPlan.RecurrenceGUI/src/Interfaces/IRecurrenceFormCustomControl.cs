namespace Fennotor.WorkPlan.RecurrenceGUI.Interfaces
{
    /// <summary>
    /// A host control inside the RecurrenceForm: Initialize on Load, Show on Shown, and on OK
    /// Verify (false keeps the form open) and then Accept.
    /// </summary>
    public interface IRecurrenceFormCustomControl
    {
        void Initialize();
        void Show();
        bool Verify();
        void Accept();
    }
}
