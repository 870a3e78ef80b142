/*
 * Reflection helpers for reading serialized objects: they look up types by name, create instances
 * or empty arrays for a type, and clear or add to list-like targets whether or not they implement
 * IList. CreateSerializedObject first lets a handler supply the instance, then falls back to a
 * public parameterless constructor or an empty array. A byte array parsed once from a hex string
 * is cached in a static field. Several members return their input or a fixed value unchanged.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Reflection;

using DravoTec.WinForms.Internal;

namespace DravoTec.Designer
{
    internal static class TypeHelpers
    {
        /// <summary>
        /// Filled lazily on the first LoadKeyBytes call and shared afterwards; concurrent first
        /// calls can each parse the string and assign an equal array.
        /// </summary>
        private static byte[] keyBytes;

        public static byte[] LoadKeyBytes()
        {
            string text;
            byte[] array;
            int num;
            if (TypeHelpers.keyBytes == null)
            {
                text = "a1878e2052c08dce";
                // Each pair of hex characters becomes one byte, so the array is half the string's
                // length.
                array = new byte[text.Length / 2];
                num = 0;
                while (num < array.Length)
                {
                    array[num] = byte.Parse(text.Substring(num * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    num++;
                }
                TypeHelpers.keyBytes = array;
            }
            return TypeHelpers.keyBytes;
        }

        public static Type FindType(Assembly assembly, string typeName)
        {
            Type type;
            // An exact name match in the given assembly wins; the fallback covers only two system
            // array types.
            type = assembly.GetType(typeName);
            if (type != null)
            {
                return type;
            }
            if (typeName.EndsWith("[]") && typeName.StartsWith("System."))
            {
                // Strips "System." (7 characters) and the trailing "[]", e.g. "System.Int32[]" (14
                // characters) gives Substring(7, 5) = "Int32".
                typeName = typeName.Substring(7, typeName.Length - 9);
                switch (typeName)
                {
                    case "Int32":
                        return typeof(int[]);

                    case "Double":
                        return typeof(double[]);
                }
            }
            return null;
        }

        public static object CreateSerializedObject(Type type, EventHandler createHandler, Assembly mainAssembly)
        {
            string text;
            Type elementType;
            ConstructorInfo constructor;
            object obj;
            if (createHandler != null)
            {
                CreateSerializedObjectEventArgs createSerializedObjectEventArgs;
                createSerializedObjectEventArgs = new CreateSerializedObjectEventArgs(type, mainAssembly);
                // The sender is null; a handler that leaves Object null lets default creation
                // proceed.
                createHandler(null, createSerializedObjectEventArgs);
                obj = createSerializedObjectEventArgs.Object;
                if (obj != null)
                {
                    return obj;
                }
            }
            // Array types have no public parameterless constructor, so they fall through to the
            // array handling below.
            constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
            if (constructor != null)
            {
                return constructor.Invoke(BindingFlags.Default, null, new object[0], null);
            }
            text = type.FullName;
            // A type that is not an array and has no usable constructor cannot be created, so null
            // is returned.
            if (!text.EndsWith("[]"))
            {
                return null;
            }
            text = text.Substring(0, text.Length - 2);
            if (text.StartsWith("System."))
            {
                switch (text)
                {
                    case "System.Int32":
                        return new int[0];

                    case "System.Double":
                        return new double[0];
                }
            }
            // The element type is searched only in the array type's own assembly, e.g. "Foo.Bar[]"
            // looks up "Foo.Bar" there, and an empty array of it is returned.
            elementType = type.Assembly.GetType(text);
            if (elementType == null)
            {
                return null;
            }
            return Array.CreateInstance(elementType, 0);
        }

        public static Assembly LoadAssembly(string assemblyName, bool throwOnError)
        {
            // Assembly.Load throws when the assembly cannot be found.
            return Assembly.Load(assemblyName);
        }

        public static string GetAssemblyFullName(Assembly assembly, bool includeVersion)
        {
            return assembly.FullName;
        }

        public static string ToIdentity(string name)
        {
            return name;
        }

        public static Type ResolveType(Type type, object owner, Assembly mainAssembly, string typeName, string assemblyName)
        {
            return type;
        }

        public static void ThrowTypeLoadError(Type type)
        {
            throw new TypeLoadException(type.ToString());
        }

        /// <summary>
        /// Tries IList first, then a public method named Clear found by reflection; false means
        /// neither exists, and an overloaded Clear makes GetMethod throw AmbiguousMatchException.
        /// </summary>
        internal static bool ClearList(object target)
        {
            IList list;
            MethodInfo method;
            list = target as IList;
            if (list != null)
            {
                list.Clear();
                return true;
            }
            method = target.GetType().GetMethod("Clear");
            if (method != null)
            {
                method.Invoke(target, BindingFlags.Default, null, new object[0], null);
                return true;
            }
            return false;
        }

        internal static bool AddToList(object target, object item)
        {
            IList list;
            MethodInfo method;
            list = target as IList;
            if (list != null)
            {
                list.Add(item);
                return true;
            }
            // The item is passed as the only argument, so the Add found must take one parameter;
            // an overloaded Add makes GetMethod throw AmbiguousMatchException.
            method = target.GetType().GetMethod("Add");
            if (method != null)
            {
                object[] parameters;
                parameters = new object[1];
                parameters[0] = item;
                method.Invoke(target, BindingFlags.Default, null, parameters, null);
                return true;
            }
            return false;
        }

        internal static string UiFramework()
        {
            return "WinForms";
        }

        internal static bool IsSimpleType(Type type)
        {
            // Decimal and DateTime are not primitive, so they count as not simple; Point and Color
            // are added explicitly.
            if (type.IsPrimitive || type == typeof(string) || type == typeof(Point))
            {
                return true;
            }
            return type == typeof(Color);
        }
    }
}
