/*
 * Drives PrintersController over a real PrinterService, so every test calls the CUPS command-line
 * clients on the machine. Data unwraps each action result after asserting its status code.
 * CountJobsAsync counts a printer's jobs as the lines that lpstat prints. The tests cover listing
 * printers, setting and reading back the default, queuing a print job, and rejecting bad input
 * with 400.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging.Abstractions;
using PrinterHub.Controllers;
using PrinterHub.Models;
using PrinterHub.Services;
using Xunit;

namespace PrinterHub.Tests;

/// <summary>
/// Runs against the machine's CUPS with the printers Office and Lab that .ci/run adds;
/// one class, since CUPS's default printer is shared state.
/// </summary>
public class PrintersControllerTests
{
    private readonly PrintersController _controller;

    /// <summary>
    /// xUnit creates a new class instance for each test, so each test gets its own controller.
    /// </summary>
    public PrintersControllerTests()
    {
        _controller = new PrintersController(new PrinterService(), NullLogger<PrintersController>.Instance);
    }

    /// <summary>
    /// Fails unless the result is an ObjectResult with the given status and an ApiResponse&lt;T&gt;
    /// value, then returns its Data.
    /// </summary>
    private static T? Data<T>(ActionResult<ApiResponse<T>> result, int statusCode)
    {
        var objectResult = Assert.IsAssignableFrom<ObjectResult>(result.Result);
        Assert.Equal(statusCode, objectResult.StatusCode);
        return Assert.IsType<ApiResponse<T>>(objectResult.Value).Data;
    }

    private static async Task<int> CountJobsAsync(string printerName)
    {
        // -W all includes completed jobs, so a job that finishes quickly still adds a line.
        using var process = Process.Start(new ProcessStartInfo("lpstat", ["-W", "all", "-o", printerName]) { RedirectStandardOutput = true })!;
        var output = await process.StandardOutput.ReadToEndAsync();
        await process.WaitForExitAsync();
        return output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Length;
    }

    [Fact]
    public async Task GetPrinters_ListsTheMachinesPrinters()
    {
        var printers = Data(await _controller.GetPrinters(), 200)!;

        Assert.Contains(printers, printer => printer.Name == "Office");
        Assert.Contains(printers, printer => printer.Name == "Lab");
    }

    [Fact]
    public async Task SetDefaultPrinter_IsReadBackAndMarkedInTheList()
    {
        // Child processes inherit this locale unless RunAsync's LC_ALL=C replaces it, so the
        // default is read back only if that override holds.
        Environment.SetEnvironmentVariable("LC_ALL", "de_DE.UTF-8"); // CUPS translates lpstat's output
        foreach (var name in new[] { "Office", "Lab" })
        {
            Assert.True(Data(await _controller.SetDefaultPrinter(new SetDefaultPrinterRequest { PrinterName = name }), 200));

            Assert.Equal(name, Data(await _controller.GetDefaultPrinter(), 200)!.Name);
            var printers = Data(await _controller.GetPrinters(), 200)!;
            // Exactly one listed printer may be marked default, and it must be the one just set.
            Assert.Equal(name, Assert.Single(printers, printer => printer.IsDefault).Name);
        }
    }

    [Fact]
    public async Task PrintText_QueuesAJobInCups()
    {
        var before = await CountJobsAsync("Office");

        Assert.True(Data(await _controller.PrintText(new PrintTextRequest
        {
            Text = "Hello from the tests",
            PrinterName = "Office",
            Copies = 2,
            JobName = "tests",
            FontSize = 10
        }), 200));

        // Polls up to 50 times, 200 ms apart (about 10 seconds), until the count changes; two
        // copies are expected to add one job.
        for (var i = 0; i < 50 && await CountJobsAsync("Office") == before; i++) await Task.Delay(200);
        Assert.Equal(before + 1, await CountJobsAsync("Office"));
    }

    [Fact]
    public async Task BadRequests_AnswerBadRequest()
    {
        // A blank or unknown printer name and blank text must each give 400 with Data false.
        Assert.False(Data(await _controller.SetDefaultPrinter(new SetDefaultPrinterRequest { PrinterName = " " }), 400));
        Assert.False(Data(await _controller.SetDefaultPrinter(new SetDefaultPrinterRequest { PrinterName = "NoSuchPrinter" }), 400));
        Assert.False(Data(await _controller.PrintText(new PrintTextRequest { Text = " " }), 400));
        Assert.False(Data(await _controller.PrintText(new PrintTextRequest { Text = "text", PrinterName = "NoSuchPrinter" }), 400));
    }
}
