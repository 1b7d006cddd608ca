/*
 * Contract that turns a bases source address string into an absolute Uri.
 */
using System;

namespace Enterprise.UpdaterFacade.DistributedSourceAddressResolver
{
    public interface IDistributedSourceAddressResolver
    {
        Uri ResolveAddress(string basesSourceAddress);
    }
}
