/*
 * Update parameters extended for the facade. The base class receives a plain copy of the bases
 * parameters. The instruction set and the license key are kept as separate data members.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Enterprise.UpdaterFacade.UpdaterServices.Adapters;
using Enterprise.UpdaterPDK.Interfaces;

namespace Enterprise.UpdaterFacade.UpdaterServices
{
    [DataContract]
    public sealed class UpdateServiceArguments : UpdateParameters
    {
        /// <summary>
        /// The base receives a new BasesParameters built field by field from the derived object, so
        /// the instruction set is carried only by BasesInstructionSet here.
        /// </summary>
        public UpdateServiceArguments(UpdateSource updateSource,
            BasesParametersWithInstructionSet basesParameters,
            ConnectionSettings connectionSettings, 
            string licensingKey)
            : base(updateSource, new BasesParameters(basesParameters.BasesFolder, basesParameters.IsRetranslationMode, basesParameters.UseStorage, basesParameters.Components, basesParameters.RetranslationFolder), connectionSettings)
        {
            BasesInstructionSet = basesParameters.BasesInstructionSet;
            LicensingKey = licensingKey;
        }

        [DataMember]
        public BasesInstructionSet BasesInstructionSet { get; set; }

        /// <summary>
        /// The private setter fixes the key after construction, apart from serialization.
        /// </summary>
        [DataMember]
        public string LicensingKey { get; private set; }

    }
}
