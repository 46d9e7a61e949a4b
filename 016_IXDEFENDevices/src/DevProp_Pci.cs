/*
 * Enums that give names to the integer codes of PCI, PCI-X and PCI Express device and root-bus
 * properties. Every member has an explicit value, so a raw property value maps by number, not by
 * name or order.
 */
namespace IXDEFEN.Devices
{
    /// <summary>
    /// The low two bits give the clock (1 = 66, 2 = 100, 3 = 133 MHz) and the higher bits the mode:
    /// 4 adds ECC in mode 1, 8 marks mode 2 at 266 and 12 marks mode 2 at 533. For example, 14 = 12
    /// + 2 is mode 2 at 533 with a 100 MHz clock.
    /// </summary>
    public enum DevProp_PciDevice_CurrentSpeedAndMode_PciX
    {
        PciX_Mode_Conventional_Pci = 0,
        PciX_Mode1_66Mhz = 1,
        PciX_Mode1_100Mhz = 2,
        PciX_Mode1_133MHZ = 3,
        PciX_Mode1_ECC_66Mhz = 5,
        PciX_Mode1_ECC_100Mhz = 6,
        PciX_Mode1_ECC_133Mhz = 7,
        PciX_Mode2_266_66MHz = 9,
        PciX_Mode2_266_100MHz = 10,
        PciX_Mode2_266_133MHz = 11,
        PciX_Mode2_533_66MHz = 13,
        PciX_Mode2_533_100MHz = 14,
        PciX_Mode2_533_133MHz = 15,
    }

    public enum DevProp_PciDevice_CurrentSpeedAndMode_Pci_Conventional
    {
        Conventional_33MHz = 0,
        Conventional_66MHz = 1,
    }

    /// <summary>
    /// Device kinds use 0 to 5 and bridge kinds use 6 to 14.
    /// </summary>
    public enum DevProp_PciDevice_DeviceType
    {
        Device_PciConventional = 0,
        Device_PciX = 1,
        Device_PciExpressEndpoint = 2,
        Device_PciExpressLegacyEndpoint = 3,
        Device_PciExpressRootComplexIntegratedEndpoint = 4,
        Device_PciExpressTreatedAsPci = 5,
        Bridge_PciConventional = 6,
        Bridge_PciX = 7,
        Bridge_PciExpressRootPort = 8,
        Bridge_PciExpressUpstreamSwitchPort = 9,
        Bridge_PciExpressDownstreamSwitchPort = 10,
        Bridge_PciExpressToPciXBridge = 11,
        Bridge_PciXToExpressBridge = 12,
        Bridge_PciExpressTreatedAsPci = 13,
        Bridge_PciExpressEventCollector = 14,
    }

    public enum DevProp_PciDevice_InterruptType
    {
        LineBased = 1,
        Msi = 2,
        MsiX = 4,
    }

    public enum DevProp_PciExpressDevice_LinkSpeed
    {
        TwoAndHalf_Gbps = 1,
        Five_Gbps = 2,
    }

    /// <summary>
    /// Each value equals its lane count, e.g. By_8 is 8.
    /// </summary>
    public enum DevProp_PciExpressDevice_LinkWidth
    {
        By_1 = 1,
        By_2 = 2,
        By_4 = 4,
        By_8 = 8,
        By_12 = 12,
        By_16 = 16,
        By_32 = 32,
    }

    public enum DevProp_PciExpressDevice_Spec_Version
    {
        Version_10 = 1,
        Version_11 = 2,
    }

    /// <summary>
    /// These values run consecutively, so one speed has different numbers here and in the PCI-X
    /// device enum: PCI-X mode 1 at 66 MHz is 2 here but 1 there.
    /// </summary>
    public enum DevProp_PciRootBus_CurrentSpeedAndMode
    {
        Pci_Conventional_33Mhz = 0,
        Pci_Conventional_66Mhz = 1,
        Pci_X_Mode1_66Mhz = 2,
        Pci_X_Mode1_100Mhz = 3,
        Pci_X_Mode1_133Mhz = 4,
        Pci_X_Mode1_ECC_66Mhz = 5,
        Pci_X_Mode1_ECC_100Mhz = 6,
        Pci_X_Mode1_ECC_133Mhz = 7,
        Pci_X_266_Mode2_66Mhz = 8,
        Pci_X_266_Mode2_100Mhz = 9,
        Pci_X_266_Mode2_133Mhz = 10,
        Pci_X_533_Mode2_66Mhz = 11,
        Pci_X_533_Mode2_100Mhz = 12,
        Pci_X_533_Mode2_133Mhz = 13,
    }

    public enum DevProp_PciRootBus_SecondaryInterface
    {
        PciConventional = 0,
        PciXMode1 = 1,
        PciXMode2 = 2,
        PciExpress = 3,
    }
}
