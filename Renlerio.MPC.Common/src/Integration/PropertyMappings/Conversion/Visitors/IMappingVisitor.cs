/*
 * Declares checks for reference and header mapping elements that take values by ref, so an
 * implementation can replace the caller's element or mapping.
 */
namespace Renlerio.MPC.Common.Integration.PropertyMappings.Conversion.Visitors
{
    public interface IMappingVisitor
    {
        bool ValidateMapping(ReferenceElement element, ref OutboundPropElement mapping);

        bool ValidateMapping(HeaderElement element, ref OutboundPropElement mapping);

        bool ValidateReferenceElement(ref ReferenceElement element);

        bool ValidateHeaderElement(ref HeaderElement element);
    }
}
