/*
 * Maps class names to concrete classes that can be assigned to the contract type, and builds a
 * fresh instance for a given name. The map is built lazily on the first call to getObject or
 * GetObjectsIds. It scans every assembly loaded at that moment and is then kept, so classes in
 * assemblies loaded later are not found. Lookups ignore case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Velneto.RISr2.Lib
{
    /// <summary>
    /// Finds the concrete classes that implement the given type in the loaded assemblies and makes a
    /// new one per identifier, the class name.
    /// </summary>
    public abstract class BaseFactory
    {
        private readonly Type mContractType;
        /// <summary>
        /// Null until the first lookup fills it.
        /// </summary>
        private Dictionary<string, Type> mTypes;

        protected BaseFactory(Type contractType)
        {
            mContractType = contractType;
        }

        private Dictionary<string, Type> Types
        {
            get
            {
                if (mTypes == null)
                {
                    Dictionary<string, Type> types = new Dictionary<string, Type>(StringComparer.InvariantCultureIgnoreCase);
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        foreach (Type type in LoadableTypes(assembly))
                        {
                            // A parameterless constructor of any visibility is required, because
                            // getObject creates the instance with nonPublic set to true.
                            if (type.IsClass && !type.IsAbstract && mContractType.IsAssignableFrom(type)
                                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                            {
                                // When two classes share a name, the one scanned later replaces
                                // the earlier entry.
                                types[type.Name] = type;
                            }
                        }
                    }
                    // Assigned only after the scan completes, so a scan that throws leaves the
                    // cache empty and the next access retries.
                    mTypes = types;
                }
                return mTypes;
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Types that failed to load appear as null in this array; the rest are still
                // usable.
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>
        /// Makes a new object of the class registered under the identifier; throws ArgumentException for an unknown one.
        /// </summary>
        public object getObject(string identifier)
        {
            Type type;
            // Null is tested first because Dictionary.TryGetValue throws on a null key.
            if (identifier == null || !Types.TryGetValue(identifier, out type))
            {
                throw new ArgumentException("No " + mContractType.Name + " is registered under '" + identifier + "'.", "identifier");
            }
            return Activator.CreateInstance(type, true);
        }

        public List<string> GetObjectsIds()
        {
            // Sorted with the default string comparer, which is culture-sensitive.
            return Types.Keys.OrderBy(k => k).ToList();
        }
    }
}
