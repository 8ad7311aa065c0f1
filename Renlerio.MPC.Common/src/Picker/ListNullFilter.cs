/*
 * Accepts cells by emptiness alone: null and an empty string count as null, and any other text,
 * including whitespace, counts as not null. A NullType other than Null or NotNull leaves Valid
 * false, so Accept rejects every value.
 */
namespace Renlerio.MPC.Common.Picker
{
    internal class ListNullFilter : ListFilter
    {
        private readonly bool _lookingForIsNull;

        public ListNullFilter(PickerUtil.NullType nullType)
        {
            switch (nullType)
            {
                case PickerUtil.NullType.Null:
                    Valid = true;
                    _lookingForIsNull = true;
                    break;
                case PickerUtil.NullType.NotNull:
                    Valid = true;
                    _lookingForIsNull = false;
                    break;
                default:
                    Valid = false;
                    break;
            }
        }

        public override bool Accept(string textToFilter)
        {
            if (!Valid) return false;

            if (_lookingForIsNull)
            {
                return (string.IsNullOrEmpty(textToFilter));
            }

            return (!string.IsNullOrEmpty(textToFilter));
        }
    }
}
