/*
 * Carries the single printer name that SetDefaultPrinter makes the default.
 */
namespace PrinterHub.Models;

public class SetDefaultPrinterRequest
{
    public string? PrinterName { get; set; }
}
