/*
 * Starts the web app with its controllers and one shared PrinterService.
 */
using PrinterHub.Services;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllers();
builder.Services.AddSingleton<IPrinterService, PrinterService>();

var app = builder.Build();
app.MapControllers();
app.Run();
