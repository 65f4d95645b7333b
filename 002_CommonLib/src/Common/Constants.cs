/*
 * Defines two public string constants whose names mark them as printer names.
 */
namespace CommonLib.Common
{
    public static class Constants
    {
        public const string DEVEXPRESS_PRINTER_NAME = "DevExpress XtraReports";
        public const string ITEXTPDF_PRINTER_NAME = "IText PDF";
    }
}
