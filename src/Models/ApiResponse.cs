/*
 * Wraps a result of type T with a success flag and message.
 */
namespace PrinterHub.Models;

public class ApiResponse<T>
{
    public bool Success { get; set; }
    public T? Data { get; set; }
    public string Message { get; set; } = string.Empty;
}
