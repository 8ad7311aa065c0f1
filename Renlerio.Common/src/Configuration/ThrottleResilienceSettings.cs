/*
 * Holds three throttling values deserialized from throttleResilienceSettings. Each setter raises a
 * value below its minimum up to that minimum instead of rejecting it, so out-of-range
 * configuration still loads.
 */
namespace Renlerio.Common.Configuration
{
    using System.Xml.Serialization;

    [XmlRoot("throttleResilienceSettings")]
    public sealed class ThrottleResilienceSettings
    {
        public const int MinimumThrottledResponseThreshold = 1;
        public const int MinimumThrottledDownDuration = 1;
        public const int MinimumThrottledDownRetryAfter = 100;

        /// <summary>
        /// These fields stay 0 until their setter runs. An element that is absent from the XML
        /// therefore leaves its property at 0, which is below its minimum.
        /// </summary>
        private int _throttledResponseThreshold;
        private int _throttledDownDuration;
        private int _throttledDownRetryAfter;

        public ThrottleResilienceSettings()
        {
        }

        [XmlElement("throttledResponseThreshold")]
        public int ThrottledResponseThreshold
        {
            get => _throttledResponseThreshold;
            set
            {
                // Example: 0 or -5 stores 1, while 3 is kept as 3.
                if (value < MinimumThrottledResponseThreshold)
                {
                    _throttledResponseThreshold = MinimumThrottledResponseThreshold;
                }
                else
                {
                    _throttledResponseThreshold = value;
                }
            }
        }

        [XmlElement("throttledDownDuration")]
        public int ThrottledDownDuration
        {
            get => _throttledDownDuration;
            set
            {
                // Example: 0 stores 1.
                if (value < MinimumThrottledDownDuration)
                {
                    _throttledDownDuration = MinimumThrottledDownDuration;
                }
                else
                {
                    _throttledDownDuration = value;
                }
            }
        }

        [XmlElement("throttledDownRetryAfter")]
        public int ThrottledDownRetryAfter
        {
            get => _throttledDownRetryAfter;
            set
            {
                // Example: a retry-after of 50 stores 100, while 250 is kept.
                if (value < MinimumThrottledDownRetryAfter)
                {
                    _throttledDownRetryAfter = MinimumThrottledDownRetryAfter;
                }
                else
                {
                    _throttledDownRetryAfter = value;
                }
            }
        }
    }
}
