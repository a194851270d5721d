/*
 * Process-wide cache mapping each type to metadata read from its `MetaInformationAttribute`, with
 * text resources resolved to localized strings. All access goes through one lock. Once an entry is
 * built, later calls return the same instance until `Clear` empties the cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Dravevio.LogicController.Gui.Elements
{
    public class MetaInformationStore
    {
        private static readonly object _lockObject = new object();
        static readonly Dictionary<Type, MetaInformation> _registrations = new Dictionary<Type, MetaInformation>();
 
        public static void Clear()
        {
            lock(_lockObject)
            {
               _registrations.Clear();
            }
        }

        /// <summary>
        /// On a cache miss, the attribute is read through `TypeDescriptor`. A type without the
        /// attribute gets an empty `MetaInformation`, which is cached as well.
        /// </summary>
        public static MetaInformation Get(Type forThis)

        {
            lock (_lockObject)
            {
                MetaInformation metaInformation;
                if (!_registrations.TryGetValue(forThis, out metaInformation))
                {
                    var attribute =
                        TypeDescriptor.GetAttributes(forThis).OfType<MetaInformationAttribute>().FirstOrDefault();

                      metaInformation = attribute != null
                                            ? new MetaInformation
                                                  {
                                                      Title = GetString(attribute.Title),
                                                      Author = GetString(attribute.Author),
                                                      Description = GetString(attribute.Description),
                                                      LicenseAgreement = GetString(attribute.LicenseAgreement),
                                                      Version = MetaInformation.GetVersion(attribute.Version),
                                                      Keywords = GetKeywords(attribute.Keywords)
                                                  }
                                            : new MetaInformation();

                      _registrations.Add(forThis, metaInformation);

                }
                return metaInformation;
            }
        }

        /// <summary>
        /// Splits on semicolons and resolves each part. Unlike `GetString`, empty entries, as in
        /// "a;;b", are passed to `ResourceHandler` as they are. `ToList` resolves every keyword
        /// once, when the entry is registered.
        /// </summary>
        private static IEnumerable<string> GetKeywords(string semicolonSeperatedKeywordResources)
        {
            if (string.IsNullOrEmpty(semicolonSeperatedKeywordResources))
                return Enumerable.Empty<string>();

            var resources = semicolonSeperatedKeywordResources.Split(';');
            return resources.Select(resourceName => new ResourceHandler(resourceName).LocalizedText).ToList();
        }

        /// <summary>
        /// Null or empty resource names become an empty string without looking anything up.
        /// </summary>
        private static string GetString(string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
                return string.Empty;

            return new ResourceHandler(resourceName).LocalizedText;
        }
    }
}
