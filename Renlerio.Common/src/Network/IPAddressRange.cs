using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text.RegularExpressions;
using Renlerio.Common.Utility;

namespace Renlerio.Common.Network
{
    /// <summary>
    /// IPAddressRange is a class for representing an IPRange of IP Addresses.
    /// The class can be created by providing an IPRange Code in one of three forms:
    /// 
    /// S &lt;-- Simple single value
    /// S#n &lt;-- Restricted by block size
    /// S/n &lt;-- Restricted by CIDR routing prefix
    /// 
    /// Where "S" is the Starting IP Address and "n" is an Integer.
    /// The Code types are as follows:
    /// 
    /// "S" - A Simple IP Address. The Lower and Upper Boundries are set to the same value.
    /// 
    /// "S#n" - A Block Size IP Address. The IP Address is used as the Lower Address and the range
    /// encompasses exactly "n" addresses starting from it.
    /// 
    /// "S/n" - A CIDR (Classless Inter-Domain Routing) IP Address. The Integer is the Routing Prefix Index of the 
    /// IP Address. For IPV4 addresses: /24 = 255.255.255.0, /16 = 255.255.0.0 etc. For IPV6 Addresses:
    /// /64 = FFFF:FFFF:FFFF:FFFF:0000:0000:0000:0000, /48 = FFFF:FFFF:FFFF:0000:0000:0000:0000:0000 etc.
    /// </summary>
    public class IPAddressRange
    {
        #region Private Variables.

        /// <summary>
        /// Addresses are held as non-negative big integers so IPv4 and IPv6 bounds compare with
        /// plain arithmetic.
        /// </summary>
        private BigInteger _lowerAddressInt;
        private BigInteger _upperAddressInt;

        #endregion

        #region Ctors
        /// <summary>
        /// Creates a new instance of the IPAddressRange with the parameter provided.
        /// </summary>
        /// <param name="rangeCode">
        /// The range code to be used to initialize the range. 
        /// </param>
        public IPAddressRange(string rangeCode)
        {
            if (rangeCode == null)
            {
                // A null code gives an invalid range with no bounds; IsInRange on it compares
                // against zero bounds.
                IsValid = false;
                return;
            }
            IPAddress tmpLowerAddress, tmpUpperAddress;
            IsValid = tryGetRangeBoundries(rangeCode, out tmpLowerAddress, out tmpUpperAddress);
            if (!IsValid)
                return;

            // Both bounds come from the same address, so the family check here always passes for
            // range codes.
            IsValid = setRangeBoundries(tmpLowerAddress, tmpUpperAddress);
        }

        /// <summary>
        /// Creates a new instance of the IPAddressRange with the Upper and Lower address parameters provided.
        /// </summary>
        /// <param name="lowerAddress">The lower IP address for the range.</param>
        /// <param name="upperAddress">The upper IP address for the range.</param>
        public IPAddressRange(IPAddress lowerAddress, IPAddress upperAddress)
        {
            IsValid = setRangeBoundries(lowerAddress, upperAddress);
        }

        private bool setRangeBoundries(IPAddress lowerAddress, IPAddress upperAddress)
        {
            // Mixed families would compare 4-byte and 16-byte integers meaningfully only by
            // accident, so they are rejected.
            if (lowerAddress.AddressFamily != upperAddress.AddressFamily)
            {
                Log.WriteWarning($"The lower and upper IPAddresses must be of the same Address Family. \nLower Address: {lowerAddress}\nLower Address Family: {lowerAddress.AddressFamily}\nUpper Address: {upperAddress}\nUpper Address Family: {upperAddress.AddressFamily}");
                return false;
            }
            LowerAddress = lowerAddress;
            UpperAddress = upperAddress;
            // Bounds are not reordered; a lower above the upper gives a range that contains
            // nothing.
            _lowerAddressInt = new BigInteger(getAddressIntegerBytes(lowerAddress));
            _upperAddressInt = new BigInteger(getAddressIntegerBytes(upperAddress));
            return true;
        }

