/// <summary>
/// Sets the Xceed Toolkit license key; the bootstrapper's static constructor calls Install once
/// before any view is built.
/// </summary>
internal static class XceedToolkitLicense
{
    public static void Install()
    {
        Xceed.Wpf.Toolkit.Licenser.LicenseKey = "YOUR-XCEED-TOOLKIT-LICENSE-KEY";
    }
}
