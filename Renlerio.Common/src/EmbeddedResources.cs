/*
 * Reads resources from an assembly in two ways. An instance loads one ResourceSet for a culture
 * from a .resources base name and serves strings, images, byte arrays and icons by key. The static
 * methods open manifest resource streams by their full name. An instance owns its manager and set,
 * which are released by Dispose or by the finalizer.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using Renlerio.Common.Utility;

namespace Renlerio.Core.Utility
{
	public sealed class EmbeddedResources : IDisposable
	{
		private ResourceManager _mgr;
		private ResourceSet _res;
		private bool _disposed = false;

		public EmbeddedResources(string baseName) : this(baseName, Assembly.GetCallingAssembly(), CultureInfo.InvariantCulture) { }

		public EmbeddedResources(string baseName, Assembly assembly) : this(baseName, assembly, CultureInfo.InvariantCulture) { }

		public EmbeddedResources(string baseName, Assembly assembly, CultureInfo cultureInfo)
		{
			this._mgr = new ResourceManager(baseName, assembly);
			// Only the exact culture's set is taken (tryParents false). A missing set is only
			// logged and _res stays null, so any later key lookup throws NullReferenceException.
			this._res = this._mgr.GetResourceSet(cultureInfo, true, false);
			if (this._res == null)
			{
				Log.Write($"Unable to load the resource set from the assembly \"{assembly.FullName}\".");
			}
		}

		public void Dispose()
		{
			if (this._disposed) return;
			this._disposed = true;
			// The finalizer is suppressed because cleanup runs here; cleanUp nulls each field
			// after releasing it, so running it again does nothing.
			GC.SuppressFinalize(this);
			this.cleanUp();
		}

		~EmbeddedResources()
		{
			this.cleanUp();
		}

		private void cleanUp()
		{
			if (this._res != null)
			{
				this._res.Close();
				this._res = null;
			}
			if (this._mgr != null)
			{
				this._mgr.ReleaseAllResources();
				this._mgr = null;
			}
		}

		public static string GetString(string fullResourceName, Assembly assembly)
		{
			var stream = getResourceStream(assembly, fullResourceName);
			var sr = new StreamReader(stream);
			// StreamReader uses its default UTF-8 encoding with byte-order-mark detection.
			return sr.ReadToEnd();
		}

		public string String(string key) => this._res.GetString(key);

		public static Bitmap GetImage(string fullResourceName, Assembly assembly)
		{
			var stream = getResourceStream(assembly, fullResourceName);
			// The "as" cast yields null when the decoded image is not a Bitmap.
			return System.Drawing.Image.FromStream(stream) as Bitmap;
		}

		/// <summary>
		/// These direct casts throw InvalidCastException when the stored object has another type.
		/// </summary>
		public Bitmap Image(string key) => (Bitmap) this._res.GetObject(key);

		public byte[] Binary(string key) => (byte[])this._res.GetObject(key);

		public Icon Icon(string key) => (Icon) this._res.GetObject(key);

		private static Stream getResourceStream(Assembly asm, string resourceName)
		{
			try
			{
				var stream = asm.GetManifestResourceStream(resourceName);
				if (stream == null)
					throw new ArgumentNullException("Invalid resource name: " + resourceName);

				return stream;
			}
			catch (Exception ex)
			{
				string[] names = asm.GetManifestResourceNames();
				string msg = $"Unable to locate the following resource in {asm.FullName}\r\n{resourceName}\r\n\r\nExisting resources:\r\n{string.Join("\r\n", names)}";
				Log.WriteException(ex, msg);

				throw;
			}
		}
	}
}