        private bool tryGetRangeBoundries(string rangeCode, out IPAddress lowerAddress, out IPAddress upperAddress)
        {
            // Not anchored, so text after the first match is ignored; "," is matched as a
            // separator but falls to the default case and is rejected.
            Match m = Regex.Match(rangeCode, @"(?<IpAddress>[^/,#]+)((?<CodeType>[/,#])(?<BlockSize>\d+))?");
            string lowerAddressStr = m.Groups["IpAddress"].Value;
            string codeType = m.Groups["CodeType"].Value;
            string codeValueStr = m.Groups["BlockSize"].Value;

            if (!IPAddress.TryParse(lowerAddressStr, out lowerAddress))
            {
                Log.WriteWarning($"The IP address in the Range Code is not a valid IP address. \nRange Code: {rangeCode}\nIP Address: {lowerAddressStr}");
                lowerAddress = null;
                upperAddress = null;
                return false;
            }

            switch (codeType)
            {
                case "":
                    upperAddress = lowerAddress;
                    break;
                case "/":
                    // The digits group is only matched as \d+, so a number too big for int throws
                    // OverflowException here.
                    upperAddress = getUpperAddressCIDR(lowerAddress, int.Parse(codeValueStr));
                    break;
                case "#":
                    upperAddress = getUpperAddress(lowerAddress, int.Parse(codeValueStr));
                    break;
                default:
                    lowerAddress = null;
                    upperAddress = null;
                    return false;
            }

            // A null upper bound means the prefix or family was rejected and already logged.
            if (upperAddress == null)
            {
                lowerAddress = null;
                return false;
            }

            return true;
        }

        private IPAddress getUpperAddress(IPAddress lowerAddress, int blockSize)
        {
            // A block size of zero gives an upper bound one below the lower, so nothing is in
            // range.
            return addIntToIPAddress(lowerAddress, blockSize - 1);
        }

        private IPAddress getUpperAddressCIDR(IPAddress lowerAddress, int routingPrefix)
        {
            IPAddress upperAddress = null;
            switch (lowerAddress.AddressFamily)
            {
                case AddressFamily.InterNetwork:
                    if (routingPrefix > 32 || routingPrefix < 0)
                    {
                        Log.WriteWarning("Invalid Routing Prefix. The IP Address is IPV4 so the routing prefix must be between 0 and 32." +
                                     "routingPrefix: " + routingPrefix);
                    }
                    else
                    {
                        BigInteger range = BigInteger.Pow(2, 32 - routingPrefix);
                        upperAddress = addIntToIPAddress(lowerAddress, range - 1);
                    }
                    break;
                case AddressFamily.InterNetworkV6:
                    if (routingPrefix > 128 || routingPrefix < 0)
                    {
                        Log.WriteWarning("Invalid Routing Prefix. The IP Address is IPV6 so the routing prefix must be between 0 and 128." +
                                     "routingPrefix: " + routingPrefix);
                    }
                    else
                    {
                        BigInteger range = BigInteger.Pow(2, 128 - routingPrefix);
                        upperAddress = addIntToIPAddress(lowerAddress, range - 1);
                    }
                    break;
                default:
                    Log.WriteWarning($"Ranges can only be specified using IPV4 or IPV6 IP addresses. The address specified is of another type.\nIP Address: {lowerAddress}\nIP Address Family: {lowerAddress.AddressFamily}");
                    break;
            }

            return upperAddress;
        }
        #endregion

        #region Get

        /// <summary>
        /// Retrieves a boolean result based on whether the address provided is within the range
        /// </summary>
        /// <param name="ipAddress">An IPAddress object. The address to verify within the range.</param>
        /// <returns>Returns true if the address is in the Range defined. Returns false otherwise.</returns>
        public bool IsInRange(IPAddress ipAddress)
        {
            // An address of another family still converts and compares as an integer against these
            // bounds.
            BigInteger address = new BigInteger(getAddressIntegerBytes(ipAddress));
            return (_lowerAddressInt <= address && address <= _upperAddressInt);
        }

