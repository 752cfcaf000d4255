using System;
using System.Linq;
using System.Reflection;

namespace PuzzleCore
{
	public static class ReflectionUtil
	{
		/// <summary>
		/// The values of the type's public constants, in declaration order.
		/// </summary>
		public static object[] GetConstantsValues(Type type)
		{
			return type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
				.Where(f => f.IsLiteral && !f.IsInitOnly)
				.Select(f => f.GetRawConstantValue())
				.ToArray();
		}
	}
}
