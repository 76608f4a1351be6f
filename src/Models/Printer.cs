/*
 * A printer's name and whether it is the system default destination.
 */
namespace PrinterHub.Models;

public class Printer
{
    public string Name { get; set; } = string.Empty;
    public bool IsDefault { get; set; }
}
