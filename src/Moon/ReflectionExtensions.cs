/*
 * Reflection helpers for finding types across loaded assemblies and turning MethodInfo objects
 * into typed delegates.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Moon {
    public static class ReflectionExtensions {
        public static Type[] GetLoadableTypes(this Assembly assembly) {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // If some types fail to load, the exception lists the rest with nulls where the
                // failures were, and those nulls are dropped.
                return ex.Types.Where(t => t != null).ToArray();
            }
        }

        /// <summary>
        /// The match includes T itself and any interfaces or abstract types deriving from it, not
        /// only concrete classes.
        /// </summary>
        public static Type[] GetTypesAssignableTo<T>() => AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => a.GetLoadableTypes())
            .Where(x => typeof(T).IsAssignableFrom(x)).ToArray();

        /// <summary>
        /// Overloads without a target bind static methods; the others bind to the given instance.
        /// </summary>
        public static T CreateDelegate<T>(this MethodInfo method) where T : Delegate => (T)Delegate.CreateDelegate(typeof(T), method);

        public static T CreateDelegate<T>(this MethodInfo method, object target) where T : Delegate => (T)Delegate.CreateDelegate(typeof(T), target, method);

        public static void CreateDelegate<T>(this MethodInfo method, out T @delegate) where T : Delegate => @delegate = (T)Delegate.CreateDelegate(typeof(T), method);

        public static void CreateDelegate<T>(this MethodInfo method, object target, out T @delegate) where T : Delegate => @delegate = (T)Delegate.CreateDelegate(typeof(T), target, method);
    }
}
