using IXDEFEN.Storage.Com;
using IXDEFEN.Storage.Queues;
using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.Storage.Vds
{
    /// <summary>
    /// The disk service, loaded on the VDS queue at its first use there. Objects handed to
    /// callbacks belong to the callback, except providers, which are released after it returns.
    /// </summary>
    internal class VdsService : IDisposable
    {
        private const uint VDS_QUERY_SOFTWARE_PROVIDERS = 0x1;

        private readonly IQueue _vdsQueue;
        private IVdsService _service;

        public VdsService(IQueue vdsQueue)
        {
            _vdsQueue = vdsQueue;
        }

        internal IVdsService Service
        {
            get
            {
                _vdsQueue.VerifyIsInQueue();

                // Loaded lazily, and only on the VDS queue, where the check above keeps it.
                if (_service == null)
                {
                    var loader = (IVdsServiceLoader)new VdsServiceLoader();
                    try
                    {
                        var service = loader.LoadService(null);
                        // _service is set only after the service is ready, so a failed load leaves
                        // it null and the next access retries.
                        service.WaitForServiceReady();
                        _service = service;
                    }
                    finally
                    {
                        // The loader is released whether the load succeeds or throws; it isn't
                        // needed after LoadService returns.
                        Marshal.ReleaseComObject(loader);
                    }
                }

                return _service;
            }
        }

        private void QuerySoftwareProviders(Action<ComObject> callback)
        {
            using (EnumVdsObject providers = EnumVdsObject.Wrap(Service.QueryProviders(VDS_QUERY_SOFTWARE_PROVIDERS)))
            {
                // Each provider is disposed right after its callback, so the callback must not
                // keep it.
                foreach (ComObject provider in providers)
                using (provider)
                {
                    callback(provider);
                }
            }
        }

        private void QueryPacks(Action<ComInterface<IVdsPack>> callback)
        {
            QuerySoftwareProviders(provider =>
            {
                using (ComInterface<IVdsSwProvider> swProvider = provider.QueryInterface<IVdsSwProvider>())
                using (EnumVdsObject packs = EnumVdsObject.Wrap(swProvider.Interface.QueryPacks()))
                {
                    // The pack object and its IVdsPack are both disposed after the callback
                    // returns.
                    foreach (ComObject packObject in packs)
                    using (packObject)
                    using (ComInterface<IVdsPack> pack = packObject.QueryInterface<IVdsPack>())
                    {
                        callback(pack);
                    }
                }
            });
        }

        public void QueryAllDisks(Action<ComObject> callback) => QueryAllPackObjects(pack => pack.QueryDisks(), callback);

        public void QueryAllVolumes(Action<ComObject> callback) => QueryAllPackObjects(pack => pack.QueryVolumes(), callback);

        private void QueryAllPackObjects(Func<IVdsPack, IEnumVdsObject> query, Action<ComObject> callback)
        {
            _vdsQueue.VerifyIsInQueue();

            QueryPacks(pack =>
            {
                using (EnumVdsObject objects = EnumVdsObject.Wrap(query(pack.Interface)))
                {
                    // Not disposed here: the callback owns each object and must dispose it.
                    foreach (ComObject vdsObject in objects)
                    {
                        callback(vdsObject);
                    }
                }
            });
        }

        public ComObject GetObject(Guid id, VDS_OBJECT_TYPE type)
        {
            _vdsQueue.VerifyIsInQueue();

            return ComObject.Wrap(Service.GetObject(id, type));
        }

        /// <summary>
        /// False when the service no longer knows the object.
        /// </summary>
        public bool TryGetObject(Guid id, VDS_OBJECT_TYPE type, out ComObject comObject)
        {
            // Only a COMException counts as an unknown object; any other exception, such as the
            // queue check's, still propagates.
            try
            {
                comObject = GetObject(id, type);
                return true;
            }
            catch (COMException)
            {
                comObject = null;
                return false;
            }
        }

        /// <summary>
        /// Calls back with the software provider for basic disks, the one without the dynamic flag.
        /// </summary>
        public void FindProviderForBasicDisks(Action<ComInterface<IVdsSwProvider>> callback)
        {
            _vdsQueue.VerifyIsInQueue();

            bool found = false;
            QuerySoftwareProviders(provider =>
            {
                // Providers after the first match are still enumerated and disposed, but not
                // examined.
                if (found)
                {
                    return;
                }

                using (ComInterface<IVdsProvider> vdsProvider = provider.QueryInterface<IVdsProvider>())
                using (VDS_PROVIDER_PROP_NATIVE nativeProperties = vdsProvider.Interface.GetProperties())
                {
                    var properties = new VDS_PROVIDER_PROP(nativeProperties);
                    if (properties.ulFlags.HasFlag(VDS_PROVIDER_FLAG.VDS_PF_DYNAMIC))
                    {
                        return;
                    }
                }

                // Set before the callback, so a callback that throws still counts as a found
                // provider.
                found = true;
                using (ComInterface<IVdsSwProvider> swProvider = provider.QueryInterface<IVdsSwProvider>())
                {
                    callback(swProvider);
                }
            });

            if (!found)
            {
                // Reached only when every software provider has the dynamic flag, or none exists.
                throw new InvalidOperationException("No provider for basic disks.");
            }
        }

        /// <summary>
        /// One entry per letter A to Z.
        /// </summary>
        public VDS_DRIVE_LETTER_PROP[] QueryDriveLetters()
        {
            _vdsQueue.VerifyIsInQueue();

            // Index 0 is A, so letters[2] describes C.
            var letters = new VDS_DRIVE_LETTER_PROP[26];
            Service.QueryDriveLetters('A', (uint)letters.Length, letters);
            return letters;
        }

        public void Refresh()
        {
            _vdsQueue.VerifyIsInQueue();

            Service.Refresh();
        }

        public void Dispose()
        {
            // A later access to Service loads it again.
            if (_service != null)
            {
                Marshal.ReleaseComObject(_service);
                _service = null;
            }
        }
    }
}
