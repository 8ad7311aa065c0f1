using System;
using System.Text.RegularExpressions;
using Renlerio.Common;
using Renlerio.TableDesigner.Support.Exceptions;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.Util
{
    public static class NameValidator
    {
        /// <summary>
        ///     The max length allowed for Table naming in the Database
        /// </summary>
        public const int MaxTableNameLength = 30;

        /// <summary>
        ///     The max length allowed for Column naming in the Database
        /// </summary>
        public const int MaxColumnNameLength = 64;

        /// <summary>
        ///     Invalid Columns names for the Database
        /// </summary>
        public static readonly char[] InvalidColumnNameCharacters = "`!.[]".ToCharArray();

        /// <summary>
        ///     Returns a NameStatus for a specified column name
        /// </summary>
        /// <param name="columnName">Column Name to Validate</param>
        /// <returns> NameStatus </returns>
        public static NameStatus CheckColumnName(string columnName)
        {
            // Whitespace-only names count as Empty here, unlike CheckTableName, which only treats
            // null or "" as Empty.
            if (!string.IsNullOrWhiteSpace(columnName))
            {
                if (columnName.Length <= MaxColumnNameLength)
                {
                    // \p{C} rejects control, format, private-use and unassigned characters; the
                    // explicit list adds backtick, '!', '.', '[' and ']'.
                    if (!Regex.IsMatch(columnName, @"\p{C}") &&
                        columnName.IndexOfAny(InvalidColumnNameCharacters) <= -1
                        )
                    {
                        // Checked last, so "_ID_" in any casing reports Reserved rather than
                        // Valid.
                        if (
                            !String.Equals(columnName, "_ID_", StringComparison.OrdinalIgnoreCase)
                            ) // this is a reserved word and cant be used.
                            return NameStatus.Valid;
                        else
                            return NameStatus.Reserved;
                    }
                    return NameStatus.Invalid;
                }
                return NameStatus.MaxLengthExceeded;
            }

            return NameStatus.Empty;
        }

        /// <summary>
        ///     Returns a NameStatus for a specified table name
        /// </summary>
        /// <param name="tableName">The table name to validate</param>
        /// <returns> NameStatus </returns>
        public static NameStatus CheckTableName(string tableName)
        {
            if (!string.IsNullOrEmpty(tableName))
            {
                if (tableName.Length <= MaxTableNameLength)
                {
                    // Only letters, digits and underscore; whitespace-only input lands here as
                    // Invalid, not Empty. IgnoreCase has no effect on \w.
                    if (
                        Regex.IsMatch(tableName, @"^\w+$",
                            RegexOptions.IgnoreCase))
                        return NameStatus.Valid;
                    return NameStatus.Invalid;
                }
                return NameStatus.MaxLengthExceeded;
            }
            return NameStatus.Empty;
        }

        /// <summary>
        ///     Validates that the column name is valid
        /// </summary>
        /// <param name="columnName"></param>
        /// <exception cref="UserNotifyException">
        ///     Thrown if the column name is null or whitespace,
        ///     exceeds the max name length, its contents contain any invalid characters or it is reserved
        /// </exception>
        public static void ValidateColumnName(string columnName)
        {
            switch (CheckColumnName(columnName))
            {
                case NameStatus.Valid:
                    return;
                case NameStatus.Invalid:
                    throw new UserNotifyException(Messages.InvalidColumnName(columnName));
                case NameStatus.Empty:
                    throw new UserNotifyException(Messages.EmptyName());
                case NameStatus.MaxLengthExceeded:
                    // columnName is non-null here because Empty is returned for null before length
                    // is checked.
                    throw new UserNotifyException(Messages.NameTooLong(columnName.Length, MaxColumnNameLength));
                case NameStatus.Reserved:
                    throw new UserNotifyException(Messages.ReservedName(columnName));
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        ///     Validates that the table name is valid
        /// </summary>
        /// <param name="tableName"></param>
        /// <exception cref="UserNotifyException">
        ///     Thrown if the table name is null or whitespace,
        ///     exceeds the max name length or its contents contain any invalid characters
        /// </exception>
        public static void ValidateTableName(string tableName)
        {
            switch (CheckTableName(tableName))
            {
                case NameStatus.Valid:
                // CheckTableName never returns Reserved; accepting it keeps this method silent if
                // that ever changes.
                case NameStatus.Reserved:
                    return;
                case NameStatus.Invalid:
                    throw new UserNotifyException(Messages.InvalidTableName(tableName));
                case NameStatus.Empty:
                    throw new UserNotifyException(Messages.EmptyName());
                case NameStatus.MaxLengthExceeded:
                    throw new UserNotifyException(Messages.NameTooLong(tableName.Length, MaxTableNameLength));
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
