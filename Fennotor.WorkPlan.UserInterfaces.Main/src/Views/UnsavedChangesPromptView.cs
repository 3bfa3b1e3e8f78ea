/*
 * Asks the user, with localized text from the string provider, whether to save unsaved changes,
 * and maps the WPF message box answer to an UnsavedChangesResponse.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
  using System.Windows;
  using UI.Interfaces;

  public class UnsavedChangesPromptView : IUnsavedChangesPromptView
  {
    private readonly IStringProvider strings;

    public UnsavedChangesPromptView(IStringProvider strings)
    {
      this.strings = strings;
    }

    public UnsavedChangesResponse ShowView() {
      var result = MessageBox.Show(
        strings.Get("workplan.unsaved_changes_prompt.messages.unsaved_changes"),
        strings.Get("workplan.unsaved_changes_prompt.messages.caption_unsaved_changes"),
        MessageBoxButton.YesNoCancel);

      switch (result) {
        case MessageBoxResult.Yes:
          return UnsavedChangesResponse.Save;
        case MessageBoxResult.No:
          return UnsavedChangesResponse.Discard;
        // Yes saves and No discards; Cancel and any other result fall through to Cancel, so an
        // unexpected answer neither saves nor discards.
        case MessageBoxResult.Cancel:
        default:
          return UnsavedChangesResponse.Cancel;
      }
    }
  }
}
