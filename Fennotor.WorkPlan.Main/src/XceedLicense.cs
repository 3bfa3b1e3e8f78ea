/// <summary>
/// Two helpers each assign a license key to an Xceed WPF library's licenser, one for the data grid
/// and one for the toolkit.
/// </summary>
internal static class XceedDataGridLicense
{
    public static void Install()
    {
        Xceed.Wpf.DataGrid.Licenser.LicenseKey = "XCEED-DATAGRID-LICENSE-KEY";
    }
}

internal static class XceedToolkitLicense
{
    public static void Install()
    {
        Xceed.Wpf.Toolkit.Licenser.LicenseKey = "XCEED-TOOLKIT-LICENSE-KEY";
    }
}
