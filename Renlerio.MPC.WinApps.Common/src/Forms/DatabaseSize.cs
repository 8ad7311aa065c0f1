/*
 * Holds a data-file and a log-file size, each a whole number with a unit. The same type serves for
 * initial sizes and for growth increments. Static factories return fixed MB defaults, which are
 * smaller for the MpcConfig database type. Sizes render compactly or with a space, and FromString
 * reads the spaced form back, moving each value to larger units while it divides evenly.
 */
using System;
using Renlerio.MPC.WinApps.Common.Data;

namespace Renlerio.MPC.WinApps.Common.Forms {
	public sealed class DatabaseSize {

		private const int DefaultDbSize = 50;
		private const int DefaultConfigDbSize = 5;
		private const int DefaultLogSize = 25;
		private const int DefaultConfigLogSize = 1;
		private const int DefaultDbGrowth = 30;
		private const int DefaultConfigDbGrowth = 1;
		private const int DefaultLogGrowth = 100;
		private const int DefaultConfigLogGrowth = 1;
		private const DatabaseSizeUnit DefaultDbSizeUnit = DatabaseSizeUnit.MB;
		private const DatabaseSizeUnit DefaultLogSizeUnit = DatabaseSizeUnit.MB;
		private const DatabaseSizeUnit DefaultDbGrowthUnit = DatabaseSizeUnit.MB;
		private const DatabaseSizeUnit DefaultLogGrowthUnit = DatabaseSizeUnit.MB;

		public int DbFileSize;
		public int LogFileSize;
		public DatabaseSizeUnit DbFileUnit;
		public DatabaseSizeUnit LogFileUnit;

		/// <summary>
		/// Used only by FromString, which fills every field through parseString's out parameters.
		/// </summary>
		private DatabaseSize() {}

		public DatabaseSize( int dbSize, DatabaseSizeUnit dbUnit, int logSize, DatabaseSizeUnit logUnit ) {
			DbFileSize = dbSize;
			DbFileUnit = dbUnit;
			LogFileSize = logSize;
			LogFileUnit = logUnit;
		}

		public static DatabaseSize GetDefaultDbSize() {
			return new DatabaseSize( DefaultDbSize, DefaultDbSizeUnit, DefaultLogSize, DefaultLogSizeUnit );
		}

		/// <summary>
		/// Any type other than MpcConfig gets the general defaults: 50 MB for the data file and 25
		/// MB for the log.
		/// </summary>
		public static DatabaseSize GetDefaultDbSize( DatabaseType dbType ) {
			if ( DatabaseType.MpcConfig == dbType ) {
				return new DatabaseSize( DefaultConfigDbSize, DefaultDbSizeUnit, DefaultConfigLogSize, DefaultLogSizeUnit );
			} else {
				return GetDefaultDbSize();
			}
		}

		public static DatabaseSize GetDefaultDbGrowth() {
			return new DatabaseSize( DefaultDbGrowth, DefaultDbGrowthUnit, DefaultLogGrowth, DefaultLogGrowthUnit );
		}

		public static DatabaseSize GetDefaultDbGrowth( DatabaseType dbType ) {
			if ( DatabaseType.MpcConfig == dbType ) {
				return new DatabaseSize( DefaultConfigDbGrowth, DefaultDbGrowthUnit, DefaultConfigLogGrowth, DefaultLogGrowthUnit );
			} else {
				return GetDefaultDbGrowth();
			}
		}

		/// <summary>
		/// Percent prints as "%". Other units append their enum name with no space, so 50 and MB
		/// give "50MB".
		/// </summary>
		public string DbSizeString() {
			return DbFileSize.ToString( "0" ) + ( DatabaseSizeUnit.Pct == DbFileUnit ? "%" : DbFileUnit.ToString() );
		}

		public string LogSizeString() {
			return LogFileSize.ToString( "0" ) + ( DatabaseSizeUnit.Pct == LogFileUnit ? "%" : LogFileUnit.ToString() );
		}

		public string DbSizeDisplay() {
			return DbFileSize.ToString( "0" ) + ( DatabaseSizeUnit.Pct == DbFileUnit ? "%" : " " + DbFileUnit );
		}

		public string LogSizeDisplay() {
			return LogFileSize.ToString( "0" ) + ( DatabaseSizeUnit.Pct == LogFileUnit ? "%" : " " + LogFileUnit );
		}

		public static DatabaseSize FromString( string dbSize, string logSize ) {
			var size = new DatabaseSize();
			parseString( dbSize, out size.DbFileSize, out size.DbFileUnit );
			parseString( logSize, out size.LogFileSize, out size.LogFileUnit );
			return size;
		}

		private static void parseString( string s, out int size, out DatabaseSizeUnit unit ) {
			// The three-character suffix is a space plus a two-letter unit, the layout
			// DbSizeDisplay writes. "50 MB" gives nSign 2, reads the unit from index 3 and the
			// size "50"; "30%" gives nSign 2 and the size "30".
			var nSuffixLength = s.EndsWith( "%" ) ? 1 : 3;	// truncates MB and GB, but not %
			var nSign = s.Length - nSuffixLength;
			unit = s.EndsWith( "%" ) ? DatabaseSizeUnit.Pct : (DatabaseSizeUnit) Enum.Parse( typeof( DatabaseSizeUnit ), s.Substring( nSign + 1 ) );
			size = int.Parse( s.Substring( 0, nSign ) );
			reduce( ref size, ref unit );
		}

		/// <summary>
		/// Each step moves the unit one enum value up and divides by 1024, stopping at GB or at a
		/// remainder, so 2048 becomes 2. Percentages stay as they are, and 0 climbs all the way to
		/// GB.
		/// </summary>
		private static void reduce( ref int size, ref DatabaseSizeUnit unit ) {
			if ( DatabaseSizeUnit.Pct != unit ) while ( DatabaseSizeUnit.GB > unit && 0 == size % 1024 ) {
				++unit;
				size /= 1024;
			}
		}

	}// end DatabaseSize class

}// end Renlerio.MPC.WinApps.Common.Forms namespace.
