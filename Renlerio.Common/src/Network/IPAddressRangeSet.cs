using System.Collections.Generic;
using System.Net;

namespace Renlerio.Common.Network
{
    public class IPAddressRangeSet
    {
        #region Ctors
        /// <summary>
        /// Creates a new instance of the IPRangeSet class.
        /// </summary>
        public IPAddressRangeSet()
        {
            // The list is public and settable, so ranges added directly bypass the validity check
            // in AddRange.
            Ranges = new List<IPAddressRange>();
        }

        /// <summary>
        /// Adds the range described by the iprange code provided.
        /// </summary>
        /// <param name="rangeCode"></param>
        public void AddRange(string rangeCode)
        {
            IPAddressRange range = IPAddressRange.GetAddressRange(rangeCode);
            // Invalid or unparsable codes are dropped without notice.
            if (range != null && range.IsValid)
                Ranges.Add(range);
        }

        /// <summary>
        /// Adds an IPRange object directly to the range.
        /// </summary>
        /// <param name="range">The range object to add.</param>
        public void AddRange(IPAddressRange range)
        {
            if (range != null && range.IsValid)
                Ranges.Add(range);
        }
        #endregion

        #region Get

        /// <summary>
        /// Verifies whether the IPAddress provided is within any of the ranges contained in this object.
        /// </summary>
        /// <param name="address">THe IPAddress to check within the range stored in this object.</param>
        /// <returns>true if the IPAddress is in range. false otherwise.</returns>
        public bool IsIpInRange(IPAddress address)
        {
            // Returns on the first matching range; with no ranges every address is out of range.
            foreach (IPAddressRange iprange in Ranges)
            {
                if (iprange.IsInRange(address))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Verifies whether the IP address provided is within any of the ranges contained in this object.
        /// </summary>
        /// <param name="ipAddress">THe IP address to check within</param>
        /// <returns>true if the IPAddress is in range. false otherwise.</returns>
        public bool IsIpInRange(string ipAddress)
        {
            IPAddress address;
            // An unparsable address is treated as out of range.
            if (!IPAddress.TryParse(ipAddress, out address))
                return false;

            return IsIpInRange(address);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets a list of IPRanges contained in this set.
        /// </summary>
        public List<IPAddressRange> Ranges
        {
            get;
            set;
        }
        #endregion
    }
}
