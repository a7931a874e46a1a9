/*
 * Status-code result shapes; ObjectResult's StatusCode is nullable, while StatusCodeResult's is
 * not.
 */
namespace FenleRen.Models
{
    public class ObjectResult
    {
        public object Value { get; set; }
        public int? StatusCode { get; set; }
    }

    public class StatusCodeResult
    {
        public int StatusCode { get; set; }
    }
}
