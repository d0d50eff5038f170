// Stand-in for the Zenject dependency-injection library (not the real Zenject):
// only the members the game calls, doing field and method injection by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }
    }

    public class DiContainer
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        readonly Dictionary<KeyValuePair<Type, object>, object> _bindings = new Dictionary<KeyValuePair<Type, object>, object>();

        public DiContainer()
        {
            BindInstance<DiContainer>(this);
        }

        public IdBinder BindInstance<T>(T instance)
        {
            var key = new KeyValuePair<Type, object>(typeof(T), null);
            _bindings[key] = instance;
            return new IdBinder(_bindings, key);
        }

        public void Inject(object obj)
        {
            var types = new List<Type>();
            for (Type t = obj.GetType(); t != null; t = t.BaseType) types.Insert(0, t);
            foreach (Type t in types)
                foreach (FieldInfo f in t.GetFields(All))
                {
                    var a = f.GetCustomAttribute<InjectAttribute>();
                    if (a != null) f.SetValue(obj, Resolve(f.FieldType, a.Id));
                }
            foreach (Type t in types)
                foreach (MethodInfo m in t.GetMethods(All))
                    if (m.GetParameters().Length == 0 && m.IsDefined(typeof(InjectAttribute)))
                        m.Invoke(obj, null);
        }

        public T Instantiate<T>()
        {
            T obj = Activator.CreateInstance<T>();
            Inject(obj);
            return obj;
        }

        object Resolve(Type type, object id)
        {
            object value;
            if (_bindings.TryGetValue(new KeyValuePair<Type, object>(type, id), out value)) return value;
            // A missing binding throws InvalidOperationException in this stub, whereas Zenject
            // throws its own ZenjectException.
            throw new InvalidOperationException("Zenject: no binding for " + type.FullName + (id == null ? "" : " with id '" + id + "'"));
        }

        public class IdBinder
        {
            readonly Dictionary<KeyValuePair<Type, object>, object> _bindings;
            readonly KeyValuePair<Type, object> _key;

            internal IdBinder(Dictionary<KeyValuePair<Type, object>, object> bindings, KeyValuePair<Type, object> key)
            {
                _bindings = bindings;
                _key = key;
            }

            public void WithId(object id)
            {
                object value = _bindings[_key];
                _bindings.Remove(_key);
                _bindings[new KeyValuePair<Type, object>(_key.Key, id)] = value;
            }
        }
    }
}
