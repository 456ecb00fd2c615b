using System;
using System.Collections.Generic;
using System.Reflection;

namespace CombatOverhaul.System
{
    public static class ObjectExtensions
    {
        private static readonly MethodInfo CloneMethod = typeof(Object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// Copies the whole object graph by reflection. Primitives, enums and strings are kept as
        /// they are; every other object is copied once, so shared references and cycles keep their
        /// shape in the copy.
        /// </summary>
        public static T Copy<T>(this T original)
        {
            return (T)InternalCopy(original, new Dictionary<Object, Object>(new ReferenceEqualityComparer()));
        }

        private static Object InternalCopy(Object original, IDictionary<Object, Object> copies)
        {
            if (original == null) return null;
            Type type = original.GetType();
            if (type.IsPrimitive || type.IsEnum || type == typeof(String)) return original;
            if (copies.TryGetValue(original, out Object copy)) return copy;

            copy = CloneMethod.Invoke(original, null);
            copies.Add(original, copy);
            if (copy is Array array)
            {
                // The clone still holds the original's elements, each of which is copied in turn.
                array.ForEach((items, indices) => items.SetValue(InternalCopy(items.GetValue(indices), copies), indices));
                return copy;
            }
            // Private fields of base classes are only listed on the class that declares them.
            for (; type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(copy, InternalCopy(field.GetValue(original), copies));
                }
            }
            return copy;
        }
    }
}
