/*
 * Runs the CUPS clients lpstat, lpoptions and lp as child processes through RunAsync. RunAsync
 * starts each one in the C locale, optionally feeds it standard input, and returns its exit code
 * and standard output. The queries parse that output: GetPrintersAsync first reads the default,
 * then marks the matching name in lpstat -e's list. The commands report success only by a zero
 * exit code, and no state is kept between calls.
 */
using System.Diagnostics;
using System.Globalization;
using PrinterHub.Models;

namespace PrinterHub.Services;

/// <summary>
/// The printers of the machine's CUPS print system, through its command-line clients.
/// </summary>
public class PrinterService : IPrinterService
{
    /// <summary>
    /// The default's name follows this prefix, so "system default destination: Office" yields
    /// Office; any other output gives null.
    /// </summary>
    private const string DefaultPrefix = "system default destination: ";

    public async Task<List<Printer>> GetPrintersAsync()
    {
        var defaultPrinter = await GetDefaultPrinterAsync();
        // One destination name per line; blank lines are dropped and each name is trimmed.
        var (_, output) = await RunAsync("lpstat", ["-e"]);
        return output.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(name => new Printer { Name = name, IsDefault = name == defaultPrinter?.Name })
            .ToList();
    }

    public async Task<bool> SetDefaultPrinterAsync(string printerName)
    {
        var (exitCode, _) = await RunAsync("lpoptions", ["-d", printerName]);
        return exitCode == 0;
    }

    public async Task<Printer?> GetDefaultPrinterAsync()
    {
        var (_, output) = await RunAsync("lpstat", ["-d"]);
        output = output.Trim();
        return output.StartsWith(DefaultPrefix)
            ? new Printer { Name = output[DefaultPrefix.Length..], IsDefault = true }
            : null;
    }

    public async Task<bool> PrintTextAsync(string text, string? printerName = null, int copies = 1, string? jobName = null, int fontSize = 12)
    {
        var arguments = new List<string>();
        if (!string.IsNullOrEmpty(printerName)) arguments.AddRange(["-d", printerName]);
        arguments.AddRange(["-n", copies.ToString(CultureInfo.InvariantCulture)]);
        if (!string.IsNullOrEmpty(jobName)) arguments.AddRange(["-t", jobName]);
        // CUPS's text defaults, 10 cpi and 6 lpi, are 12 point text
        arguments.AddRange(["-o", string.Create(CultureInfo.InvariantCulture, $"cpi={120.0 / fontSize}"),
            "-o", string.Create(CultureInfo.InvariantCulture, $"lpi={72.0 / fontSize}")]);
        var (exitCode, _) = await RunAsync("lp", arguments, text);
        return exitCode == 0;
    }

    private static async Task<(int ExitCode, string Output)> RunAsync(string fileName, IEnumerable<string> arguments, string? input = null)
    {
        var startInfo = new ProcessStartInfo(fileName, arguments)
        {
            RedirectStandardInput = input != null,
            RedirectStandardOutput = true,
            Environment = { ["LC_ALL"] = "C" } // lpstat's output is read in English
        };
        using var process = Process.Start(startInfo)!;
        if (input != null)
        {
            await process.StandardInput.WriteAsync(input);
            // Closing standard input marks the end of the text, so lp can finish reading and exit.
            process.StandardInput.Close();
        }
        // Output is read to the end before waiting, so a full pipe cannot stall the child.
        var output = await process.StandardOutput.ReadToEndAsync();
        await process.WaitForExitAsync();
        return (process.ExitCode, output);
    }
}
