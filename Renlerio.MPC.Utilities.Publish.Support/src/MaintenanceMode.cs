/*
 * Puts every web configurator path of a target site into maintenance mode for the lifetime of the
 * object and takes them out again on Dispose, so callers wrap a publish in a using block. The
 * constructor enters all paths or, on any failure, resets those already entered and rethrows. Exit
 * reports all reset failures together in one PublishException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    internal sealed class MaintenanceMode : IDisposable
    {
        readonly TargetSite _targetSite;
        /// <summary>
        /// Paths whose maintenance mode this instance set, in entry order; exit resets exactly
        /// these.
        /// </summary>
        readonly List<string> _enteredPaths = new List<string>();
        /// <summary>
        /// Set only after a fully successful exit, so a Dispose after a failed reset tries every
        /// recorded path again, including ones already reset.
        /// </summary>
        bool _exited;

        public MaintenanceMode(TargetSite targetSite)
        {
            _targetSite = targetSite;
            enter();
        }

        public void Dispose()
        {
            exit();
        }

        void enter()
        {
            try
            {
                foreach (string path in _targetSite.GetRenlerioWebConfiguratorPaths())
                {
                    string settingsConfigFile = Path.Combine(path, ExpSettings.SettingsConfigFileName);
                    // A missing settings file aborts the whole entry; the catch below then resets
                    // the paths entered before this one.
                    if (!File.Exists(settingsConfigFile))
                    {
                        throw new PublishException(@"Unable to publish to {0}; settings.config file does not exist.".FormatWith(path));
                    }

                    SiteMaintenanceMode mode;
                    // Each entered path is recorded. If a later path fails, exit resets only the
                    // paths entered so far.
                    if (!ExpSettings.TryEnterMaintenanceMode(settingsConfigFile, out mode))
                    {
                        throw new PublishException("Unable to publish to {0}; site is currently under maintenance ({1}).".FormatWith(path, mode));
                    }
                    _enteredPaths.Add(path);
                }
            }
            catch (Exception)
            {
                // If this cleanup throws, its PublishException replaces the original failure.
                exit();
                throw;
            }
        }

        void exit()
        {
            // Does nothing twice and does nothing if no path was entered. Errors from all entered
            // paths are collected first, so one failing path does not stop the others from being
            // reset.
            if (_exited || _enteredPaths.Count == 0)
            {
                return;
            }

            var errorBuffer = new DelimitedString("; ");
            foreach (string path in _enteredPaths)
            {
                string settingsConfigFile = Path.Combine(path, ExpSettings.SettingsConfigFileName);
                try
                {
                    SiteMaintenanceMode mode;
                    if (!ExpSettings.TryExitMaintenanceMode(settingsConfigFile, out mode))
                    {
                        throw new PublishException("Cannot reset maintenance mode ({0}).".FormatWith(mode));
                    }
                }
                catch (Exception ex)
                {
                    // Each failure keeps its path and trimmed message; entries are joined with
                    // semicolons.
                    errorBuffer.Append(@"Unable to clean up maintenance mode: " + path + " (" + ex.Message.Trim() + ")");
                }
            }
            if (errorBuffer.Length > 0)
            {
                throw new PublishException(errorBuffer.ToString());
            }
            _exited = true;
        }
    }
}
