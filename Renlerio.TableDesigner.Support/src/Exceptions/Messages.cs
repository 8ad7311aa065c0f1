/*
 * Builds the user-facing texts shown when a table or column name fails validation. Each method
 * puts the offending name, or the lengths, into a fixed English sentence.
 */
namespace Renlerio.TableDesigner.Support.Exceptions
{
    /// <summary>
    /// Texts of the messages that name validation shows to the user.
    /// </summary>
    public static class Messages
    {
        public static string EmptyName() => "A name is required.";

        public static string InvalidColumnName(string columnName) =>
            string.Format("\"{0}\" is not a valid column name: it may not contain control characters or any of ` ! . [ ].", columnName);

        public static string InvalidTableName(string tableName) =>
            string.Format("\"{0}\" is not a valid table name: use only letters, digits and underscores.", tableName);

        /// <summary>
        /// Example: NameTooLong(70, 64) gives "The name is 70 characters long; at most 64 are
        /// allowed."
        /// </summary>
        public static string NameTooLong(int length, int maxLength) =>
            string.Format("The name is {0} characters long; at most {1} are allowed.", length, maxLength);

        public static string ReservedName(string name) =>
            string.Format("\"{0}\" is a reserved name.", name);
    }
}
