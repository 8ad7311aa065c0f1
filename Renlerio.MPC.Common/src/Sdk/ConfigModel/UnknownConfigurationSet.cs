/*
 * Models a configuration set that is always empty and read-only: it reports no items, a revision
 * of -1 and a fixed XmlV1 spec, and discards writes. Every lookup returns null, -1 or false, and
 * both the Configurations property and enumeration end at once, so callers see nothing to read or
 * remove.
 */
namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public sealed class UnknownConfigurationSet : IConfigurationSet, IEnumerable<ConfigurationSetItem>, IEnumerable
    {
        ConfigurationSpec IConfigurationSet.Spec
        {
            // Spec always reads XmlV1, whatever was assigned, because the setter keeps nothing.
            get => ConfigurationSpec.XmlV1;
            set
            {
                // Unknown configuration set cannot be modified
            }
        }

        // Returns 0 to indicate no items are present in this configuration set.
        int IConfigurationSet.Count
        {
            get => 0;
        }

        int IConfigurationSet.Revision
        {
            // The revision is fixed at -1 and never changes, since nothing in this set can be
            // modified.
            get => -1;
        }

        ConfigurationSetItem IConfigurationSet.this[int index]
        {
            // Every index, even a negative one or one past Count, returns null instead of
            // throwing, so callers must check for null.
            get => null;
        }

        // Always returns -1 to indicate no id since this configuration set is unknown.
        int IConfigurationSet.IndexOf(string id) => -1;

        // Always returns -1 to indicate no id since this configuration set is unknown.
        int IConfigurationSet.IndexOf(IConfiguration configuration) => -1;

        IEnumerable<ConfigurationSetItem> IConfigurationSet.Configurations
        {
            get
            {
                // Return an empty sequence to indicate no items are present in this configuration set.
                yield break;
            }
        }

        // Always returns false since this configuration set is unknown and cannot be modified.
        bool IConfigurationSet.RemoveConfiguration(int index) => false;

        public IEnumerator<ConfigurationSetItem> GetEnumerator()
        {
            yield break;
        }

        // Had to be added in order to implement the IEnumerable interface when implementing the IEnumerable<..> interface
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Delegates to the public generic enumerator so that both interfaces yield the same
            // empty sequence.
            return this.GetEnumerator();
        }
    }
}