        /// <summary>
        /// Retrieves a boolean result based on whether the address provided is within the range
        /// </summary>
        /// <param name="ipAddress">A string. The address to verify within the range.</param>
        /// <returns>Returns true if the address is in the Range defined. Returns false otherwise.</returns>
        public bool IsInRange(string ipAddress)
        {
            IPAddress address;
            if (!IPAddress.TryParse(ipAddress, out address))
            {
                return false;
            }

            return IsInRange(address);
        }
        #endregion

        #region Util

        private IPAddress addIntToIPAddress(IPAddress address, BigInteger num)
        {
            BigInteger addressInt = new BigInteger(getAddressIntegerBytes(address));
            BigInteger result = addressInt + num;
            // Results past the family maximum keep only the low bytes, so the sum wraps around.
            byte[] addressBytes = getIntAddressBytes(result, address.AddressFamily);
            IPAddress addressResult = new IPAddress(addressBytes);

            return addressResult;
        }

        private byte[] getAddressIntegerBytes(IPAddress address)
        {
            byte[] addressBytes = address.GetAddressBytes();
            // BigInteger reads little-endian bytes, while addresses come in network order, so they
            // are reversed.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(addressBytes);
            }
            // A trailing zero byte becomes the most significant byte, keeping addresses with a
            // high first bit positive.
            byte[] unsignedByte = { 0x0 };
            byte[] result = addressBytes.Concat(unsignedByte).ToArray();
            return result;
        }

        private byte[] getIntAddressBytes(BigInteger num, AddressFamily addressFamily)
        {
            // ToByteArray can add a zero sign byte; after reversal it sits first, which is why the
            // copy skips index 0.
            byte[] numBytes = num.ToByteArray();
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(numBytes);
            }

            byte[] result;
            switch (addressFamily)
            {
                case AddressFamily.InterNetwork:

                    // Shorter arrays are padded with leading zero bytes to 4 bytes.
                    if (numBytes.Length > 4)
                    {
                        result = new byte[4];
                        Array.Copy(numBytes, 1, result, 0, 4);
                    }
                    else
                    {
                        result = new byte[4];
                        Array.Copy(numBytes, 0, result, 4 - numBytes.Length, numBytes.Length);
                    }

                    break;
                case AddressFamily.InterNetworkV6:

                    if (numBytes.Length > 16)
                    {
                        result = new byte[16];
                        Array.Copy(numBytes, 1, result, 0, 16);
                    }
                    else
                    {
                        result = new byte[16];
                        Array.Copy(numBytes, 0, result, 16 - numBytes.Length, numBytes.Length);
                    }

                    break;
                default:
                    result = null;
                    break;
            }
            return result;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Gets an IPAddressRange based on a range code.
        /// </summary>
        /// <param name="rangeCode">The rangeCode to create an IPAddressRange object with.</param>
        /// <returns>Returns an IPAddressRange object using a rangeCode.</returns>
        public static IPAddressRange GetAddressRange(string rangeCode)
        {
            IPAddressRange range = new IPAddressRange(rangeCode);
            // Callers get null instead of an invalid range object.
            return range.IsValid ? range : null;
        }

        /// <summary>
        /// Verifies if an IP Address provided is in the Range code provided.
        /// </summary>
        /// <param name="ipAddress">The IP Address to check to see if it is in the iprange.</param>
        /// <param name="rangeCode">The iprange to compare the ipAddress with.</param>
        /// <returns>true if the ipAddress is in the Range code provided. false otherwise.</returns>
        public static bool IsIpInRange(string ipAddress, string rangeCode)
        {
            IPAddressRange range = new IPAddressRange(rangeCode);
            // An invalid code or unparsable address both give false.
            return range.IsValid && range.IsInRange(ipAddress);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the lower IP address bounderie of the Range.
        /// </summary>
        public IPAddress LowerAddress
        {
            get; private set;
        }

        /// <summary>
        /// Gets the upper IP address bounderie of the Range.
        /// </summary>
        public IPAddress UpperAddress
        {
            get; private set;
        }

        /// <summary>
        /// This will return a value indicating whether the IPAddress Range is valid or not.
        /// </summary>
        public bool IsValid { get; private set; }
        #endregion
    }
}
