// Stands in for the Xceed WPF Toolkit's licence holder; it checks no key and grants nothing.
namespace Xceed.Wpf.Toolkit
{
    public static class Licenser
    {
        public static string LicenseKey { get; set; }
    }
}
