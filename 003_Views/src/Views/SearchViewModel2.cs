using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using FilePort.Core.Data;
using FilePort.Core.Model;

namespace Views
{
	/// <summary>
	/// The search window's view model: the locations a search looks in, and the search itself.
	/// </summary>
	public sealed class
	SearchViewModel2
	:
	ViewModelBase
	{
		private LocationViewModel selectedLocation;
		
		public
		SearchViewModel2()
		{
			Session = new SearchViewModel();
			Locations = new ObservableCollection<LocationViewModel>();
			SearchCommand = new RelayCommand<string>(Search);
		}
		
		/// <summary>
		/// The state of the search: its text, what it found and the selected folder.
		/// </summary>
		public SearchViewModel
		Session
		{
			get; private set;
		}
		
		public ObservableCollection<LocationViewModel>
		Locations
		{
			get; private set;
		}
		
		/// <summary>
		/// The location chosen in the scope list; while none is, a search looks in every location.
		/// </summary>
		public LocationViewModel
		SelectedLocation
		{
			get {
				return selectedLocation;
			}
			
			set {
				Set(ref selectedLocation, value);
			}
		}
		
		public IntPtr
		CommonDialogHandle
		{
			get; set;
		}
		
		/// <summary>
		/// Searches for folders whose name holds the text it is given, case ignored.
		/// </summary>
		public RelayCommand<string>
		SearchCommand
		{
			get; private set;
		}
		
		/// <summary>
		/// Clears the last result: no folders, none selected.
		/// </summary>
		public void
		cr()
		{
			Session.SearchResult = SearchResult.Empty;
			Session.SelectedItem = null;
		}
		
		private void
		Search(string text)
		{
			Session.SearchText = text;
			Session.SearchActive = true;
			
			var
			found =
			new List<Folder>();
			
			// An empty text finds nothing.
			if (!string.IsNullOrEmpty(text)) {
				var
				locations =
				SelectedLocation != null ? new[] { SelectedLocation } : Locations.ToArray();
				
				foreach (var location in locations) {
					Find(location.Path, text, found);
				}
			}
			
			Session.SearchResult = found.Count == 0 ? SearchResult.Empty : new SearchResult(found);
		}
		
		private static void
		Find(string path, string text, List<Folder> found)
		{
			string[] folders;
			
			// A folder that can't be read is passed over, as is what lies below it.
			try {
				folders = Directory.GetDirectories(path);
			} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
				return;
			}
			
			foreach (var folder in folders) {
				var
				name =
				System.IO.Path.GetFileName(folder);
				
				if (name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0) {
					found.Add(new Folder(name, folder));
				}
				
				Find(folder, text, found);
			}
		}
	}
}
