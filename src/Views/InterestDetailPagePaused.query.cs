/*
 * Lets Shell navigation set interestId from the same-named query parameter.
 */
using Xamarin.Forms;

namespace FenleRen.Views
{
    [QueryProperty(nameof(interestId), nameof(interestId))]
    public partial class InterestDetailPagePaused
    {
        public string interestId { get; set; }
    }
}
