using System.Collections.Generic;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// Bus types counted from 0 (Internal), with Undefined at -1; MaximumInterfaceType is only an
    /// upper bound.
    /// </summary>
    public enum INTERFACE_TYPE
    {
        InterfaceTypeUndefined = -1,
        Internal,
        Isa,
        Eisa,
        MicroChannel,
        TurboChannel,
        PCIBus,
        VMEBus,
        NuBus,
        PCMCIABus,
        CBus,
        MPIBus,
        MPSABus,
        ProcessorInternal,
        InternalPowerBus,
        PNPISABus,
        PNPBus,
        Vmcs,
        ACPIBus,
        MaximumInterfaceType,
    }

    /// <summary>
    /// Represents the readonly collection of properties.
    /// </summary>
    public interface IProperties : IReadOnlyDictionary<PropertyKey, object>
    {
        /// <summary>
        /// Writes a property although the collection itself is read-only as a dictionary.
        /// </summary>
        void SetValue(PropertyKey key, object value);
    }
}
