/*
 * Singleton that merges volume arrivals and departures from two sources into event-aggregator
 * messages. One source is the injected storage provider and the other is an ImagedVolumesService
 * created here. An arrival is forwarded only if its file system name is in a fixed list, while
 * departures are forwarded unfiltered. SupportedVolumes returns a snapshot of ready, mounted,
 * supported provider volumes followed by every imaged volume.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Caliburn.Micro;

using MainApp.Messages;

using IXDEFEN.Core;
using IXDEFEN.Devices.Storage;
using IXDEFEN.RocketApp;

namespace MainApp.Library
{
    [Singleton]
    internal class VolumeInfosService : Disposable, IStartable
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IStorageProvider _storageProvider;
        private readonly ImagedVolumesService _imagedVolumesService;

        public VolumeInfosService(IEventAggregator eventAggregator, IStorageProvider storageProvider)
        {
            _eventAggregator = eventAggregator;
            _storageProvider = storageProvider;
            _imagedVolumesService = new ImagedVolumesService();
        }

        protected override void Dispose(bool disposing)
        {
            // Both sources are disposed, including the injected storage provider, so this service
            // owns it.
            _imagedVolumesService.Dispose();
            _storageProvider.Dispose();
        }

        public void Start()
        {
            // Handlers are attached before each source starts, so arrivals raised during Start
            // reach them.
            _imagedVolumesService.VolumeArrived += OnVolumeArrived;
            _imagedVolumesService.VolumeDeparted += OnVolumeDeparted;
            _imagedVolumesService.Start();

            _storageProvider.VolumeArrived += OnVolumeArrived;
            _storageProvider.VolumeDeparted += OnVolumeDeparted;
            _storageProvider.Start();
        }

        void OnVolumeDeparted(object sender, VolumeEventArgs e)
        {
            // The message is published on whichever thread raised the source event.
            _eventAggregator.PublishOnCurrentThreadAsync(new VolumeRemovedMessage(e.Volume));
        }

        void OnVolumeArrived(object sender, VolumeEventArgs e)
        {
            // Imaged volumes pass through this filter on arrival, although SupportedVolumes adds
            // them without filtering.
            if (!IsSupported(e.Volume))
                return;

            _eventAggregator.PublishOnCurrentThreadAsync(new VolumeArrivedMessage(e.Volume));
        }

        bool IsSupported(IVolume volume)
        {
            var supportedFileSystemNames = new string[]
            {
                "HFS", "HFS+", "HFSJ", "HFSX", "HFSXJ", "APFS"
            };
            // The match is exact and case-sensitive, so "hfs+" is rejected while "HFS+" passes.
            return supportedFileSystemNames.Contains(volume.FileSystemName);
        }

        #region Public Methods

        /// <summary>
        /// ToList evaluates the query immediately, so each read returns a new list that does not
        /// track later changes.
        /// </summary>
        public IEnumerable<IVolume> SupportedVolumes =>
            _storageProvider.Volumes
                            .Where(v => v.IsReady && v.MountPoints.Any())
                            .Where(v => IsSupported(v))
                            .Concat(_imagedVolumesService.ImagedVolumes)
                            .ToList();

        #endregion
    }

}
