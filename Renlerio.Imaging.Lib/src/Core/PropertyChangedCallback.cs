/*
 * Callback signature taking the changed ImagingObject and the property-change event arguments.
 */
namespace Renlerio.Imaging.Lib.Core
{
    public delegate void PropertyChangedCallback(ImagingObject d, ImagingPropertyChangedEventArgs e);
}
