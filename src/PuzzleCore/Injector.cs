using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace PuzzleCore
{
	/// <summary>
	/// The engine's one registry: instances by type. Asking for a concrete class that is not
	/// registered creates it (one instance, injected, kept); Views register themselves when they
	/// wake. Interfaces and Unity objects are never created here: the registered instance that
	/// fits is returned, else null.
	/// </summary>
	public static class Injector
	{
		private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

		// Every distinct instance in the order it was registered.
		private static readonly List<object> ordered = new List<object>();

		private static readonly Dictionary<Type, Type> bindings = new Dictionary<Type, Type>();

		public static T Get<T>()
		{
			return (T)Get(typeof(T));
		}

		public static object Get(Type type)
		{
			object instance;
			if (instances.TryGetValue(type, out instance))
			{
				return instance;
			}
			Type bound;
			if (bindings.TryGetValue(type, out bound))
			{
				return Create(bound);
			}
			if (type.IsInterface || type.IsAbstract || typeof(UnityEngine.Object).IsAssignableFrom(type))
			{
				return ordered.FirstOrDefault(type.IsInstanceOfType);
			}
			return Create(type);
		}

		public static bool Has<T>()
		{
			return Has(typeof(T));
		}

		public static bool Has(Type type)
		{
			return instances.ContainsKey(type);
		}

		/// <summary>
		/// Registers the instance under T, under its own class and under its [RegisterAs] types.
		/// </summary>
		public static void Set<T>(T instance)
		{
			Set(typeof(T), instance);
		}

		public static void Set(Type type, object instance)
		{
			Register(type, instance);
			if (instance != null)
			{
				Register(instance.GetType(), instance);
				foreach (Type alias in RegisterAsAttribute.TypesOf(instance.GetType()))
				{
					Register(alias, instance);
				}
			}
		}

		/// <summary>
		/// Asking for TFrom creates a TTo (once) from then on.
		/// </summary>
		public static void Bind<TFrom, TTo>() where TTo : TFrom
		{
			bindings[typeof(TFrom)] = typeof(TTo);
		}

		public static T Create<T>()
		{
			return (T)Create(typeof(T));
		}

		/// <summary>
		/// Makes the object, registers it (so members that ask for it back while being injected get
		/// this one), fills its [Inject] members before its constructor runs (a constructor may use
		/// them), runs the constructor, fills what it left unset, and hands an IUpdatable to the
		/// UpdateManager.
		/// </summary>
		public static object Create(Type type)
		{
			object instance = RuntimeHelpers.GetUninitializedObject(type);
			Set(type, instance);
			Inject(instance);
			ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (constructor == null && !type.IsValueType)
			{
				throw new MissingMethodException(type.FullName + " has no parameterless constructor");
			}
			try
			{
				constructor?.Invoke(instance, null);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			Inject(instance);
			var updatable = instance as IUpdatable;
			if (updatable != null)
			{
				UpdateManager.AddUpdatable(updatable);
			}
			return instance;
		}

		/// <summary>
		/// Fills every field and property marked [Inject], private and inherited ones too. A member
		/// that already holds a value is left as it is.
		/// </summary>
		public static void Inject(object target)
		{
			for (Type type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(MemberFlags))
				{
					if (field.IsDefined(typeof(Inject), true) && IsUnset(field.GetValue(target)))
					{
						field.SetValue(target, Get(field.FieldType));
					}
				}
				foreach (PropertyInfo property in type.GetProperties(MemberFlags))
				{
					if (property.IsDefined(typeof(Inject), true) && property.CanWrite)
					{
						property.SetValue(target, Get(property.PropertyType));
					}
				}
			}
		}

		/// <summary>
		/// Every registered instance that is a T, each once, in the order they were registered.
		/// </summary>
		public static IEnumerable<T> GetAll<T>()
		{
			return ordered.OfType<T>().ToList();
		}

		/// <summary>
		/// Forgets the instance registered under T, under every type it is registered by.
		/// </summary>
		public static void Remove<T>()
		{
			object instance;
			if (instances.TryGetValue(typeof(T), out instance))
			{
				Forget(instance);
			}
		}

		/// <summary>
		/// Forgets every instance but those of [Global] classes: disposes the IDisposable ones and
		/// takes the IUpdatable ones off the UpdateManager.
		/// </summary>
		public static void ClearAll()
		{
			foreach (object instance in ordered.ToList())
			{
				if (GlobalAttribute.IsGlobal(instance.GetType()))
				{
					continue;
				}
				Forget(instance);
				var updatable = instance as IUpdatable;
				if (updatable != null)
				{
					UpdateManager.RemoveUpdatable(updatable);
				}
				var disposable = instance as IDisposable;
				if (disposable != null && !(instance is UnityEngine.Object))
				{
					disposable.Dispose();
				}
			}
			bindings.Clear();
		}

		/// <summary>
		/// Whether a feature of type T is part of the running game (registered here).
		/// </summary>
		public static bool EventsHas<T>() where T : Feature
		{
			return ordered.OfType<T>().Any();
		}

		/// <summary>
		/// Every registered feature must have the features its [RequiresFeatures] names registered
		/// too; otherwise this throws naming the first one missing.
		/// </summary>
		public static void AssertFeaturesRequirements()
		{
			foreach (Feature feature in ordered.OfType<Feature>().ToList())
			{
				foreach (Type required in RequiresFeaturesAttribute.TypesOf(feature.GetType()))
				{
					if (!ordered.Any(required.IsInstanceOfType))
					{
						throw new InvalidOperationException(feature.GetType().Name + " requires feature " + required.Name);
					}
				}
			}
		}

		private static bool IsUnset(object value)
		{
			var unityObject = value as UnityEngine.Object;
			return value == null || (unityObject is UnityEngine.Object && unityObject == null);
		}

		private static void Register(Type type, object instance)
		{
			instances[type] = instance;
			if (instance != null && !ordered.Contains(instance))
			{
				ordered.Add(instance);
			}
		}

		private static void Forget(object instance)
		{
			foreach (Type key in instances.Where(pair => pair.Value == instance).Select(pair => pair.Key).ToList())
			{
				instances.Remove(key);
			}
			ordered.Remove(instance);
		}
	}
}
