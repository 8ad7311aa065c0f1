/*
 * Exposes a configuration property to the user interface: its identity (client id, category id, id
 * and row), display and format settings, data type and nullability, behavior flags such as
 * required, hidden, editable or calculated, and methods that render values as formatted text.
 */
using System.Globalization;
using Renlerio.MPC.Common.Controls;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// Defines a property of a configuration model as seen by the user interface.
    /// </summary>
    public interface IUserProperty
    {
        string ClientId { get; }

        string ControlType { get; }

        string CatId { get; }

        bool IsSearchable { get; }

        string Id { get; }

        PropertyDisplaySettings DisplaySettings { get; }

        bool IsUserRevertAllowed { get; }

        PropertyDataType DataType { get; }

        string Label { get; }

        int SeqNo { get; }

        PropertyFormatBase InternalFormat { get; }

        bool HasFormat { get; }

        bool HasPriceFormat { get; }

        bool HasRawTextFormat { get; }

        int ClientFormatIndex { get; }

        CultureInfo FormattingCulture { get; }

        bool IsRequired { get; }

        bool IsAlwaysHidden { get; }

        bool IsStatic { get; }

        bool IsConstant { get; }

        bool IsPreviewable { get; }

        bool IsPrintable { get; }

        bool IsOverridable { get; }

        bool IsPriceListSpecific { get; }

        bool PromptOnChange { get; }

        bool HasPropDisplayStateFormula { get; }

        bool IsEditable { get; }

        bool IsCalculated { get; }

        PropertyNullability Nullability { get; }

        int Row { get; }

        /// <summary>
        /// Builds the client id of the property's control, optionally for a given selection.
        /// </summary>
        string GetControlClientId(ISelection sel = null);

        /// <summary>
        /// format and renderContext default to null; the overload below instead reports through
        /// isHtmlFormat whether the result is HTML.
        /// </summary>
        string ApplyFormat<T>(T value, PropertyFormatBase format = null, PropertyRenderContext renderContext = null);

        string ApplyFormat<T>(T value, out bool isHtmlFormat);
    }
}
