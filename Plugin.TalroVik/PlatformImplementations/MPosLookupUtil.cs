/*
 * Exposes one MposLookup through the static Current property, built lazily from the
 * MposLookupImplementation singleton on first access. If the factory yields null, Current throws
 * the exception made by NotImplementedInReferenceAssembly rather than returning null.
 */
using System;
using Plugin.TalroVik.Abstractions;

namespace Plugin.TalroVik.PlatformImplementations
{
    /// <summary>
    /// MPosLookupUtil
    /// </summary>
    public class MPosLookupUtil
    {
        /// <summary>
        /// Implementation
        /// </summary>
        static Lazy<MposLookup> Implementation = new Lazy<MposLookup>(() => CreateLookupImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        /// <summary>
        /// Current
        /// </summary>
        public static MposLookup Current
        {
            get
            {
                // With PublicationOnly, threads racing on first access may each run the factory,
                // but only one result is stored. The factory returns the one shared singleton, so
                // every caller gets the same object.
                var ret = Implementation.Value;
                if (ret == null)
                {
                    throw NotImplementedInReferenceAssembly();
                }
                return ret;
            }
        }

        /// <summary>
        /// CreateLookupImplementation
        /// </summary>
        /// <returns></returns>
        static MposLookup CreateLookupImplementation()
        {
            return MposLookupImplementation.Instance;
        }

        /// <summary>
        /// NotImplementedInReferenceAssembly
        /// </summary>
        /// <returns></returns>
        internal static Exception NotImplementedInReferenceAssembly()
        {
            return new NotImplementedException("This functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
        }
    }
}
