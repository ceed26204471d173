/*
 * Shape controller whose element is an extended Rectangle; it adds nothing beyond choosing that
 * element.
 */
using System.Runtime.CompilerServices;
using AlveMex.Data;
using AlveMex.App;
using AlveMex.App.PropertyControllers;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    internal class RectangleController : ShapeController
    {
        public RectangleController()
            : base(new Xamarin.Forms.Extended.Rectangle())
        { }
    }
}
