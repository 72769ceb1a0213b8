using System;
using System.Windows;
using FilePort.Core.Model;

namespace Views
{
	/// <summary>
	/// The program's start: one copy for each user, showing the search window over the user's
	/// profile folder.
	/// </summary>
	public partial class
	App
	:
	Application
	{
		protected override void
		OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			
			// Another copy already runs for this user.
			if (!SingleInstanceGuard.Instance().IsFirstInstance()) {
				Shutdown();
				
				return;
			}
			
			var
			profile =
			Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			
			var
			search =
			SearchDialog.Instance();
			
			((SearchViewModel2) search.DataContext).Locations.Add(new LocationViewModel(new Location {
				Id = 1,
				Name = System.IO.Path.GetFileName(profile),
				Path = profile
			}));
			search.Show();
		}
	}
}
