using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENREVEX.Application
{
    /// <summary>
    /// Service locator. Set&lt;TI, T&gt;() builds a new T on every Get, Set&lt;T&gt;() builds one T on the
    /// first Get and keeps it; each registration replaces an earlier one of its type. Types that
    /// were never registered are built on demand; constructor parameters are resolved through Get.
    /// </summary>
    public static class Di
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();

        public static void Set<TI, T>() where T : TI
        {
            Register(typeof(TI), () => Create(typeof(T)));
        }

        public static void Set<T>()
        {
            var single = new Lazy<object>(() => Create(typeof(T)));
            Register(typeof(T), () => single.Value);
        }

        public static void Set<T>(T instance)
        {
            Register(typeof(T), () => instance);
        }

        public static void RegisterInstance<T>(T instance)
        {
            Set(instance);
        }

        public static T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        private static void Register(Type type, Func<object> factory)
        {
            lock (_lock)
            {
                _factories[type] = factory;
            }
        }

        private static object Get(Type type)
        {
            Func<object> factory;
            lock (_lock)
            {
                _factories.TryGetValue(type, out factory);
            }
            return factory != null ? factory() : Create(type);
        }

        private static object Create(Type type)
        {
            var constructor = type.GetConstructors()
                .OrderByDescending(x => x.GetParameters().Length)
                .FirstOrDefault();
            if (type.IsAbstract || constructor == null)
            {
                throw new InvalidOperationException($"{type.FullName} is not registered");
            }
            return constructor.Invoke(constructor.GetParameters().Select(x => Get(x.ParameterType)).ToArray());
        }
    }
}
