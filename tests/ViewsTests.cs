using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using FilePort.Core.Data;
using FilePort.Core.Model;
using Microsoft.Win32;
using Views;
using Xunit;

namespace Security.Tests
{
    public class ViewsTests : IDisposable
    {
        /// <summary>
        /// A fresh tree for each test instance, deleted in Dispose.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N"));
        private readonly SearchViewModel2 search = new SearchViewModel2();

        public ViewsTests()
        {
            // The names differ in case and depth, so both case folding and nested folders are
            // exercised.
            foreach (var folder in new[] { "a/Projects/ProjectAlpha", "a/photos/PROJECT-B", "b/project-notes", "b/misc" })
                Directory.CreateDirectory(Path.Combine(root, folder));
            search.Locations.Add(new LocationViewModel(new Location { Id = 1, Name = "a", Path = Path.Combine(root, "a") }));
            search.Locations.Add(new LocationViewModel(new Location { Id = 2, Name = "b", Path = Path.Combine(root, "b") }));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Ordinal order puts uppercase before lowercase: PROJECT-B, ProjectAlpha, Projects,
        /// project-notes.
        /// </summary>
        private string[] Found() => search.Session.SearchResult.Folders.Select(folder => folder.Name).OrderBy(name => name, StringComparer.Ordinal).ToArray();

        [Fact]
        public void Search_finds_folders_whose_name_holds_the_text_in_any_case()
        {
            // With no location selected, both locations are searched.
            search.SearchCommand.Execute("project");
            Assert.Equal(new[] { "PROJECT-B", "ProjectAlpha", "Projects", "project-notes" }, Found());
            Assert.Equal("project", search.Session.SearchText);
            Assert.True(search.Session.SearchActive);
            Assert.Equal(Path.Combine(root, "b", "project-notes"), search.Session.SearchResult.Folders.Single(folder => folder.Name == "project-notes").Path);

            // Selecting the second location limits the search to it. The upper-case text still
            // matches lower-case names.
            search.SelectedLocation = search.Locations[1];
            search.SearchCommand.Execute("PROJECT");
            Assert.Equal(new[] { "project-notes" }, Found());
        }

        [Fact]
        public void Search_for_no_match_or_no_text_gives_the_empty_result()
        {
            // A location whose path does not exist must not make the search throw.
            search.Locations.Add(new LocationViewModel(new Location { Name = "gone", Path = Path.Combine(root, "missing") }));
            search.SearchCommand.Execute("nothing like it");
            // A search with no match gives the shared SearchResult.Empty instance, not a new empty
            // result.
            Assert.Same(SearchResult.Empty, search.Session.SearchResult);
            search.SearchCommand.Execute(string.Empty);
            Assert.Same(SearchResult.Empty, search.Session.SearchResult);
        }

        [Fact]
        public void The_window_clears_the_last_result_and_searches_the_session_text()
        {
            search.SearchCommand.Execute("misc");
            search.Session.SelectedItem = search.Session.SearchResult.Folders[0];

            // cr resets the result to SearchResult.Empty and clears the selection.
            search.cr();
            Assert.Same(SearchResult.Empty, search.Session.SearchResult);
            Assert.Null(search.Session.SelectedItem);

            // SearchDialog.RunSearch: cr, then SearchCommand with Session.SearchText.
            search.Session.SearchText = "alpha";
            // "alpha" matches "ProjectAlpha", so the text may sit anywhere in the name, in any
            // case.
            search.cr();
            search.SearchCommand.Execute(search.Session.SearchText);
            Assert.Equal(new[] { "ProjectAlpha" }, Found());
        }

        [Fact]
        public void A_new_hotkey_raises_its_change_and_shows_its_keys()
        {
            var hotkeys = new HotkeyViewModel();
            var changes = new List<string>();
            // The handler reads Hotkey when the event fires, so each record shows the value
            // already set.
            hotkeys.PropertyChanged += (sender, e) => changes.Add(e.PropertyName + "=" + hotkeys.Hotkey);

            hotkeys.Hotkey = new Hotkey { Key = Key.F, Modifiers = ModifierKeys.Control | ModifierKeys.Shift };
            hotkeys.Hotkey = new Hotkey { Key = Key.F5, Modifiers = ModifierKeys.Alt | ModifierKeys.Windows };
            hotkeys.Hotkey = Hotkey.Empty;
            // Assigning Empty a second time raises nothing. Modifiers are shown before the key in
            // the order Ctrl, Shift, Alt, Win, and Empty shows as empty text.
            hotkeys.Hotkey = Hotkey.Empty;
            Assert.Equal(new[] { "Hotkey=Ctrl+Shift+F", "Hotkey=Alt+Win+F5", "Hotkey=" }, changes);
        }

        private static List<string> Changes(GalaSoft.MvvmLight.ViewModelBase viewModel)
        {
            var changes = new List<string>();
            viewModel.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
            return changes;
        }

        [Fact]
        public void SearchViewModel_setters_raise_once_for_a_new_value_only()
        {
            var state = new SearchViewModel();
            var changes = Changes(state);
            var result = new SearchResult(new[] { new Folder("f", "/f") });

            // Each pair sets the same value twice, and only the first assignment raises.
            state.SearchActive = true; state.SearchActive = true;
            state.SearchText = "x"; state.SearchText = "x";
            state.SearchResult = result; state.SearchResult = result;
            state.SelectedItem = result.Folders[0]; state.SelectedItem = result.Folders[0];
            Assert.Equal(new[] { "SearchActive", "SearchText", "SearchResult", "SelectedItem" }, changes);

            // Null text is kept as an empty string.
            state.SearchText = null;
            Assert.Equal(string.Empty, state.SearchText);
            Assert.NotEqual(Guid.Empty, state.SearchSessionId);
        }

        [Fact]
        public void LocationViewModel_raises_after_the_model_holds_the_new_value()
        {
            var location = new LocationViewModel(new Location { Id = 7, Name = "old", Path = "/old" });
            var seen = new List<string>();
            // The handler reads both values when the event fires. "Name:new:/old" shows the model
            // holds the new name before the event, while Path is still unchanged.
            location.PropertyChanged += (sender, e) => seen.Add(e.PropertyName + ":" + location.Name + ":" + location.Path);
            var oldHash = location.PathHash;

            location.Name = "new"; location.Name = "new";
            location.Path = "/new"; location.Path = "/new";
            location.IndexingInProcess = true; location.IndexingInProcess = true;
            location.NewFolders = 3; location.NewFolders = 3;
            location.RemovedFolders = 2; location.RemovedFolders = 2;

            // A Path change also raises DisplayPath, after Path.
            Assert.Equal(new[] { "Name:new:/old", "Path:new:/new", "DisplayPath:new:/new", "IndexingInProcess:new:/new", "NewFolders:new:/new", "RemovedFolders:new:/new" }, seen);
            Assert.Equal("new", location.Model.Name);
            // PathHash is 64 uppercase hex digits (32 bytes) and depends on Path alone: a view
            // model given only "/new" gets the same hash.
            Assert.Matches("^[0-9A-F]{64}$", location.PathHash);
            Assert.NotEqual(oldHash, location.PathHash);
            Assert.Equal(new LocationViewModel(new Location { Path = "/new" }).PathHash, location.PathHash);
            Assert.Throws<ArgumentNullException>(() => new LocationViewModel(null));
        }

        [Fact]
        public void AutoStart_writes_and_removes_the_run_value()
        {
            // This writes to the Run key of the current user running the tests.
            const string run = @"Software\Microsoft\Windows\CurrentVersion\Run";
            Assert.True(AutoStartManager.SetAutoStart(true));
            using (var key = Registry.CurrentUser.OpenSubKey(run))
                Assert.Equal(typeof(AutoStartManager).Assembly.Location, key.GetValue("FilePort"));

            Assert.True(AutoStartManager.SetAutoStart(false));
            using (var key = Registry.CurrentUser.OpenSubKey(run))
                Assert.DoesNotContain("FilePort", key.GetValueNames());
            // Removing a value that is already gone still returns true.
            Assert.True(AutoStartManager.SetAutoStart(false));
        }

        [Fact]
        public void ListHelper_gives_the_first_item_or_default()
        {
            Assert.Equal("x", ListHelper.FirstOrDefault(new List<string> { "x", "y" }));
            Assert.Null(ListHelper.FirstOrDefault(new List<string>()));
            // An empty list of a value type gives its default, 0.
            Assert.Equal(0, ListHelper.FirstOrDefault(new List<int>()));
            Assert.Throws<ArgumentNullException>(() => ListHelper.FirstOrDefault<int>(null));
        }
    }
}
