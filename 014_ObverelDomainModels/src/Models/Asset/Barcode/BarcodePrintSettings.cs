/*
 * Print options for an asset barcode: the barcode type name and whether its text is shown.
 */
namespace Obverel.Domain.Models.Asset.Barcode;

public class BarcodePrintSettings
{
    public string? BarcodeType { get; set; }
    public bool ShowText { get; set; }
}
