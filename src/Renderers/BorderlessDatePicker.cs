/*
 * Adds nothing to DatePicker; only its distinct type sets it apart.
 */
using Xamarin.Forms;

namespace FenleRen.Renderers
{
    public class BorderlessDatePicker : DatePicker
    {
    }
}
