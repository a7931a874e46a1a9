/*
 * Lets Shell navigation set interestId from the query parameter of the same name.
 */
using Xamarin.Forms;

namespace FenleRen.Views
{
    [QueryProperty(nameof(interestId), nameof(interestId))]
    public partial class InterestDetailPage
    {
        public string interestId { get; set; }
    }
}
