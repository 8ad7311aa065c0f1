/*
 * Reads the seriesCache configuration section by hand through IXmlSerializable and exposes it via
 * static properties. ReadXml collects the cache flag, the cache type, the keep-alive settings and
 * the raw cacheXml fragment. CacheLookup parses that fragment into a SeriesCacheInfoLookup on
 * first access. ImplProvider fetches the section once, and Instance falls back to a new default
 * Impl when the section is absent.
 */
using System;
using System.Net;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.Linq;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.Common.Configuration
{
	/// <summary>
	/// Static facade over the "Renlerio/seriesCache" section, read by the custom ReadXml below.
	/// </summary>
	public sealed class SeriesCacheSettings
	{
		#region Constructor

		private SeriesCacheSettings()
		{
		}

		#endregion

		#region Private Read-only Implementation

		private sealed class Handler : ConfigSectionHandlerBase
		{
			protected override Type DeserializedType
			{
				get { return typeof(Impl); }
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// How a model is warmed when the cache is preloaded.
		/// </summary>
		public enum SeriesCacheType
		{
			Category,
			ConfigVsrManager
		}

		public static SeriesCacheType CacheType
		{
			get { return Impl.Instance.CacheType; }
		}

		public static bool IsCacheDisabled
		{
			get { return Impl.Instance.IsCacheDisabled; }
		}

		public static SeriesCacheInfoLookup CacheLookup
		{
			get { return Impl.Instance.CacheLookup; }
		}

		public static string CacheXml
		{
			get { return IsCacheDisabled ? Impl.Instance.CacheXml : null; }
		}

		public static int KeepAliveInterval
		{
			get { return Impl.Instance.KeepAliveInterval; }
		}

		public static string KeepAliveUrl
		{
			get { return Impl.Instance.KeepAliveUrl; }
		}

		public static bool IsKeepAliveEnabled
		{
			// Needs both a positive interval and a non-empty URL, so an interval of 0 turns
			// keep-alive off.
			get { return KeepAliveInterval > 0 && !string.IsNullOrEmpty(KeepAliveUrl); }
		}

		public static bool HasKeepAliveCredentials
		{
			get { return (!string.IsNullOrEmpty(Impl.Instance.KeepAliveUserName)); }
		}

		public static NetworkCredential GetKeepAliveCredentials()
		{
			// When a user name is configured, explicit credentials are built from it; otherwise
			// the process's default network credentials are used.
			return HasKeepAliveCredentials
				? new NetworkCredential(Impl.Instance.KeepAliveUserName, Impl.Instance.KeepAlivePassword, Impl.Instance.KeepAliveDomain)
				: CredentialCache.DefaultNetworkCredentials;
		}

		#endregion

		#region Nested type: Impl

		[XmlRoot("seriesCache")]
		public sealed class Impl : IXmlSerializable
		{
			private SeriesCacheInfoLookup _cacheLookup;

			#region Private Read-only Member Declarations

			internal static Impl Instance
			{
				// When the section is absent, a new Impl is created on each access, so its
				// CacheLookup is rebuilt each time.
				get { return (ImplProvider.Instance ?? new Impl()); }
			}

			#endregion

			#region Constructor

			public Impl()
			{
			}

			#endregion

			#region Public Properties

			public SeriesCacheInfoLookup CacheLookup
			{
				get
				{
					// Parsed once and cached on this instance. ParseCacheXml returns null for
					// blank XML, disabled caching or a version other than 2.0, and a lookup
					// holding only a global entry is built instead. IsCacheDisabled is read after
					// parsing, so an obsolete version marks that global entry disabled.
					if (_cacheLookup == null)
					{
						_cacheLookup = ParseCacheXml(CacheXml);
						if (_cacheLookup == null)
						{
							_cacheLookup = new SeriesCacheInfoLookup(
								new SeriesCacheInfo(SeriesIdentifier.Unspecified, false, IsCacheDisabled,
									false, SeriesCacheInfoLookup.DefaultInitialCacheSize));
						}
					}

					return _cacheLookup;
				}
			}

			public bool IsCacheDisabled { get; private set; }
			public SeriesCacheType CacheType { get; set; }
			public string CacheXml { get;  set; }

			public int KeepAliveInterval { get; set; }
			public string KeepAliveUrl { get; set; }

			public string KeepAliveUserName { get; set; }
			public string KeepAlivePassword { get; set; }
			public string KeepAliveDomain { get; set; }
			#endregion

			#region IXmlSerializable Members

			void IXmlSerializable.WriteXml(XmlWriter writer)
			{
			}

			XmlSchema IXmlSerializable.GetSchema()
			{
				return null;
			}

			void IXmlSerializable.ReadXml(XmlReader reader)
			{
				bool forceRead = false;
				// ReadInnerXml already moves the reader past the cacheXml element. forceRead
				// therefore handles the current node without calling Read again, which would skip
				// the node after cacheXml.
				while (forceRead || reader.Read())
				{
					forceRead = false;
					string name = reader.Name;

					// Empty elements such as <disableCache/> are skipped and keep their defaults.
					if (XmlNodeType.Element == reader.NodeType && !reader.IsEmptyElement)
					{
						if ("cacheXml" == name)
						{
							CacheXml = reader.ReadInnerXml();
							forceRead = true;
						}
						else
						{
							// Moves to the next node, normally the element's text. A bad bool,
							// enum or int value throws, and the handler base then logs the error
							// and returns a default Impl.
							reader.Read();
							string value = reader.Value;
							if ("disableCache" == name)
								IsCacheDisabled = bool.Parse(value);
							else if ("cacheType" == name)
								CacheType = (SeriesCacheType)Enum.Parse(typeof(SeriesCacheType), value, true);
							else if ("keepAliveInterval" == name)
								KeepAliveInterval = int.Parse(value);
							else if ("keepAliveUrl" == name)
								KeepAliveUrl = value;
              else if ("keepAliveUserName" == name)
                KeepAliveUserName = value;
              else if ("keepAlivePassword" == name)
                KeepAlivePassword = StringEncryptor.Decrypt(value);
              else if ("keepAliveDomain" == name)
                KeepAliveDomain = value;
            }
					}
				}
			}

			#endregion

			#region Private Member Methods

			private SeriesCacheInfoLookup ParseCacheXml(string src)
			{
				SeriesCacheInfoLookup scil = null;

				// Nothing is parsed when the fragment is blank or caching is already disabled; the
				// result is then null.
				if (!String.IsNullOrWhiteSpace(src) && !IsCacheDisabled)
				{
					XElement element = XElement.Parse(src);
          
					// A missing version attribute counts as 1.0, so only fragments marked 2.0 are
					// used.
					var version = (string)element.Attr<string>("version", "1.0");
					if (version == "2.0")
					{
						var globalPreload = (bool)element.Attr<bool>("preload", SeriesCacheInfoLookup.DefaultCachePreload);
						var globalDisable = (bool)element.Attr<bool>("disabled", SeriesCacheInfoLookup.DefaultCacheDisabled);
						var globalAutoFill = (bool)element.Attr<bool>("autoFill", SeriesCacheInfoLookup.DefaultAutoFillCache);
						var globalSize = (int)element.Attr<int>("size", SeriesCacheInfoLookup.DefaultInitialCacheSize);

						// The global entry takes IsCacheDisabled rather than the disabled
						// attribute. That attribute only serves as the default for each series.
						scil = new SeriesCacheInfoLookup(new SeriesCacheInfo(SeriesIdentifier.Unspecified, globalPreload, IsCacheDisabled, globalAutoFill, globalSize));
						foreach (var publishSetElement in element.Elements("publishSet"))
						{
							var publishSetId = new PublishSetIdentifier(0, (Guid)publishSetElement.Attr<Guid>("guid"), "PRECACHE");
							foreach (var seriesElement in publishSetElement.Elements("series"))
							{
								var seriesId = new SeriesIdentifier(publishSetId, (string) seriesElement.Attribute("id"));
								SeriesCacheInfo sci;

								var preload = (bool)seriesElement.Attr<bool>("preload", globalPreload);
								var disable = (bool)seriesElement.Attr<bool>("disabled", globalDisable);
								// A disabled series is stored with preload and autoFill off and
								// size 0, but its model entries are still read below.
								if (disable)
								{
									sci = new SeriesCacheInfo(seriesId, false, true, false, 0);
									scil.Add(sci);
								}
								else
								{
									var autoFill = (bool)seriesElement.Attr<bool>("autoFill", globalAutoFill);
									var size = (int)seriesElement.Attr<int>("size", globalSize);
									sci = new SeriesCacheInfo(seriesId, preload, false, autoFill, size);
									scil.Add(sci);
								}

								foreach (var modelPriceListElement in seriesElement.Elements("modelPriceList"))
								{
									var modelId = (string) modelPriceListElement.Attribute("modelId");
									int priceListId;
									// Model entries whose priceListId does not parse as an integer
									// are skipped without a warning.
									if (Int32.TryParse((string) modelPriceListElement.Attribute("priceListId"), out priceListId))
									{
										var modId = new ModelIdentifier(seriesId, modelId);
										// Defaults to the series' preload attribute value, even
										// for a disabled series whose entry stores false. For
										// example, a disabled series with preload="true" gives its
										// models preload true unless a model sets its own value.
										var modelPreload = (bool)modelPriceListElement.Attr<bool>("preload", preload);

										var mci = new ModelCacheInfo(modId, priceListId, modelPreload);
										sci.AddModel(mci);
									}
								}
							}
						}
					}
					else
					{
						Log.WriteWarning(
							"Current Series Cache settings are obsolete and need to be upgraded; cache settings will be ignored and series caching will be disabled.");
						// From here on IsCacheDisabled reports true, even if the disableCache
						// element enabled caching.
						IsCacheDisabled = true;
					}
				}

				return scil;
			}

			#endregion

			#region Private Implementation

			private class ImplProvider
			{
				#region Private Read-only Member Declaration

				internal static readonly Impl Instance;

				#endregion

				#region Constructor

				static ImplProvider()
				{
					// Runs once per AppDomain, on first use. A null section or one of a different
					// type leaves Instance null.
					Instance = System.Configuration.ConfigurationManager.GetSection("Renlerio/seriesCache") as Impl;
				}

				#endregion
			}

			#endregion
		}

		#endregion
	}
}
