/*
 * Supplies the title and icon for one volume entry, reading both from the shell for the volume's
 * first mount point. Loading the view starts a background read of both. A label-change message for
 * that same mount point refreshes only the title, on the UI thread.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;

using Caliburn.Micro;

using MainApp.Messages;

using IXDEFEN.Devices.Storage;
using IXDEFEN.Shell;

namespace MainApp.ViewModels
{
    internal class DriveItemViewModel
        : Screen
        , IHandle<DriveLabelChanged>
    {
        private ImageSource _imageSource;
        private string _title;

        public DriveItemViewModel(IEventAggregator eventAggregator,
                                  IVolume volume,
                                  GroupViewModel group)
        {
            Volume = volume;
            Group = group;
            eventAggregator.SubscribeOnUIThread(this);
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            UpdateAsync();
        }

        public IVolume Volume { get; }

        public GroupViewModel Group { get; }

        internal void Activate()
        {
        }

        /// <summary>
        /// Null for a volume with no mount points; the title and icon then stay unset.
        /// </summary>
        public string Path => Volume.MountPoints.FirstOrDefault();

        public ImageSource Icon
        {
            get => _imageSource;
            private set => Set(ref _imageSource, value);
        }

        public string Title
        {
            get => _title;
            private set => Set(ref _title, value);
        }

        /// <summary>
        /// Runs on the thread pool and queries the shell twice, once for each value.
        /// </summary>
        private void UpdateAsync() => Task.Run(() =>
        {
            if (Path is not null)
            {
                Title = SHFileInfo.ForPath(Path).DisplayName;
                Icon = SHFileInfo.ForPath(Path).LargeIcon;
            }
        });

        public Task HandleAsync(DriveLabelChanged message, CancellationToken cancellationToken)
        {
            // Compares only against the first mount point, by string equality, so a change on
            // another mount point of the same volume is ignored.
            if (message.MountPoint == Path)
            {
                Title = SHFileInfo.ForPath(Path).DisplayName;
            }

            return Task.CompletedTask;
        }
    }
}
