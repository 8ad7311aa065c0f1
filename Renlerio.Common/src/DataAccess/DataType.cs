using System;

namespace Renlerio.Common.DataAccess
{
	/// <summary>
	/// Describes data types that may be used for database interaction; a subset of SqlDbType.
	/// </summary>
	/// <remarks>
	/// Suitable for database schema creation.
	/// </remarks>
	public enum DataType
	{
	    /// <summary>
	    /// The values are implicit, from Int 0 to Binary 16. They do not match SqlDbType numbers,
	    /// and SysName has no SqlDbType member, so map by name.
	    /// </summary>
	    Int,
        
        SmallInt,
        
        NVarChar,
        
        NChar,
        
        NText,
        
        VarChar,
        
        SysName,
        
        UniqueIdentifier,
        
        Bit,
        
        DateTime,
        
        Real,
        
        Float,
        
        Money,
        
        Char,
        
        TinyInt,
        
        Decimal,
        
        Binary
    }
}
