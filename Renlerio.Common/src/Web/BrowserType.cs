using System;

namespace Renlerio.Common.Web
{
	/// <summary>
	/// Types of supported web browsers.
	/// </summary>
	[Flags]
	public enum BrowserType
	{
		/// <summary>
		/// Use no browser.
		/// </summary>
		None = 0,
		/// <summary>
		/// Use Internet Explorer, assume IE 6.0.
		/// </summary>
		IE = 0x0001,
		/// <summary>
		/// Use Internet Explorer 7.0.
		/// </summary>
		IE7 = 0x0002 + IE,
		/// <summary>
		/// Use Internet Explorer 8.0.
		/// </summary>
		IE8	= 0x0004 + IE,
		/// <summary>
		/// Use Internet Explorer 9.0.
		/// </summary>
		IE9	= 0x0008 + IE,
		/// <summary>
		/// Use Internet Explorer 10.0.
		/// </summary>
		IE10 = 0x0010 + IE,
		/// <summary>
		/// Use Internet Explorer 11.0.
		/// </summary>
		IE11 = 0x0020 + IE,
		/// <summary>
		/// Use Mozilla FireFox browser.
		/// </summary>
		FireFox = 0x0080,
		/// <summary>
		/// Use Google Chrome browser.
		/// </summary>
		Chrome = 0x0100,
		/// <summary>
		/// Use Safari browser.
		/// </summary>
		Safari = 0x0200,
		/// <summary>
		/// Use the CRM mobile client.
		/// </summary>
		CrmMobileClient = 0x0400,
		/// <summary>
		/// Use Microsoft Edge browser.
		/// </summary>
		Edge = 0x0800,
		/// <summary>
		/// Use Outlook Online.
		/// </summary>
		OutlookOnline = 0x1000,
		/// <summary>
		/// Browser compatibility is not supported.
		/// </summary>
		Unsupported = -1
	}

}
