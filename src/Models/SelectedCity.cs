/*
 * Wraps one city string in the Myvalue property.
 */
using Xamarin.Forms;

namespace FenleRen.Models
{
    public class SelectedCity
    {
        public string Myvalue { get; set; }
    }
}
