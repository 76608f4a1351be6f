/*
 * Declares the asynchronous printer operations the controller relies on: listing printers, reading
 * and changing the default, and queuing text jobs.
 */
using PrinterHub.Models;

namespace PrinterHub.Services;

public interface IPrinterService
{
    Task<List<Printer>> GetPrintersAsync();
    Task<bool> SetDefaultPrinterAsync(string printerName);
    Task<Printer?> GetDefaultPrinterAsync();
    Task<bool> PrintTextAsync(string text, string? printerName = null, int copies = 1, string? jobName = null, int fontSize = 12);
}
