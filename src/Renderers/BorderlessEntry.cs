/*
 * Adds nothing to Entry; only its distinct type sets it apart.
 */
using Xamarin.Forms;

namespace FenleRen.Renderers
{
    public class BorderlessEntry : Entry
    {
    }
}
