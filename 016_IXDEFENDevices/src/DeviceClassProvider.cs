/*
 * Declares three lookup contracts: one for device classes, one for device interface classes and
 * one for device interfaces. Each offers a full listing and a TryGet that reports a miss by
 * returning false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using IXDEFEN.Devices.Native;

namespace IXDEFEN.Devices
{
    public interface IDeviceClassProvider
    {
        IEnumerable<IDeviceClass> GetAll();

        bool TryGet(Guid deviceClassGuid, out IDeviceClass result);
    }

    public interface IDeviceInterfaceClassProvider
    {
        IEnumerable<IDeviceInterfaceClass> GetAll();

        bool TryGet(Guid deviceInterfaceClassGuid, out IDeviceInterfaceClass result);
    }

    public interface IDeviceInterfaceProvider
    {
        IEnumerable<IDeviceInterface> GetMembersOfClass(Guid deviceInterfaceClass);

        bool TryGet(string instanceID, out IDeviceInterface result);
    }
}
