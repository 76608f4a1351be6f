/*
 * Carries text and print options for PrintText; copies default to 1, font size to 12.
 */
namespace PrinterHub.Models;

public class PrintTextRequest
{
    public string? Text { get; set; }
    public string? PrinterName { get; set; }
    public int Copies { get; set; } = 1;
    public string? JobName { get; set; }
    public int FontSize { get; set; } = 12;
}
