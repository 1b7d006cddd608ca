/*
 * Immutable per-product updater configuration holding an application id, a product version, an
 * application name and a flag, all fixed at construction.
 */
using System;

namespace Enterprise.UpdaterFacade
{
    public class ProductSpecificUpdaterConfiguration
    {
        public ProductSpecificUpdaterConfiguration(
            int applicationIdentifier,
            Version productVersion,
            string productIdentifier,
            bool useIndex1901)
        {
            ApplicationIdentifier = applicationIdentifier;
            ProductVersion = productVersion;
            // The productIdentifier argument is stored as ApplicationName, with no other mapping
            // or validation.
            ApplicationName = productIdentifier;
            UseIndex1901 = useIndex1901;
        }

        public int ApplicationIdentifier { get; }

        public Version ProductVersion { get; }

        public string ApplicationName { get; }

        public bool UseIndex1901 { get; }
    }
}
