/*
 * Holds the state shared by the wizard's pages: the volume, whether snapshots are being mounted,
 * and the selected ID. The page list starts with a selection page that receives this instance.
 */
using System.Collections.ObjectModel;
using Caliburn.Micro;
using MainApp.Library;
using IXDEFEN.Wizards;

namespace MainApp.Modules.MountSelector.ViewModels
{
	class MountWizardViewModel : Screen
	{
		public ObservableCollection<IPage> Pages { get; } = new ObservableCollection<IPage>();

		public MountWizardViewModel(ApfsVolume apfsVolume, bool asSnapshots)
		{
			this.ApfsVolume = apfsVolume;
			this.AsSnapshots = asSnapshots;

			this.Pages.Add(new SelectMountViewModel(this));
		}

		public ApfsVolume ApfsVolume { get; }
		public bool AsSnapshots { get; }

		public ulong SelectedID { get; set; }
	}
}
