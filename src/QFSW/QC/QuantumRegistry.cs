/*
 * Holds a static list of objects that registry-targeted commands run on; Register appends, and the
 * type queries filter it each time they are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QFSW.QC
{
    /// <summary>
    /// Objects that MonoTarget.Registry commands run on, kept in registration order.
    /// </summary>
    public static class QuantumRegistry
    {
        private static readonly List<UnityEngine.Object> registry = new List<UnityEngine.Object>();

        public static void Register(UnityEngine.Object obj)
        {
            registry.Add(obj);
        }

        public static int CountOfType(Type type) => GetAllOfType(type).Length;

        /// <summary>
        /// Matches by IsInstanceOfType, so subclasses count too, and an object registered twice is
        /// returned twice.
        /// </summary>
        public static UnityEngine.Object[] GetAllOfType(Type type) => registry.Where(type.IsInstanceOfType).ToArray();
    }
}
