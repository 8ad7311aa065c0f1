/*
 * Finds custom function types in configured assembly files, builds one definition per type, and
 * creates new instances from those definitions on each GetFunctions enumeration. The definitions
 * are kept in a static field after the first load. Each library is loaded only when
 * UseCustomFunctions is set, through the PrivateAppDomain base, and only public types deriving
 * from CustomFunctionBase without the ignore attribute are kept. Each definition picks either a
 * parameterless public constructor or one taking a cache. Cache-taking instances created in one
 * enumeration share a single new cache.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web;
using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
	internal sealed class CustomFunctionLoader : PrivateAppDomain
	{
		private static CustomFunctionDefnCollection _functions;

		/// <summary>
		/// This is a lazy iterator, so nothing loads until enumeration starts, and every
		/// enumeration creates fresh instances.
		/// </summary>
		public static IEnumerable<CustomFunctionBase> GetFunctions()
		{
			if(null == _functions)
				_functions = loadFunctionDefns();

			// A cache is created only when some definition takes one, so a cache-taking
			// constructor never receives null here.
			CustomFunctionCache cache = _functions.HasPrivateFunctions ? new CustomFunctionCache() : null;

			foreach(CustomFunctionDefn defn in _functions)
				yield return defn.CreateInstance(cache);
		}

		private static CustomFunctionDefnCollection loadFunctionDefns()
		{
			// Starting with an empty collection means a disabled setting, no types found, or an
			// exception still returns a non-null result. That result is then cached, so loading is
			// not attempted again.
			var functions = new CustomFunctionDefnCollection(Type.EmptyTypes);

			try
			{
				if(WebConfiguratorSettings.UseCustomFunctions)
				{
					string[] customFunctionLibs = WebConfiguratorSettings.CustomFunctionLibs;

					if(customFunctionLibs.Length == 0)
					{
						// Falls back to a single default library name and logs it as an error.
						customFunctionLibs = new[] { "Renlerio.MPC.Common.CustomFunctions.dll" };

						Log.WriteError("UseCustomFunctions is true but no CustomFunctionLibs are specified.  Attempting to load: " + String.Join(", ", customFunctionLibs));
					}

					using(var cfl = new CustomFunctionLoader())
					{
						var allTypes = new List<Type>();

						foreach(String customFunctionLib in customFunctionLibs)
						{
							string customFunctions = customFunctionLib.Trim();
							// A null result means the file was missing or could not be read, and
							// that library is skipped.
							List<Type> funcs = cfl.getFunctionDefnList(customFunctions);

							if(null != funcs)
								allTypes.AddRange(funcs);
						}

						if(allTypes.Count > 0) functions = new CustomFunctionDefnCollection(allTypes);
					}
				}
			}
			catch(Exception ex)
			{
				// An exception thrown while scanning types or building definitions, such as a
				// rejected constructor, discards every type gathered so far.
				Log.WriteException(ex, "An error occurred initializing the CustomFunctionLoaderProvider");
			}

			return functions;
		}

		private List<Type> getFunctionDefnList(string dllFile)
		{
			HttpContext context = HttpContext.Current;

			// Without an HttpContext the path is relative to the entry assembly's folder;
			// otherwise "Foo.dll" resolves to the application's bin\Foo.dll.
			string customFunctionFilePath = context == null
				? Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), dllFile)
				: Path.Combine(context.Request.PhysicalApplicationPath, "bin\\" + dllFile);

			if(File.Exists(customFunctionFilePath))
			{
				Assembly customFunctionAssembly;

				try
				{
					customFunctionAssembly = LoadAssemblyFromFile(customFunctionFilePath);
				}
				catch(FileNotFoundException fnfEx)
				{
					Log.WriteException(fnfEx);
					return null;
				}
				catch(IOException ioEx)
				{
					Log.WriteException(ioEx);
					return null;
				}

				var types = customFunctionAssembly.GetTypes();
				var funcDefs = new List<Type>();

				foreach(Type type in types)
				{
					// IsSubclassOf accepts indirect derivation but excludes CustomFunctionBase
					// itself.
					if(type.IsPublic && type.IsSubclassOf(typeof(CustomFunctionBase)))
					{
						// Because inherit is true, an attribute on a base class can also exclude
						// its subclasses.
						var attrs = type.GetCustomAttributes(typeof(IgnoreCustomFunctionAttribute), true);
						if(attrs.Length == 0)
						{
							funcDefs.Add(type);
						}
					}
				}

				return funcDefs;
			}
			Log.WriteWarning($"Unable to locate custom function library.\r\n{customFunctionFilePath}");
			return null;
		}
	}

	internal class CustomFunctionDefnCollection : ReadOnlyCollectionBase
	{
		internal bool HasPrivateFunctions { get; } = false;

		internal CustomFunctionDefnCollection(IEnumerable<Type> typeDefns)
		{
			foreach(var type in typeDefns)
			{
				var customFunctionDefn = new CustomFunctionDefn(type);
				if(customFunctionDefn.IsPrivateFunction)
				{
					HasPrivateFunctions = true;
				}
				InnerList.Add(customFunctionDefn);
			}
		}
	}

	internal sealed class CustomFunctionDefn
	{
		private readonly ConstructorInfo _ctor;
		private readonly bool _usesCache;

		public CustomFunctionDefn(Type type)
		{
			_ctor = getConstructor(type, out _usesCache);
		}

		/// <summary>
		/// Only public constructors with zero or one parameter are considered, one-parameter first.
		/// For example, with ctor(ICustomFunctionCache) and ctor() both present, the cache
		/// constructor wins and usesCache is true. A one-parameter constructor of a non-cache type
		/// is skipped. If nothing qualifies, the result is null and CreateInstance reports it.
		/// </summary>
		private static ConstructorInfo getConstructor(Type type, out bool usesCache)
		{
			ConstructorInfo defaultCtor = null;
			usesCache = false;

			foreach(var info in type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
				.Select(c => new {ctor = c, parameters = c.GetParameters()})
				.Where(info => info.parameters.Length <= 1)
				.OrderByDescending(info => info.parameters.Length))
			{
				if(info.parameters.Length == 0)
				{
					defaultCtor = info.ctor;
					break;
				}

				var cachingInfoType = typeof(ICustomFunctionCache);
				var pInfoTYpe = info.parameters[0].ParameterType;
				if(cachingInfoType.IsAssignableFrom(pInfoTYpe))
				{
					// A parameter of any other type implementing ICustomFunctionCache is rejected,
					// and that rejection aborts the whole load.
					if(cachingInfoType != pInfoTYpe && typeof(CustomFunctionCache) != pInfoTYpe)
					{
						throw new Exception("Custom function constructor found that accepts caching, but type is invalid.  Must be declared as ICustomFunctionCache or CustomFunctionCache.");
					}

					usesCache = true;
					defaultCtor = info.ctor;
					break;
				}
			}

			return defaultCtor;
		}

		public bool IsPrivateFunction => _usesCache;

		public CustomFunctionBase CreateInstance(ICustomFunctionCache cache)
		{
			if(null == _ctor)
			{
				throw new Exception("Custom function constructor not found; expected public .ctor() or public .ctor(ICustomFunctionCache).");
			}

			var customFunction = !_usesCache
				? _ctor.Invoke(null) as CustomFunctionBase
				: _ctor.Invoke(new object[] { cache }) as CustomFunctionBase;

			if(null == customFunction)
			{
				throw new Exception("Unable to create instance of custom function: " + (_ctor.DeclaringType?.FullName ?? "NULL Type"));
			}
			return customFunction;
		}
	}
}
