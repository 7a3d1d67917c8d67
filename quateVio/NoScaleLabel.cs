/*
 * Defines a Xamarin.Forms Label subclass that adds no members or behavior of its own.
 */
using Xamarin.Forms;

namespace quateVio
{
    public class NoScaleLabel:Label
    {
        /// <summary>
        /// Does nothing beyond the implicit base Label constructor call.
        /// </summary>
        public NoScaleLabel()
        {
        }
    }
}
