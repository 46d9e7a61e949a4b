/*
 * Holds one selectable item as its numeric ID, a category and a name, all set once in the
 * constructor and read-only afterwards.
 */
using Caliburn.Micro;

namespace MainApp.Modules.MountSelector.ViewModels
{
	public class MountItemViewModel : Screen
	{
		public MountItemViewModel(ulong itemID, string category, string name)
		{
			this.ItemID = itemID;
			this.Category = category;
			this.Name = name;
		}

		public ulong ItemID { get; }
		public string Category { get; }
		public string Name { get; }
	}
}
