/*
 * Exposes printer operations as a JSON web API under api/printers by passing each request to the
 * injected printer service and wrapping the outcome in an ApiResponse envelope with Success,
 * optional Data and a readable Message. Each action catches any exception from the service, logs
 * it and returns status 500 with the exception message, so callers can read failure from both the
 * status code and Success. Request fields are checked and defaulted here before the service is
 * called. The service's bool or null results decide between 200, 400 and 404.
 */
using Microsoft.AspNetCore.Mvc;
using PrinterHub.Models;
using PrinterHub.Services;

namespace PrinterHub.Controllers;

/// <summary>
/// [ApiController] binds body parameters and rejects invalid model state with an automatic 400
/// before any action runs.
/// </summary>
[ApiController]
[Route("api/[controller]")]
public class PrintersController : ControllerBase
{
    /// <summary>
    /// Does the actual printer work. It is supplied by dependency injection and used by every
    /// action.
    /// </summary>
    private readonly IPrinterService _printerService;
    private readonly ILogger<PrintersController> _logger;

    public PrintersController(IPrinterService printerService, ILogger<PrintersController> logger)
    {
        _printerService = printerService;
        _logger = logger;
    }

    /// <summary>
    /// Get all available printers on the system
    /// </summary>
    [HttpGet]
    public async Task<ActionResult<ApiResponse<List<Printer>>>> GetPrinters()
    {
        try
        {
            var printers = await _printerService.GetPrintersAsync();
            // The message counts the returned list, so an empty list still yields 200 with "Found
            // 0 printer(s)".
            return Ok(new ApiResponse<List<Printer>>
            {
                Success = true,
                Data = printers,
                Message = $"Found {printers.Count} printer(s)"
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error retrieving printers");
            // The raw exception message goes back to the client as well as to the log.
            return StatusCode(500, new ApiResponse<List<Printer>>
            {
                Success = false,
                Message = $"Error retrieving printers: {ex.Message}"
            });
        }
    }

    /// <summary>
    /// Get the current default printer
    /// </summary>
    [HttpGet("default")]
    public async Task<ActionResult<ApiResponse<Printer?>>> GetDefaultPrinter()
    {
        try
        {
            var printer = await _printerService.GetDefaultPrinterAsync();
            // A null result means no default is configured and becomes a 404 rather than an error.
            if (printer == null)
            {
                return NotFound(new ApiResponse<Printer?>
                {
                    Success = false,
                    Message = "No default printer set"
                });
            }

            return Ok(new ApiResponse<Printer?>
            {
                Success = true,
                Data = printer,
                Message = "Default printer retrieved"
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error retrieving default printer");
            return StatusCode(500, new ApiResponse<Printer?>
            {
                Success = false,
                Message = $"Error retrieving default printer: {ex.Message}"
            });
        }
    }

    /// <summary>
    /// Set the default printer
    /// </summary>
    [HttpPost("default")]
    public async Task<ActionResult<ApiResponse<bool>>> SetDefaultPrinter([FromBody] SetDefaultPrinterRequest request)
    {
        try
        {
            // Whitespace-only names are rejected here, so the service never receives a blank name
            // for this call.
            if (string.IsNullOrWhiteSpace(request.PrinterName))
            {
                return BadRequest(new ApiResponse<bool>
                {
                    Success = false,
                    Message = "Printer name is required"
                });
            }

            var success = await _printerService.SetDefaultPrinterAsync(request.PrinterName);
            // A false result means the service could not apply the change and becomes a 400; only
            // a thrown exception produces a 500.
            if (success)
            {
                return Ok(new ApiResponse<bool>
                {
                    Success = true,
                    Data = true,
                    Message = $"Default printer set to {request.PrinterName}"
                });
            }
            else
            {
                return BadRequest(new ApiResponse<bool>
                {
                    Success = false,
                    Message = $"Failed to set default printer to {request.PrinterName}"
                });
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error setting default printer");
            return StatusCode(500, new ApiResponse<bool>
            {
                Success = false,
                Message = $"Error setting default printer: {ex.Message}"
            });
        }
    }

    /// <summary>
    /// Print plain text to a printer
    /// </summary>
    [HttpPost("print")]
    public async Task<ActionResult<ApiResponse<bool>>> PrintText([FromBody] PrintTextRequest request)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(request.Text))
            {
                return BadRequest(new ApiResponse<bool>
                {
                    Success = false,
                    Message = "Text content is required"
                });
            }

            // Copy counts below one are corrected rather than rejected, so 0 or -3 becomes 1.
            if (request.Copies < 1) request.Copies = 1;
            // Out-of-range sizes are reset to 12, not clamped to the nearest bound: 5 and 80 both
            // become 12, while 6 and 72 pass through unchanged.
            if (request.FontSize < 6 || request.FontSize > 72) request.FontSize = 12;

            var queued = await _printerService.PrintTextAsync(
                request.Text,
                request.PrinterName,
                request.Copies,
                request.JobName,
                request.FontSize);

            // Only a null or empty name falls back to the "default printer" label. A
            // whitespace-only name is passed to the service and echoed unchanged.
            var printerTarget = string.IsNullOrEmpty(request.PrinterName) ? "default printer" : request.PrinterName;
            if (!queued)
            {
                return BadRequest(new ApiResponse<bool>
                {
                    Success = false,
                    Message = $"Failed to queue print job for {printerTarget}"
                });
            }

            return Ok(new ApiResponse<bool>
            {
                Success = true,
                Data = true,
                Message = $"Print job queued for {printerTarget}"
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error queueing print job");
            return StatusCode(500, new ApiResponse<bool>
            {
                Success = false,
                Message = $"Error queueing print job: {ex.Message}"
            });
        }
    }
}
