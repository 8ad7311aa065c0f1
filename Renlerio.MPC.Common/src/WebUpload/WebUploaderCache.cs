using System;

namespace Renlerio.MPC.Common.WebUpload
{
	/// <summary>
	/// The upload result a user's session keeps between the Web Uploader's check and the import
	/// into the configuration (see UserState.GetWebUploaderCache).
	/// </summary>
	public sealed class WebUploaderCache : IDisposable
	{
		public WebUploaderCacheState State { get; private set; } = new WebUploaderCacheState();

		/// <summary>Drops the cached category, properties and options.</summary>
		public void Dispose()
		{
			State = null;
		}
	}
}
