using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravevio.LogicController.Gui
{
    /// <summary>
    /// A small container: instances, types built anew on each resolve, and types built once (an interface's class is
    /// built once); a type is built with its public constructor of most parameters, each resolved from what is registered.
    /// Shutdown disposes what the container built once.
    /// </summary>
    public class DependencyInjector
    {
        private readonly Dictionary<Type, Func<object>> _registrations = new Dictionary<Type, Func<object>>();
        private readonly List<object> _built = new List<object>();

        public void Register<T>(T instance)
        {
            // A later registration for the same type replaces the earlier one.
            _registrations[typeof(T)] = () => instance;
        }

        public void Register<T>()
        {
            // Built anew on every resolve and not kept, so Shutdown does not dispose it.
            _registrations[typeof(T)] = () => Build(typeof(T));
        }

        public void Register<TInterface, TClass>() where TClass : TInterface
        {
            _registrations[typeof(TInterface)] = Once(typeof(TClass));
        }

        public void RegisterSingle<T>()
        {
            _registrations[typeof(T)] = Once(typeof(T));
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public void Shutdown()
        {
            // Dependencies are added to _built before their dependents, so they are disposed
            // first.
            _built.OfType<IDisposable>().ToList().ForEach(instance => instance.Dispose());
            _built.Clear();
            // After this every resolve throws until types are registered again.
            _registrations.Clear();
        }

        private object Resolve(Type type)
        {
            Func<object> resolve;
            if (!_registrations.TryGetValue(type, out resolve))
            {
                throw new InvalidOperationException(string.Format("{0} is not registered", type));
            }
            return resolve();
        }

        private Func<object> Once(Type type)
        {
            // Each Once call caches its own instance. A Build that throws leaves it null, so the
            // next resolve tries again.
            object instance = null;
            return () =>
            {
                if (instance == null)
                {
                    instance = Build(type);
                    _built.Add(instance);
                }
                return instance;
            };
        }

        private object Build(Type type)
        {
            // Throws when there is no public constructor. Every parameter type must be registered,
            // and a registration cycle recurses without end.
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(parameter => Resolve(parameter.ParameterType)).ToArray());
        }
    }
}
