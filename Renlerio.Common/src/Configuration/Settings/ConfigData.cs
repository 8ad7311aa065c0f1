/*
 * Holds one opened System.Configuration object and returns its sections by name, caching each one
 * the first time it is requested. The constructor records the UTC load time and builds a baseline
 * ConfigSettings over this instance. ExpSettings compares session settings against that time to
 * decide when to rebuild them. All instances share one reader-writer lock for section lookups.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading;

namespace Renlerio.Common.Configuration.Settings
{
    public class ConfigData
    {
        #region STATIC FIELDS

        /// <summary>
        /// Static, so lookups on an old instance and on a freshly loaded one contend on the same
        /// lock.
        /// </summary>
        static readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();

        #endregion

        #region FIELDS

        readonly System.Configuration.Configuration _config;
        readonly Dictionary<string, ConfigurationSection> _sections = new Dictionary<string, ConfigurationSection>(StringComparer.InvariantCultureIgnoreCase);

        #endregion

        #region CONSTRUCTORS

        public ConfigData(
            System.Configuration.Configuration config)
        {
            try
            {
                // Assigned before BaselineSettings is built, because the constructor passes the
                // unfinished object to ConfigSettings.
                _config = config;
                
                BaselineSettings = new ConfigSettings(false, this);

                DateStamp = DateTime.UtcNow;
                IsValid = true;
            }
            catch (Exception)
            {
                IsValid = false;
                throw;
            }
        }

		#endregion

        #region PROPERTIES

        public DateTime DateStamp
        {
            get;
            private set;
        }
        public bool IsValid
        {
            get;
        }
        public ConfigSettings BaselineSettings
        {
            get;
        }

        #endregion

        #region INTERNAL IMPLEMENTATION

        internal T Get<T>(
            string sectionName) 
                where T : ConfigurationSection, new()
        {
            // Only one thread at a time can hold upgradeable read mode, so the lookup and the
            // later Add cannot race. A second caller for the same name waits here, then finds the
            // cached entry, and Add never meets a duplicate key.
            _lock.EnterUpgradeableReadLock();
            ConfigurationSection section;
            try
            {
                if (_sections.TryGetValue(sectionName, out section) == false)
                {
                    try
                    {
                        // A missing section or a read error gives a new T that holds only declared
                        // defaults. That object is cached as well, so each name is read from the
                        // file at most once per instance.
                        section = _config.GetSection(sectionName) ?? (new T());
                    }
                    catch (Exception ex)
                    {
                        Utility.Log.WriteException(ex, "Error reading requested configuration section: " + sectionName);
                        section = new T();
                    }

                    _lock.EnterWriteLock();
                    try
                    {
                        _sections.Add(sectionName, section);
                    }
                    finally
                    {
                        _lock.ExitWriteLock();
                    }
                }
            }
            finally
            {
                _lock.ExitUpgradeableReadLock();
            }
            // The cached object is cast to T, so a given name must always be requested with the
            // same T.
            return (T)section;
        }

		#endregion
    }
}
