/*
 * Extension methods that read attributes from types, methods, parameters and assemblies, and find
 * methods by name and parameter signature. The exhaustive variants rest on EnumerateAttributes,
 * which visits interfaces, then the base chain, then the type itself, so the type's own attributes
 * come last. The other attribute methods pass allowInherited straight to GetCustomAttributes.
 * GetGenericMethod matches signatures through HasGenericParameters, and AllMethods gathers
 * interface methods through AllInterfaces.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#endregion

namespace Peldevio.Infrastructure
{
	/// <remarks>
	/// The methods <see cref="TypeExtensions.GetFirstAttributeExhaustive{T}"/>,
	/// <see cref="TypeExtensions.GetAttributesExhaustive{T}"/> and 
	/// <see cref="TypeExtensions.IsDefinedOrInherited"/> are due to limitations of the .NET framework
	/// that assumes that any class <b>CInherit</b> which inherits from <b>Inherit</b> should be marked as follows
	/// <code>
	/// [Inherit(ParameterArgument)]
	/// public class CInherit
	/// {
	///
	/// }
	/// </code>
	/// However this is impractical, especially when <b>CInherit</b> isn't your class.
	/// </remarks>
	public static class TypeExtensions
	{
		/// <summary>
		/// Lazily yields attributes read with inherit false from every interface, every base type
		/// and the type itself. Because each base recurses again and GetInterfaces already includes
		/// inherited interfaces, the same attribute can appear more than once.
		/// </summary>
		public static IEnumerable<Attribute> EnumerateAttributes(this Type type)
		{
			foreach (var @interface in type.GetInterfaces())
			{
				foreach (var a in @interface.EnumerateAttributes())
				{
					yield return a;
				}
			}

			// The recursion stops at Object and at types with no base, such as interfaces.
			if ( (type.BaseType != null) && (type.BaseType != typeof (Object)) )
			{
				foreach (var a in type.BaseType.EnumerateAttributes())
				{
					yield return a;
				}
			}

			foreach (var a in type.GetCustomAttributes(inherit: false).OfType<Attribute>())
			{
				yield return a;
			}
		}

		public static Boolean IsDefinedOrInherited(this Type type, Type attributeType)
		{
			// Compares exact attribute types, so an attribute deriving from attributeType does not
			// count, unlike the OfType filtering in the Get methods.
			return type.EnumerateAttributes().Select(a => a.GetType()).Contains(attributeType);
		}

		/// <summary>
		/// First throws InvalidOperationException when no attribute of type T is found; every
		/// GetFirstAttribute overload behaves the same way.
		/// </summary>
		public static T GetFirstAttribute<T>(this Type type, Boolean allowInherited = false) where T : Attribute
		{
			return type.GetCustomAttributes(allowInherited).OfType<T>().First();
		}

		public static T GetFirstAttributeExhaustive<T>(this Type type) where T : Attribute
		{
			return type.EnumerateAttributes().OfType<T>().First();
		}

		public static T GetFirstAttribute<T>(this MethodBase method, Boolean allowInherited = false) where T : Attribute
		{
			return method.GetCustomAttributes(allowInherited).OfType<T>().First();
		}

		public static T GetFirstAttribute<T>(this ParameterInfo parameter, Boolean allowInherited = false) where T : Attribute
		{
			return parameter.GetCustomAttributes(allowInherited).OfType<T>().First();
		}
		public static T GetFirstAttribute<T>(this Assembly assembly, Boolean allowInherited = false) where T : Attribute
		{
			return assembly.GetCustomAttributes(allowInherited).OfType<T>().First();
		}

		public static IEnumerable<T> GetAttributes<T>(this Type type, Boolean allowInherited = false) where T : Attribute
		{
			return type.GetCustomAttributes(allowInherited).OfType<T>();
		}

		public static IEnumerable<T> GetAttributesExhaustive<T>(this Type type) where T : Attribute
		{
			return type.EnumerateAttributes().OfType<T>();
		}

		public static IEnumerable<T> GetAttributes<T>(this MethodBase method, Boolean allowInherited = false) where T : Attribute
		{
			return method.GetCustomAttributes(allowInherited).OfType<T>();
		}

		public static IEnumerable<T> GetAttributes<T>(this ParameterInfo parameter, Boolean allowInherited = false) where T : Attribute
		{
			return parameter.GetCustomAttributes(allowInherited).OfType<T>();
		}

		public static IEnumerable<T> GetAttributes<T>(this Assembly assembly, Boolean allowInherited = false) where T : Attribute
		{
			return assembly.GetCustomAttributes(allowInherited).OfType<T>();
		}

		/// <summary>
		/// Searches only public methods and returns null when no overload named methodName has
		/// matching parameters.
		/// </summary>
		public static MethodInfo GetGenericMethod(this Type type, String methodName, params Type[] parameterTypes)
		{
			return type.GetMethods().Where(method => method.Name == methodName)
				.FirstOrDefault(method => HasGenericParameters(method, parameterTypes));
		}

		public static Boolean HasGenericParameters(this MethodInfo method, params Type[] parameterTypes)
		{
			var types = method.GetParameters().Select(parameter => parameter.ParameterType).ToArray();

			// A count mismatch rejects the method before any types are compared.
			if (types.Length != parameterTypes.Length) return false;

			// Types are compared by their ToString text, so an open generic parameter such as T
			// matches any other parameter printed as T.
			return !types.Where((t, i) => t.ToString() != parameterTypes[i].ToString()).Any();
		}

		public static IEnumerable<Type> AllInterfaces(this Type type)
		{
			foreach (var t in type.GetInterfaces())
			{
				yield return t;

				foreach (var t2 in t.AllInterfaces())
				{
					yield return t2;
				}
			}
		}

		/// <summary>
		/// Interfaces come first and the type last; GetMethods on a type does not return the
		/// members declared on its interfaces, which is why they are walked separately.
		/// </summary>
		public static IEnumerable<MethodInfo> AllMethods(this Type type)
		{
			var types = type.AllInterfaces().Concat(new[] { type });

			return types.SelectMany(t => t.GetMethods());
		}
	}
}
