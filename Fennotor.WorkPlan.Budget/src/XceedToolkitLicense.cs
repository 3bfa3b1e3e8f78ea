/*
 * Assigns the WPF Toolkit license key when Install is called.
 */
using Xceed.Wpf.Toolkit;

internal static class XceedToolkitLicense
{
    public static void Install()
    {
        Licenser.LicenseKey = "YOUR-XCEED-TOOLKIT-LICENSE-KEY";
    }
}
