
/*
 * Reply to posting an interest: error, status code and interest status text.
 */
namespace FenleRen.Models
{
    public class RootObjectPostInterest
    {
        public ObjectResult error { get; set; }
        public StatusCodeResult statusCode { get; set; }
        public string InterestStatus { get; set; }
    }
}
