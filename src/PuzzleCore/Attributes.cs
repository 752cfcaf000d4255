using System;
using System.Collections.Generic;
using System.Linq;

namespace PuzzleCore
{
	/// <summary>
	/// The Injector also registers an instance of the marked class under these types.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public class RegisterAsAttribute : Attribute
	{
		public readonly Type[] types;

		public RegisterAsAttribute(params Type[] types)
		{
			this.types = types;
		}

		public static IEnumerable<Type> TypesOf(Type type)
		{
			return type.GetCustomAttributes(typeof(RegisterAsAttribute), false).Cast<RegisterAsAttribute>().SelectMany(a => a.types);
		}
	}

	/// <summary>
	/// The features a feature works only beside; Injector.AssertFeaturesRequirements checks them.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RequiresFeaturesAttribute : Attribute
	{
		public readonly Type[] features;

		public RequiresFeaturesAttribute(params Type[] features)
		{
			this.features = features;
		}

		public static IEnumerable<Type> TypesOf(Type type)
		{
			return type.GetCustomAttributes(typeof(RequiresFeaturesAttribute), true).Cast<RequiresFeaturesAttribute>().SelectMany(a => a.features);
		}
	}

	/// <summary>
	/// Orders the handlers of one event among features: a lower value runs earlier, unmarked
	/// handlers count as 0.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class PriorityAttribute : Attribute
	{
		public readonly int priority;

		public PriorityAttribute(int priority)
		{
			this.priority = priority;
		}

		public static int Of(System.Reflection.MethodInfo method)
		{
			var attribute = (PriorityAttribute)GetCustomAttribute(method, typeof(PriorityAttribute));
			return attribute == null ? 0 : attribute.priority;
		}
	}

	/// <summary>
	/// The value an event handler stands for when no feature handles the event.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class DefaultAttribute : Attribute
	{
		public readonly object value;

		public DefaultAttribute(object value)
		{
			this.value = value;
		}
	}

	/// <summary>
	/// An instance of the marked class outlives Injector.ClearAll.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class GlobalAttribute : Attribute
	{
		public static bool IsGlobal(Type type)
		{
			return type.IsDefined(typeof(GlobalAttribute), true);
		}
	}
}
