using System;
using System.Globalization;
using Renlerio.Common.AbstractDataTypes;

namespace Renlerio.Common.Utility
{
    public static class CulturedDateTimeExt
    {
        /// <summary> The date and time paired with the culture it is to be shown in. </summary>
        public static CulturedDateTime WithCulture(this DateTime value, CultureInfo culture) => new CulturedDateTime(value, culture);
    }
}
