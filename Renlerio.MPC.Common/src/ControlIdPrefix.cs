// ReSharper disable InconsistentNaming
namespace Renlerio.MPC.Common
{
    //*** Client Id Prefixes  ***/

    /// <summary>   Values that represent HTML controlId prefixes (for nodes with parsable IDs) </summary>
    public enum ControlIdPrefix
    {

        /// <summary>   Use when prefix should be inferred from context. </summary>
        Unspecified = 0,

        /// <summary>
        /// Each value is the character code of its prefix, e.g. Option is 79 ('O'); cast to char to
        /// get the prefix text.
        /// </summary>
        NoneOption = '~',
        Option = 'O',
        OptionById = 'Z',
        LineItem = 'L',
        Series = 'S',
        Model = 'M',
        Category = 'C',
        Property = 'P',

        /// <summary>   Combo-box option selectors (long description, values, step); they show no property grid. </summary>
        idcboOptLong = 'D',
        idcboValues = 'V',
        idcboStep = 'T',
    }
}
