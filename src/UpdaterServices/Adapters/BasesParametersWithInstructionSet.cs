/*
 * Bases parameters extended with the instruction set the bases are for, so it travels together
 * with the folder, the mode, the storage flag and the components.
 */
using System.Runtime.Serialization;
using Enterprise.UpdaterPDK.Interfaces;

namespace Enterprise.UpdaterFacade.UpdaterServices.Adapters
{
    [DataContract]
    public sealed class BasesParametersWithInstructionSet : BasesParameters
    {
        /// <summary>
        /// retranslationFolder defaults to an empty string and, like the other arguments except the
        /// instruction set, goes straight to the base constructor.
        /// </summary>
        public BasesParametersWithInstructionSet(string basesFolder,
            bool isRetranslationMode,
            bool useStorage,
            string[] components,
            BasesInstructionSet basesInstructionSet,
            string retranslationFolder = "")
            : base(basesFolder, isRetranslationMode, useStorage, components, retranslationFolder)
        {
            BasesInstructionSet = basesInstructionSet;
        }

        /// <summary>
        /// Settable, so it can be changed after construction. It is marked DataMember for data
        /// contract serialization.
        /// </summary>
        [DataMember]
        public BasesInstructionSet BasesInstructionSet { get; set; }
    }
}
