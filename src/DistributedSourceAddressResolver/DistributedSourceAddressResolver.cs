using System;
using System.IO;

namespace Enterprise.UpdaterFacade.DistributedSourceAddressResolver
{
    public sealed class DistributedSourceAddressResolver : IDistributedSourceAddressResolver
    {
        /// <summary>
        /// An absolute URI stays as it is; a local or network folder path becomes its file URI.
        /// For example, "C:\bases" gives "file:///C:/bases".
        /// </summary>
        public Uri ResolveAddress(string basesSourceAddress)
        {
            return Uri.TryCreate(basesSourceAddress, UriKind.Absolute, out Uri address)
                ? address
                : new Uri(Path.GetFullPath(basesSourceAddress));
        }
    }
}
