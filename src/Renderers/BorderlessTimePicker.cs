/*
 * Adds nothing to TimePicker; only its distinct type sets it apart.
 */
using Xamarin.Forms;

namespace FenleRen.Renderers
{
    public class BorderlessTimePicker : TimePicker
    {

    }
}
