namespace Renlerio.Common.Web
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web.UI.WebControls;

    /// <summary> Encapsulates the Top, Left, Width, and Height attributes of a Microsoft window.open call. </summary>
    public sealed class DialogPlacement
    {
        /// <summary> The top position of a dialog window. </summary>
        public Unit Top;

        /// <summary> The left position of a dialog window. </summary>
        public Unit Left;

        /// <summary> The width of a dialog window. </summary>
        public Unit Width;

        /// <summary> The height of a dialog window. </summary>
        public Unit Height;

        /// <summary> Returns the string representation of the <see cref="DialogPlacement"/>. </summary>
        /// <returns> The string representation of the DialogPlacement. </returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            // Only the parts that were set are written, each followed by "; ". The trailing space
            // is trimmed, so Top=10px and Width=200px gives "top:10px; width:200px;".
            if (Unit.Empty != Top)
            {
                sb.AppendFormat("top:{0}; ", Top);
            }

            if (Unit.Empty != Left)
            {
                sb.AppendFormat("left:{0}; ", Left);
            }

            if (Unit.Empty != Width)
            {
                sb.AppendFormat("width:{0}; ", Width);
            }

            if (Unit.Empty != Height)
            {
                sb.AppendFormat("height:{0}; ", Height);
            }

            return sb.ToString().Trim();
        }

        /// <summary> Parses the <b>DialogPlacement</b> from a string value. </summary>
        /// <param name="placement"> The string to parse.  </param>
        /// <returns> A <see cref="DialogPlacement"/> object. </returns>
        public static DialogPlacement Parse(string placement)
        {
            // The key captures everything before the colon, so a space before a key (as in "
            // left") would not match a case label. This is harmless for ToString output, because
            // \s* consumes the space after each ";".
            var regSearch = new Regex(@"(?'KEY'[^:]+):(?'VALUE'[^;]+);?\s*", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline);

            var dialogPlacement = new DialogPlacement();

            // The input is lowercased so that keys match the case labels; a null placement throws
            // here. Unknown keys are ignored, and an invalid unit value lets Unit.Parse throw.
            MatchCollection matches = regSearch.Matches(placement.ToLowerInvariant());
            foreach (Match m in matches)
            {
                string value = m.Groups["VALUE"].Value;
                switch (m.Groups["KEY"].Value)
                {
                    case "top":
                        dialogPlacement.Top = Unit.Parse(value);
                        break;
                    case "left":
                        dialogPlacement.Left = Unit.Parse(value);
                        break;
                    case "width":
                        dialogPlacement.Width = Unit.Parse(value);
                        break;
                    case "height":
                        dialogPlacement.Height = Unit.Parse(value);
                        break;
                }
            }

            return dialogPlacement;
        }
    }
}
