/*
 * Reads the installed ODBC driver names and the system data source names from the local machine
 * registry. Each method opens the Software key, then ODBC, then ODBCINST.INI or ODBC.INI in turn.
 * It collects the value names of the last key opened and returns them sorted. A missing key or any
 * exception leaves the list empty or partial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Renlerio.Common.DataAccess.Odbc
{
    public static class OdbcUtil
    {
        public static IEnumerable<string> EnumDrivers()
        {
            var names = new List<string>();
            RegistryKey key = null;
            try
            {
                // Registry.LocalMachine follows the registry view of the running process, so a
                // 32-bit process on 64-bit Windows reads the 32-bit ODBC entries.
                key = Registry.LocalMachine.OpenSubKey("Software");
                if (key != null)
                {
                    key = key.OpenSubKey("ODBC");
                    if (key != null)
                    {
                        key = key.OpenSubKey("ODBCINST.INI");
                        if (key != null)
                        {
                            key = key.OpenSubKey("ODBC Drivers");
                            // "names" is a collection of string values: the name of each ODBC driver
                            if (key != null)
                            {
                                // Only the value names are used, and the value data is ignored.
                                foreach (var driverName in key.GetValueNames())
                                {
                                    names.Add(driverName);
                                }
                            }
                            key.Close();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (key != null) key.Close();
            }
            // Sorting uses the default string comparer, and the list is fully built before OrderBy
            // wraps it.
            return names.OrderBy(x => x);
        }

        public static IEnumerable<string> EnumSystemDSNs()
        {
            var names = new List<string>();
            RegistryKey key = null;
            try
            {
                key = Registry.LocalMachine.OpenSubKey("Software");
                if (key != null)
                {
                    key = key.OpenSubKey("ODBC");
                    if (key != null)
                    {
                        key = key.OpenSubKey("ODBC.INI");
                        if (key != null)
                        {
                            // Only this machine-wide key is read, so per-user data sources are not
                            // included.
                            key = key.OpenSubKey("ODBC Data Sources");
                            // "names" is a collection of string values: the name of each System DSN
                            if (key != null)
                            {
                                foreach (var dsnName in key.GetValueNames())
                                {
                                    names.Add(dsnName);
                                }
                            }
                            try
                            {
                                key.Close();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (key != null) key.Close();
            }
            return names.OrderBy(x => x);
        }
    }
}
