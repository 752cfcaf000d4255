using System;
using System.Collections.Generic;
using System.Reflection;

namespace Alsanor.DiamondDash.Foundation.Injection
{
    /// <summary>
    /// Holds instances bound by type and fills the [Inject] members of objects from them. A type
    /// that is not bound here is asked of the parent; an Injector asked for itself returns itself.
    /// </summary>
    public class Injector
    {
        private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly Injector _parent;

        private readonly Dictionary<Type, object> _bindings = new Dictionary<Type, object>();

        public Injector(Injector parent)
        {
            _parent = parent;
        }

        public void Bind<T>(T instance)
        {
            Bind(typeof(T), instance);
        }

        public void Bind(Type type, object instance)
        {
            _bindings[type] = instance;
        }

        public bool HasBinding(Type type)
        {
            return _bindings.ContainsKey(type) || (_parent != null && _parent.HasBinding(type));
        }

        public T GetInstance<T>()
        {
            return (T)GetInstance(typeof(T));
        }

        public T Get<T>()
        {
            return GetInstance<T>();
        }

        public object GetInstance(Type type)
        {
            object instance;
            if (_bindings.TryGetValue(type, out instance))
            {
                return instance;
            }
            if (_parent != null && _parent.HasBinding(type))
            {
                return _parent.GetInstance(type);
            }
            if (type == typeof(Injector))
            {
                return this;
            }
            throw new InjectorException("No instance bound for type " + type.FullName);
        }

        /// <summary>
        /// Fills every field and property marked [Inject], private and inherited ones too; a null
        /// target (a scene object that is not there) is left alone.
        /// </summary>
        public void Inject(object target)
        {
            if (target == null)
            {
                return;
            }
            for (Type type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(MemberFlags))
                {
                    if (field.IsDefined(typeof(Inject), true))
                    {
                        field.SetValue(target, GetInstance(field.FieldType));
                    }
                }
                foreach (PropertyInfo property in type.GetProperties(MemberFlags))
                {
                    if (property.IsDefined(typeof(Inject), true))
                    {
                        property.SetValue(target, GetInstance(property.PropertyType));
                    }
                }
            }
        }

        /// <summary>
        /// Called once every binding is made: injects each bound instance, so services may depend on each other.
        /// </summary>
        public void PostBindings()
        {
            var injected = new HashSet<object>();
            foreach (object instance in new List<object>(_bindings.Values))
            {
                if (instance != null && injected.Add(instance))
                {
                    Inject(instance);
                }
            }
        }
    }
}
