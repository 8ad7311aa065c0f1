namespace Renlerio.Core.Mpc.DataAccess
{
    /// <summary>
    /// Data column types to be used by ISaveable objects
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// Int type.
        /// </summary>
        Int,

        /// <summary>
        /// SmallInt type.
        /// </summary>
        SmallInt,

        /// <summary>
        /// NVarChar type.
        /// </summary>
        NVarChar,

        /// <summary>
        /// NChar type.
        /// </summary>
        NChar,

        /// <summary>
        /// NText type.
        /// </summary>
        NText,

        /// <summary>
        /// VarChar type.
        /// </summary>
        VarChar,

        /// <summary>
        /// SysName type.
        /// </summary>
        SysName,

        /// <summary>
        /// UniqueIdentifier type.
        /// </summary>
        UniqueIdentifier,

        /// <summary>
        /// Bit type.
        /// </summary>
        Bit,

        /// <summary>
        /// DateTime type.
        /// </summary>
        DateTime,

        /// <summary>
        /// Real type.
        /// </summary>
        Real,

        /// <summary>
        /// Float type.
        /// </summary>
        Float,

        /// <summary>
        /// Money type.
        /// </summary>
        Money,

        /// <summary>
        /// Char type.
        /// </summary>
        Char,

        /// <summary>
        /// TinyInt type.
        /// </summary>
        TinyInt,

        /// <summary>
        /// Decimal type.
        /// </summary>
        Decimal,

        /// <summary>
        /// Binary type.
        /// </summary>
        Binary,

        /// <summary>
        /// BigInt type.
        /// </summary>
        BigInt,

        /// <summary>
        /// Image type (binary data of any length).
        /// </summary>
        Image,

        /// <summary>
        /// VarBinary type.
        /// </summary>
        VarBinary,
        String = NVarChar,
        Integer = Int,
        Int32 = Int,
        Boolean = Bit,
        Text = VarChar,
        Guid = UniqueIdentifier,
        Identifier = Int,
        ShortString = NVarChar
    }
}
