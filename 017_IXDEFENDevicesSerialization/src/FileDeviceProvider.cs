/*
 * Loads a gzip-compressed device XML file, as produced by FileDeviceWriter, entirely into memory
 * and serves it as a device provider. The constructor builds the device and class collections over
 * the loaded document. It then adds a file-location property to the in-memory root device, which
 * FileDevice uses to name that device. If anything in loading fails, the file stream is disposed
 * and the exception rethrown. Event sources are no-op objects, the interface collection is always
 * empty, and the remaining members throw.
 */
using IXDEFEN.Core;
using System;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;

namespace IXDEFEN.Devices.Serialization
{
    public class FileDeviceProvider : Disposable, IDeviceProvider
    {
        private readonly FileStream _fileStream;

        public XNamespace Namespace { get; } = "http://schemas.zenvatra.io/deviceexplorer/2021-04-04";

        public FileDeviceProvider(string filePath)
        {
            FilePath = filePath;
            // If OpenRead throws, no stream exists yet and the catch block is never reached.
            _fileStream = System.IO.File.OpenRead(filePath);
            try
            {
                // Disposing the GZipStream also closes _fileStream, because leaveOpen isn't set.
                // The later Dispose call on the FileStream is then a repeat, which FileStream
                // allows.
                using (var gZipStream = new GZipStream(this._fileStream, CompressionMode.Decompress))
                {
                    Document = XDocument.Load(gZipStream);

                    // The collections hold references to elements of Document, so the property
                    // injection below is visible through them.
                    Devices = new FileDeviceCollection(Document.Root.Element(Document.Root.GetDefaultNamespace() + "Devices"));
                    DeviceClasses = new FileDeviceClassesCollection(Document.Root.Element(Document.Root.GetDefaultNamespace() + "Classes"));

                    // This must follow the collection setup and runs on the loaded document only,
                    // so the file on disk is never changed. It throws if the root device or its
                    // Properties element is missing, and the catch then disposes and rethrows.
                    EnsureRootDeviceProperties(filePath);
                }
            }
            catch {
                // don't leak things if the file cannot be parsed, so dispose the file stream and rethrow
                Dispose();
                throw;
            }
        }

        private void EnsureRootDeviceProperties(string filePath)
        {
            var rootDeviceElement = this.Document.Root.Element(Document.Root.GetDefaultNamespace() + "Devices").Element(Document.Root.GetDefaultNamespace() + "Device");
            var propertiesElement = rootDeviceElement.Element(Document.Root.GetDefaultNamespace() + "Properties");

            // apply the serialized devices file location as a pseudo device property, so that the client can treat this serialized device the same as a device instance 
            // and use clients/controllers to display on screen
            var propertyKey = $"{PropertyKeys.DEVPKEY_IXDEFEN_SerializedDevicesFileLocation.Category:B},{PropertyKeys.DEVPKEY_IXDEFEN_SerializedDevicesFileLocation.ID}";
            propertiesElement.Add(new XElement(propertiesElement.GetDefaultNamespace() + "Property",
                new XAttribute("Key", propertyKey),
                new XAttribute("Type", "String"),
                filePath
               ));
        }

        public IDeviceClassCollection DeviceClasses { get; }

        public IDeviceCollection Devices { get; }

        public IDeviceInterfaceClassCollection DeviceInterfaceClasses => throw new NotImplementedException();

        /// <summary>
        /// A new, always-empty collection is created on each access.
        /// </summary>
        public IDeviceInterfaceCollection DeviceInterfaces => new DeviceInterfaceCollection();

        public XDocument Document { get; }
        public string FilePath { get; }

        public IDeviceEventsSource CreateDeviceEventsSource()
        {
            return new DeviceEventsSource();
        }

        public IDeviceInterfaceEventsSource CreateDeviceInterfaceEventsSource(Guid deviceInterfaceClass)
        {
            return new DeviceInterfaceEventsSource();
        }

        public IDeviceInterfaceInstanceEventsSource CreateDeviceInterfaceInstanceEventsSource(IDeviceInterface deviceInterface)
        {
            throw new NotImplementedException();
        }

        public void Start()
        {
            // nothing to do
        }

        protected override void Dispose(bool disposing)
        {
            // This only releases the file stream, and the loaded document stays usable after
            // disposal.
            _fileStream?.Dispose();
        }
    }
}
