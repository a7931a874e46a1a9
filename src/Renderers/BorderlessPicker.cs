/*
 * Adds nothing to Picker; only its distinct type sets it apart.
 */
using Xamarin.Forms;

namespace FenleRen.Renderers
{
    public class BorderlessPicker : Picker
    {
    }
}
