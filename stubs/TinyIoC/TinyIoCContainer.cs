// Stand-in for TinyIoC: a working container with only the members that 001 and Wallet.Core call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TinyIoC
{
    /// <summary>
    /// Type registrations resolved with constructor injection. An interface or abstract type
    /// registered against an implementation gets one shared instance (the app resolves its
    /// services again on every use and expects their state to stay); a concrete type registered
    /// as itself, or never registered, is built anew on each Resolve.
    /// </summary>
    public sealed class TinyIoCContainer
    {
        /// <summary>
        /// Unlike TinyIoC's container, this one is not IDisposable, so it never disposes the
        /// singletons it builds.
        /// </summary>
        public static TinyIoCContainer Current { get; } = new TinyIoCContainer();

        private readonly object _lock = new object();
        private readonly Dictionary<Type, RegisterOptions> _registrations = new Dictionary<Type, RegisterOptions>();
        private readonly Dictionary<Type, List<RegisterOptions>> _multiple = new Dictionary<Type, List<RegisterOptions>>();

        public RegisterOptions Register<TRegister, TImplementation>()
            where TRegister : class
            where TImplementation : class, TRegister
        {
            var singleton = typeof(TRegister).IsInterface || typeof(TRegister).IsAbstract;
            return Add(typeof(TRegister), new RegisterOptions(typeof(TImplementation), singleton));
        }

        public RegisterOptions Register<TRegister>() where TRegister : class
        {
            return Add(typeof(TRegister), new RegisterOptions(typeof(TRegister), false));
        }

        public void RegisterMultiple<TRegister>(IEnumerable<Type> implementationTypes)
        {
            var options = new List<RegisterOptions>();
            foreach (var type in implementationTypes)
            {
                if (!typeof(TRegister).IsAssignableFrom(type))
                    throw new ArgumentException(type + " does not implement " + typeof(TRegister));
                options.Add(new RegisterOptions(type, true));
            }
            lock (_lock)
                _multiple[typeof(TRegister)] = options;
        }

        public T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T), new HashSet<Type>());
        }

        private RegisterOptions Add(Type type, RegisterOptions options)
        {
            lock (_lock)
                _registrations[type] = options;
            return options;
        }

        private object Resolve(Type type, HashSet<Type> resolving)
        {
            RegisterOptions options;
            lock (_lock)
                _registrations.TryGetValue(type, out options);
            if (options != null)
                return Get(options, resolving);

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                var element = type.GetGenericArguments()[0];
                List<RegisterOptions> all;
                lock (_lock)
                    _multiple.TryGetValue(element, out all);
                var items = (all ?? new List<RegisterOptions>()).Select(o => Get(o, resolving)).ToArray();
                var array = Array.CreateInstance(element, items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }

            // The failures this container detects throw InvalidOperationException, where TinyIoC
            // throws TinyIoCResolutionException.
            if (type.IsInterface || type.IsAbstract)
                throw new InvalidOperationException("Unable to resolve " + type + ": not registered");
            return Construct(type, resolving);
        }

        private object Get(RegisterOptions options, HashSet<Type> resolving)
        {
            if (!options.Singleton)
                return Construct(options.Implementation, resolving);
            lock (options)
                return options.Instance ?? (options.Instance = Construct(options.Implementation, resolving));
        }

        private object Construct(Type type, HashSet<Type> resolving)
        {
            if (!resolving.Add(type))
                throw new InvalidOperationException("Unable to resolve " + type + ": circular dependency");
            try
            {
                // The constructor with the most parameters that can all be resolved is used.
                foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
                {
                    var parameters = ctor.GetParameters();
                    if (!parameters.All(p => CanResolve(p.ParameterType)))
                        continue;
                    var args = parameters.Select(p => Resolve(p.ParameterType, resolving)).ToArray();
                    return ctor.Invoke(args);
                }
                throw new InvalidOperationException("Unable to resolve " + type + ": no usable constructor");
            }
            finally
            {
                resolving.Remove(type);
            }
        }

        private bool CanResolve(Type type)
        {
            lock (_lock)
            {
                if (_registrations.ContainsKey(type))
                    return true;
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    return true;
            }
            return type.IsClass && !type.IsAbstract && type != typeof(string);
        }
    }

    public sealed class RegisterOptions
    {
        internal RegisterOptions(Type implementation, bool singleton)
        {
            Implementation = implementation;
            Singleton = singleton;
        }

        internal Type Implementation { get; }
        internal bool Singleton { get; private set; }
        internal object Instance { get; set; }

        public RegisterOptions AsSingleton()
        {
            Singleton = true;
            return this;
        }
    }
}
