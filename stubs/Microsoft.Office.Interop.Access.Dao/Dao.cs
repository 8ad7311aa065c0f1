// Stand-in for the Access database engine's DAO interop assembly (Microsoft.Office.Interop.Access.Dao),
// which comes with Microsoft Access on Windows. It declares the COM interfaces and enums that 007's Access
// provider calls, as the interop assembly does; the engine behind them (DAO.DBEngine, created by CLSID) is
// Windows-only and is not rebuilt here.
using System.Collections;

namespace Microsoft.Office.Interop.Access.Dao
{
    public enum DataTypeEnum
    {
        dbBoolean = 1, dbByte = 2, dbInteger = 3, dbLong = 4, dbCurrency = 5, dbSingle = 6, dbDouble = 7,
        dbDate = 8, dbBinary = 9, dbText = 10, dbLongBinary = 11, dbMemo = 12, dbGUID = 15, dbBigInt = 16,
        dbVarBinary = 17, dbChar = 18, dbNumeric = 19, dbDecimal = 20, dbFloat = 21, dbTime = 22, dbTimeStamp = 23
    }

    public enum RecordsetTypeEnum { dbOpenTable = 1, dbOpenDynaset = 2, dbOpenSnapshot = 4, dbOpenForwardOnly = 8, dbOpenDynamic = 16 }

    [System.Flags]
    public enum RecordsetOptionEnum
    {
        dbDenyWrite = 1, dbDenyRead = 2, dbReadOnly = 4, dbAppendOnly = 8, dbInconsistent = 16, dbConsistent = 32,
        dbSQLPassThrough = 64, dbFailOnError = 128, dbForwardOnly = 256, dbSeeChanges = 512, dbRunAsync = 1024, dbExecDirect = 2048
    }

    public enum IdleEnum { dbFreeLocks = 1, dbRefreshCache = 8 }

    /// <summary>
    /// Unlike the interop assembly, these interfaces carry no ComImport or Guid attributes and
    /// declare only some of DAO's members. A COM engine object therefore cannot be cast to them,
    /// and only the members listed here can be called.
    /// </summary>
    public interface DBEngine
    {
        Database OpenDatabase(string Name, object Options, object ReadOnly, object Connect);
        void Idle(object Action);
    }

    public interface Database
    {
        TableDefs TableDefs { get; }
        QueryDefs QueryDefs { get; }
        QueryDef CreateQueryDef(object Name, object SQLText);
        void DeleteQueryDef(string Name);
        void Execute(string Query, object Options);
        Recordset OpenRecordset(string Name, object Type, object Options, object LockEdit);
        void BeginTrans();
        void CommitTrans(int Option = 0);
        void Rollback();
        void Close();
    }

    public interface TableDefs : IEnumerable
    {
        TableDef this[object Item] { get; }
        void Delete(string Name);
    }

    public interface TableDef
    {
        string Name { get; set; }
        Fields Fields { get; }
        Indexes Indexes { get; }
    }

    public interface QueryDefs : IEnumerable
    {
        QueryDef this[object Item] { get; }
    }

    public interface QueryDef
    {
        string Name { get; set; }
        Fields Fields { get; }
    }

    public interface Fields : IEnumerable
    {
        Field this[object Item] { get; }
        void Delete(string Name);
    }

    public interface Field
    {
        string Name { get; set; }
        short Type { get; set; }
        int Size { get; set; }
        short OrdinalPosition { get; set; }
        object Value { get; set; }
    }

    public interface Indexes : IEnumerable
    {
        Index this[object Item] { get; }
    }

    public interface Index
    {
        string Name { get; set; }
        Fields Fields { get; }
    }

    public interface Recordset
    {
        bool BOF { get; }
        Fields Fields { get; }
        void Close();
    }
}
