/*
 * Wizard page listing either the container's volumes or the current volume plus its snapshots,
 * chosen by the wizard's AsSnapshots flag. The selected item's ID goes straight to the wizard, and
 * the page takes over Finish and Cancel: Finish stays disabled while the selection is what is
 * already mounted, and otherwise opens the progress page.
 */
using System.Collections.Generic;
using System.Linq;
using MainApp.Library;
using MainApp.Properties;
using IXDEFEN.Wizards;

namespace MainApp.Modules.MountSelector.ViewModels
{
	internal class SelectMountViewModel : Caliburn.Micro.Screen, IPage
	{
		public SelectMountViewModel(MountWizardViewModel wizard) {
			_wizard = wizard;

			Title = wizard.AsSnapshots ? Resources.MountSelectTitleSnapshot : Resources.MountSelectTitleVolume;
			Details = wizard.AsSnapshots ? Resources.MountSelectDetailsSnapshot : Resources.MountSelectDetailsVolume;

			if (wizard.AsSnapshots)
			{
				// Snapshot mode puts the current volume first under ID 0, then the snapshots in
				// SnapshotsInVolume's order.
				var itemViewModelImageVolume = new[] { new MountItemViewModel(0, Resources.MountCategoryVolume, wizard.ApfsVolume.CurrentVolume.Name) };
				var itemViewModelImageSnapshots = wizard.ApfsVolume.SnapshotsInVolume.Select(snapshot => new MountItemViewModel(snapshot.SnapshotID, Resources.MountCategorySnapshots, snapshot.Name));

				MountItems = itemViewModelImageVolume.Concat(itemViewModelImageSnapshots).ToArray();
				// With no current snapshot the null ID matches no item, so the volume entry is
				// selected.
				SelectedItem = MountItems.FirstOrDefault(item => item.ItemID == wizard.ApfsVolume.CurrentSnapshot?.SnapshotID) ?? MountItems.First();
			}
			else
			{
				MountItems = wizard.ApfsVolume.VolumesInContainer.Select(volume => new MountItemViewModel(volume.VolumeID, Resources.MountCategoryApfsVolumes, volume.Name)).ToArray();
				// Assigning here runs the setter, so the wizard's SelectedID is set before the
				// page is shown; if no volume matches, nothing is selected.
				SelectedItem = MountItems.FirstOrDefault(item => item.ItemID == wizard.ApfsVolume.CurrentVolume.VolumeID);
			}
		}

		public MountItemViewModel SelectedItem {
			get => _selectedItem;
			set {
				// Set reports whether the value changed, so picking the same item again neither
				// rewrites SelectedID nor rechecks Finish.
				if (Set(ref _selectedItem, value))
				{
					_wizard.SelectedID = _selectedItem.ItemID;

					CheckToDisableMountingSelectedItem();
				}
			}
		}

		public string Title { get; }
		public string Details { get; }

		public IEnumerable<MountItemViewModel> MountItems { get; }

		public void Initialize(IPageContext context)
		{
			_pageContext = context;

			_pageContext.Navigator.Elements.Finish.Text = Resources.MountSelectFinishButton;

			// The context is stored first so this check, skipped while the constructor set the
			// selection, now takes effect.
			CheckToDisableMountingSelectedItem();

			// Claim the Finish instead of using the IPage.IsFinishPage so it doesn't get set the disabled state.
			_pageContext.Navigator.Elements.Finish.Invoked += (sender, e) => {

				// Disable this explicitly since we're doing our own thing.
				_pageContext.Navigator.Elements.Finish.State = NavigationElementState.Disabled;

				// After a click on the current item Finish stays disabled and nothing else happens
				// until the selection changes.
				if (IsSelectedItemCurrentItem)
					return;

				_pageContext.Navigator.NavigateTo(new ProgressViewModel(_wizard), NavigateOptions.NewNavigation);
			};

			// Claim the Cancel instead of using the IPage.IsCancelPage.
			_pageContext.Navigator.Elements.Cancel.Invoked += (sender, e) => {
				_wizard.TryCloseAsync();
			};
		}

		private void CheckToDisableMountingSelectedItem()
		{
			if (_pageContext is null)
				return;

			if (IsSelectedItemCurrentItem)
				_pageContext.Navigator.Elements.Finish.State = NavigationElementState.Disabled;
			else
				_pageContext.Navigator.Elements.Finish.State = NavigationElementState.Enabled;
		}

		private bool IsSelectedItemCurrentItem
		{
			get {
				var itemId = SelectedItem.ItemID;

				// When there is no current snapshot, the ?? 0 makes the ID-0 volume entry count as
				// current.
				if (_wizard.AsSnapshots)
					return (_wizard.ApfsVolume.CurrentSnapshot?.SnapshotID ?? 0) == itemId;
				else
					return _wizard.ApfsVolume.CurrentVolume.VolumeID == itemId;
			}
		}

		private readonly MountWizardViewModel _wizard;

		private IPageContext _pageContext;
		private MountItemViewModel _selectedItem;
	}
}
