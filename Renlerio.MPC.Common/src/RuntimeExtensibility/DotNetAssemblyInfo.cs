#region using statements
using System;
using System.IO;
using System.Reflection;
using Renlerio.Core.Utility;
#endregion using statements

namespace Renlerio.MPC.Common.RuntimeExtensibility
{
	/// <summary>
	/// Wrapper around a formula-accessible .NET assembly entry.
	/// </summary>
	[Serializable]
	public sealed class DotNetAssemblyInfo
	{
		#region Constructor & destructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public DotNetAssemblyInfo() { }

		/// <summary>
		/// Loads the specified <paramref name="asm"/> assembly.
		/// </summary>
		/// <param name="asm">.NET assembly object.</param>
		/// <param name="sourcePath">Full path to the assembly on disk; or <c>null</c> to load from the assembly itself.</param>
		public DotNetAssemblyInfo(Assembly asm, string sourcePath)
		{
			AssemblyName asmName = asm.GetName();

			PublishSetId = 0;
			AssemblyId = Guid.Empty;
			Name = asmName.Name;
			SourcePath = sourcePath ?? asm.Location;
			FrameworkVersion = new Version(asm.ImageRuntimeVersion.Substring(1));
			Version = asmName.Version;
			Culture = asmName.CultureInfo.IsNeutralCulture || asmName.CultureInfo.Name == string.Empty || asmName.CultureInfo.ThreeLetterISOLanguageName == "ivl" ? "neutral" : asmName.CultureInfo.Name;
			// using the machine name is iffy, but fail back to it if the source path isn't a UNC
			Uri uri = new Uri(SourcePath);
			SourceMachine = (uri.IsUnc ? uri.Host : Environment.MachineName).ToUpper();
			byte[] tokenBytes = asmName.GetPublicKeyToken();
			if (null != tokenBytes)
			{
				string publicKeyToken = string.Empty;
				for (int i = 0; i < tokenBytes.Length; i++)
				{
					publicKeyToken += tokenBytes[i].ToString("x2");
				}
				PublicKeyToken = publicKeyToken;
			}
			if (SourcePath.Length > 0)
				Content = File.ReadAllBytes(SourcePath);
			CreatedOn = DateTime.Now;
			ModifiedOn = CreatedOn;
		}

		#endregion Constructor & destructor

		/// <summary>
		/// Gets the full name of the loaded assembly.
		/// </summary>
		/// <value>The full name of the loaded assembly.</value>
		public string FullName
		{
			get
			{
				return string.Format("{0}, Version={1}, Culture={2}, PublicKeyToken={3}",
					Name, Version, Culture, string.IsNullOrEmpty(PublicKeyToken) ? "null" : PublicKeyToken);
			}
		}

		/// <summary>Gets or sets the Calc Module PublishSet ID.</summary>
		public int PublishSetId { get; set; }

		/// <summary>Gets or sets the assembly <see cref="Guid"/> ID.</summary>
		public Guid AssemblyId { get; set; }

		/// <summary>Gets or sets the name of the loaded assembly.</summary>
		///<value>The name of the loaded assembly.</value>
		public string Name { get; set; }

		/// <summary>Gets or sets the path to the assembly used to load it (UNC path).</summary>
		///<value>The path to the assembly used to load it.</value>
		public string SourcePath { get; set; }

		/// <summary>
		/// Gets or sets the machine name of the assembly source, in case shared atcross the network.
		/// </summary>
		/// <value>The machine name of the assembly source.</value>
		public string SourceMachine { get; set; }

		/// <summary>Gets or sets the .NET framework version for the assembly.</summary>
		///<value>The framework version.</value>
		public Version FrameworkVersion { get; set; }

		/// <summary>Gets or sets the version of the loaded assembly.</summary>
		///<value>The version of the loaded assembly.</value>
		public Version Version { get; set; }

		/// <summary>Gets or sets the public token of the loaded assembly.</summary>
		/// <value>The public token of the loaded assembly.</value>
		public string PublicKeyToken { get; set; }

		/// <summary>Gets or sets the culture of the loaded assembly.</summary>
		/// <value>The culture of the loaded assembly.</value>
		public string Culture { get; set; }

		/// <summary>Gets or sets the assembly content as a byte array.</summary>
		/// <value>The bytes that make up the assembly.</value>
		public byte[] Content { get; set; }

		/// <summary>Gets or sets extended metadata for the assembly.</summary>
		/// <value>Extended metadata for the assembly (for future use).</value>
		public string Metadata { get; set; }

		/// <summary>
		/// Gets or sets <see cref="DotNetAssemblyType"/>.
		/// </summary>
		public DotNetAssemblyType AssemblyType { get; set; }

		/// <summary>
		/// Gets or sets the localized display value for the assembly type.
		/// </summary>
		public string AssemblyTypeDisplayValue
		{
			get { return AssemblyType.ToStringValue(); }
			set { AssemblyType = value.ToEnumValue(DotNetAssemblyType.Callable, false); }
		}

		/// <summary>
		/// Gets or sets the entry creation date.
		/// </summary>
		public DateTime CreatedOn { get; set; }

		/// <summary>
		/// Gets or sets the last saved on date.
		/// </summary>
		public DateTime ModifiedOn { get; set; }
	}
}
