/*
 * Declares a WebView subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace quateVio.Models
{
    public class CustomWebView : WebView
    {
    }
}
