/// <summary>
/// Sets the Xceed DataGrid license key; the bootstrapper's static constructor calls Install once
/// before any view is built.
/// </summary>
internal static class XceedDataGridLicense
{
    public static void Install() 
    {
        Xceed.Wpf.DataGrid.Licenser.LicenseKey = "YOUR-XCEED-DATAGRID-LICENSE-KEY";
    }
}
