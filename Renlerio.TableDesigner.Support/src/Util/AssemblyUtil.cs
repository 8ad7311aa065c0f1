/*
 * Turns reflection over the assembly held in PluginAssembly into serializable snapshots made of
 * strings and flags: types, methods, parameters, return types, fields and properties. Names sent
 * back by callers are resolved again through getType, which tries Type.GetType first and then the
 * plugin assembly. A RemoteMethodInfo returned earlier carries its type name, method name and
 * parameter type names, so later calls can find the same MethodInfo. The includeType and
 * includeMethod filters decide what GetTypes and GetMethodsForType expose. GetElementType and
 * GetTypeDisplayName are shared with the descriptor classes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Renlerio.MPC.Common.RuntimeExtensibility.Plugin;

namespace Renlerio.TableDesigner.Support.Util
{
	[Serializable]
	[DebuggerDisplay("{FullName}")]
	public sealed class RemoteAssembly : DotNetAssemblyAppDomainWorkerBase
	{
		public string FullName => PluginAssembly.FullName;
		public List<RemoteTypeInfo> GetTypes()
		{
			// The list is built at once. includeType scans each type's methods, so a type appears
			// only if it has at least one method that GetMethodsForType would list.
			return PluginAssembly.GetTypes().Where(includeType).Select(t => new RemoteTypeInfo(t)).ToList();
		}
		public List<RemoteMethodInfo> GetMethodsForType(string fullTypeName)
		{
			// If the type name does not resolve, the result is null rather than an empty list.
			// GetTypeFieldsAndProps returns an empty list in that case.
			Type type = getType(fullTypeName);
			return type?.GetMethods().Where(includeMethod).Select(m => new RemoteMethodInfo(type, m))
				.OrderBy(i => i.DisplaySignature).ToList();
		}
		/// <summary>
		/// paramTypes holds full type names. Every name must resolve through getType for the
		/// overload lookup in getMethod to work. The result is null when the type or method is not
		/// found.
		/// </summary>
		public RemoteMethodInfo GetMethodByTypeAndName(string methodFullTypeName, string methodName, string[] paramTypes)
		{
			MethodInfo method = null;
			Type type = getType(methodFullTypeName);
            if (type != null)
            {
			    method = getMethod(type, methodName, paramTypes);
            }
            return method == null ? null : new RemoteMethodInfo(type, method);
		}
		public List<RemoteParameterInfo> GetMethodParameters(RemoteMethodInfo remoteMethodInfo)
		{
			MethodInfo method = null;
			Type type = getType(remoteMethodInfo.FullTypeName);
            if (type != null)
            {
			    method = getMethod(type, remoteMethodInfo);
            }
            // The result is null, not an empty list, when the type or method cannot be found
            // again.
            return method?.GetParameters().Select(p => new RemoteParameterInfo(p)).ToList();
		}
		public RemoteTypeInfo GetMethodReturnType(RemoteMethodInfo remoteMethodInfo)
		{
			MethodInfo method = null;
			Type type = getType(remoteMethodInfo.FullTypeName);
            if (type != null)
            {
			    method = getMethod(type, remoteMethodInfo);
            }
            return method == null ? null : new RemoteTypeInfo(method.ReturnType);
		}
		/// <summary>
		/// Only collection-like types are unwrapped to their element type. For example, a
		/// List&lt;Customer&gt; return type gives Customer. Anything else, including null or an
		/// element type that cannot be found, is returned unchanged.
		/// </summary>
		public RemoteTypeInfo ResolveResultType(RemoteTypeInfo methodReturnType)
		{
			RemoteTypeInfo value = null;
			if (methodReturnType != null && methodReturnType.IsMultiple)
			{
				Type type = getType(methodReturnType.FullName);
				if (type != null)
				{
					Type elementType = GetElementType(type);
					if (elementType != null)
					{
						value = new RemoteTypeInfo(elementType);
					}
				}
			}
			return value ?? methodReturnType;
		}
		public List<RemoteMemberInfo> GetTypeFieldsAndProps(string fullTypeName)
		{
			Type type = getType(fullTypeName);
            if (type == null)
            {
                return new List<RemoteMemberInfo>();
            }

			// Fields come first, then properties, in the order reflection reports them.
			return getFields(type).Select(f => new RemoteFieldInfo(f)).Cast<RemoteMemberInfo>()
				.Concat(getProperties(type).Select(p => new RemotePropertyInfo(p))).ToList();
		}
		/// <summary>
		/// Any generic type gets the angle-bracket form, not only collections. For example, int[]
		/// gives "System.Int32[]", List&lt;string&gt; gives "List&lt;System.String&gt;" (the name
		/// "List`1" is cut at the backtick), and Nullable&lt;int&gt; gives
		/// "Nullable&lt;System.Int32&gt;".
		/// </summary>
		public static string GetTypeDisplayName(Type type)
		{
		    Type elementType = GetElementType(type);
		    if (elementType != null)
		    {
		        if (type.IsArray)
		        {
		            return elementType.FullName + "[]";
		        }
                    
		        int indexOfTick = type.Name.IndexOf('`');
		        return(indexOfTick >= 0 ? type.Name.Substring(0, indexOfTick) : type.Name) + "<" + elementType.FullName + ">";
		    }

		    return type.FullName;
		}
		private Type getType(string fullTypeName)
		{
			// Type.GetType with a name that is not assembly-qualified only searches the calling
			// assembly and mscorlib. Plugin types are therefore found by the fallback. The result
			// is null when neither lookup finds the name.
			return Type.GetType(fullTypeName) ?? PluginAssembly.GetType(fullTypeName);
		}
		
		internal static Type GetElementType(Type type)
		{
			// Non-generic types that are not arrays, such as ArrayList, return null. Callers treat
			// that as "no element type".
			Type elementType = null;
			if (type.IsArray)
			{
				elementType = type.GetElementType();
			}
			else if (type.IsGenericType)
			{
				// Uses the IEnumerable<> argument when it is closed (no ContainsGenericParameters);
				// otherwise falls back to the type's first generic argument, so Dictionary<K,V>
				// gives the key-value pair.
				Type genericTypeInterface = type.GetInterfaces()
					.FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));

				elementType = genericTypeInterface != null && !genericTypeInterface.ContainsGenericParameters
					? genericTypeInterface.GetGenericArguments()[0]: type.GetGenericArguments()[0];
			}

			return elementType;
		}

		/// <summary>
		/// Each parameter name is resolved separately, so the overload is matched on exact
		/// parameter types.
		/// </summary>
		private MethodInfo getMethod(Type methodType, string methodName, IEnumerable<string> methodFullParamTypeNames)
		{
			Type[] paramTypes = methodFullParamTypeNames.Select(getType).ToArray();
			return methodType.GetMethod(methodName, paramTypes);
		}
		private MethodInfo getMethod(Type methodType, RemoteMethodInfo remoteMethodInfo)
		{
			Type[] paramTypes = remoteMethodInfo.ParameterFullTypeNames.Select(getType).ToArray();
			return methodType.GetMethod(remoteMethodInfo.Name, paramTypes);
		}

		private IEnumerable<FieldInfo> getFields(Type type)
		{
			// GetFields() already limits the result to public fields, both instance and static.
			return type.GetFields().Where(f => f.IsPublic);
		}
		private IEnumerable<PropertyInfo> getProperties(Type type)
		{
			// The getter must be public. Properties with only a setter, or with a non-public
			// getter, are skipped.
			return type.GetProperties().Where(p => p.CanRead && p.GetGetMethod(false) != null);
		}

		private bool includeType(Type type)
		{
			// Type.IsPublic is false for nested types, so nested public classes are never listed.
			// Structs and interfaces fail IsClass.
			return type.IsClass && type.IsPublic && type.GetMethods().Any(includeMethod);
		}
		private bool includeMethod(MethodInfo method)
		{
			// Inherited Object methods are tested too: ToString() and GetType() pass, while
			// Equals(object) fails the parameter check. Property accessors and operators are
			// excluded by IsSpecialName.
			return method.IsPublic && !method.IsConstructor && !method.IsSpecialName && !method.IsGenericMethod
				&& method.ReturnType != typeof (void)
				&& method.GetParameters().All(p => isAllowedInputType(p.ParameterType));
		}
		private bool isAllowedInputType(Type type)
		{
			// IsPrimitive covers bool, char, the integer and floating-point types, and
			// IntPtr/UIntPtr. decimal and string are not primitive, so they are checked by name.
			// Nullable and other reference types are rejected.
			return type.IsPrimitive || type.IsEnum || type == typeof (decimal) || type == typeof (string);
		}
		
	}

	/// <summary>
	/// This is the token that GetMethodParameters and GetMethodReturnType use to find the method
	/// again. Name, FullTypeName and ParameterFullTypeNames must match what reflection reports.
	/// </summary>
	[Serializable]
	[DebuggerDisplay("{Name}")]
	public sealed class RemoteMethodInfo
	{
		public RemoteTypeInfo Type { get; }
		public RemoteTypeInfo ReturnType { get; }
		public string Name { get; }
		public string FullTypeName { get; }
		public string DisplaySignature { get; }
		public List<string> ParameterFullTypeNames { get; }
		
		public RemoteMethodInfo(Type methodType, MethodInfo method)
		{
			Type = new RemoteTypeInfo(methodType);
			ReturnType = new RemoteTypeInfo(method.ReturnType);
			Name = method.Name;
			FullTypeName = methodType.FullName;
			DisplaySignature = method.GetDisplaySignature();
			ParameterFullTypeNames = method.GetParameters().Select(p => p.ParameterType.FullName).ToList();
		}
	}
	[Serializable]
	[DebuggerDisplay("{FullName}")]
	public sealed class RemoteTypeInfo
	{
		public string Name { get; }
		public string FullName { get; }
		public string Namespace { get; }
		public string DisplayName { get; }
		public bool IsStatic { get; }
		public bool HasDefaultConstructor { get; }
		public bool IsMultiple { get; }
		public bool IsVoid { get; }
		public RemoteTypeInfo InnerType { get; }
		/// <summary>
		/// Building a RemoteTypeInfo recurses through InnerType. For example,
		/// List&lt;List&lt;int&gt;&gt; gives an InnerType of List&lt;int&gt;, whose InnerType is
		/// Int32.
		/// </summary>
		public RemoteTypeInfo(Type type)
		{
			Name = type.Name;
			FullName = type.FullName;
			Namespace = type.Namespace;
			DisplayName = RemoteAssembly.GetTypeDisplayName(type);
			// Static classes compile to types that are both abstract and sealed, so this flag is
			// true only for those.
			IsStatic = type.IsAbstract && type.IsSealed;
			HasDefaultConstructor = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance).Any(c => !c.GetParameters().Any());
			// string is excluded even though it implements IEnumerable, so text is never treated
			// as a collection of characters.
			IsMultiple = type != typeof(string) && (type.IsArray || typeof(System.Collections.IEnumerable).IsAssignableFrom(type));
			IsVoid = type == typeof(void);
		    if (IsMultiple)
		    {
		        Type innerType = RemoteAssembly.GetElementType(type);
		        if (innerType != null)
		        {
		            InnerType = new RemoteTypeInfo(innerType);
		        }
		    }
		}
	}
	[Serializable]
	[DebuggerDisplay("{Name}")]
	public sealed class RemoteParameterInfo
	{
		public string Name { get; }
		public string TypeName { get; }
		public string FullTypeName { get; }
		public RemoteParameterInfo(ParameterInfo parameterInfo)
		{
			Name = parameterInfo.Name;
			TypeName = parameterInfo.ParameterType.Name;
			FullTypeName = parameterInfo.ParameterType.FullName;
		}
	}

    /// <summary>
    /// This is the common shape for field and property descriptors. MemberType is the only thing
    /// that tells the two apart once they are in one list.
    /// </summary>
    [Serializable]
	[DebuggerDisplay("{Name} {MemberType}")]
    public abstract class RemoteMemberInfo
    {
	    public string Name { get; }
	    public RemoteMemberType MemberType { get; }
	    public string FullTypeName { get; }
		public string DisplayTypeName { get; }
	    protected RemoteMemberInfo(string name, Type type, RemoteMemberType memberType)
	    {
		    Name = name;
		    MemberType = memberType;
		    FullTypeName = type.FullName;
			DisplayTypeName = RemoteAssembly.GetTypeDisplayName(type);
	    }
    }
	[Serializable]
	[DebuggerDisplay("{Name}")]
	public sealed class RemoteFieldInfo : RemoteMemberInfo
	{
		public RemoteFieldInfo(FieldInfo field) : base(field.Name, field.FieldType, RemoteMemberType.Field)
		{ }
	}
	[Serializable]
	[DebuggerDisplay("{Name}")]
	public sealed class RemotePropertyInfo : RemoteMemberInfo
	{
		public RemotePropertyInfo(PropertyInfo property) : base(property.Name, property.PropertyType, RemoteMemberType.Property)
		{ }
	}

	public static class Extensions
	{
		/// <summary>
		/// The signature uses short parameter type names (Type.Name, not FullName). Overloads that
		/// differ only by the namespace of a parameter type therefore get the same text.
		/// </summary>
		public static string GetDisplaySignature(this MethodInfo method)
		{
			var paramTypeNames = method.GetParameters().Select(p => p.ParameterType.Name);
			return string.Format("{0}({1})", method.Name, Renlerio.Core.Utility.DelimitedString.Build(paramTypeNames));
		}
	}
}
