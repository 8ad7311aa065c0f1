using System.Xml.Serialization;
using Renlerio.Common.Configuration;

namespace Renlerio.MPC.Common.Integration.MSCrm.Configuration
{
    /// <summary>
    /// The &lt;sdkSettings&gt; block of the CRM settings: how the organization service client batches,
    /// parallelizes and retries its requests.
    /// </summary>
    [XmlRoot("sdkClientSettings")]
    public sealed class SdkClientSettings
    {
        [XmlElement("consistencyModel")]
        public ConsistencyModel ConsistencyModel { get; set; }

        /// <summary> Requests in flight at once; 0 means no limit. </summary>
        [XmlElement("concurrencyLimit")]
        public int ConcurrencyLimit { get; set; }

        /// <summary> Requests per batch; 0 means no batching. Valid range is [0,1000]. </summary>
        [XmlElement("batchSize")]
        public int BatchSize { get; set; }

        [XmlElement("retryLimit")]
        public int RetryLimit { get; set; }

        /// <summary> Milliseconds; the n-th retry waits n times this long. </summary>
        [XmlElement("retryDelayScale")]
        public int RetryDelayScale { get; set; }
    }
}
