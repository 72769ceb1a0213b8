/*
 * Holds the code-behind for three Metro windows. SearchDialog and HotkeyDialog are each created
 * lazily as a single shared window, and each one replaces its Lazy when it closes. Each reaches
 * its view model through DataContext with an as-cast, so that view model is null if DataContext
 * holds some other type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using FilePort.Core.Model;

namespace Views
{
	/// <summary>
	/// Interaction logic for SearchDialog.xaml
	/// </summary>
	public sealed partial class
	SearchDialog
	:
	MahApps.Metro.Controls.MetroWindow
	{
		private static Lazy<SearchDialog>
		instance =
		new Lazy<SearchDialog>
			(() => new SearchDialog());
		
		private
		SearchDialog()
		{
			InitializeComponent();
			
			// ViewModel reads DataContext, so this call comes after InitializeComponent.
			ViewModel.cr();
		}

		public static SearchDialog
		Instance()
		{
			return instance.Value;
		}
		
		private SearchViewModel2
		ViewModel
		{
			get {
				return DataContext as SearchViewModel2;
			}
		}
		
		public IntPtr
		GetCommonDialogHandle()
		{
			return ViewModel.CommonDialogHandle;
		}
		
		public void
		SetCommonDialogHandle(IntPtr handle)
		{
			ViewModel.CommonDialogHandle = handle;
		}

		protected override void
		OnClosed(EventArgs e)
		{
			// A closed WPF window cannot be shown again, so a fresh Lazy makes the next Instance()
			// call build a new dialog rather than return this one.
			instance = new Lazy<SearchDialog>
				(() => new SearchDialog());
			
			base.OnClosed(e);
		}
		
		public void
		RunSearch()
		{
			ViewModel.cr();
			ViewModel.SearchCommand.Execute(ViewModel.Session.SearchText);
		}
		
		private void
		SearchBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter searches for the text in the box.
			if (e.Key == Key.Enter) {
				RunSearch();
			}
		}
	}



	public sealed partial class
	HelpWindow
	:
	MahApps.Metro.Controls.MetroWindow
	{
		public
		HelpWindow()
		{
			InitializeComponent();
		}
	}

	public sealed partial class
	HotkeyDialog
	:
	MahApps.Metro.Controls.MetroWindow
	{
		private static Lazy<HotkeyDialog>
		instance =
		new Lazy<HotkeyDialog>
			(() => new HotkeyDialog());

		private
		HotkeyDialog()
		{
			InitializeComponent();
		}
		
		public static HotkeyDialog
		Instance()
		{
			return instance.Value;
		}

		private HotkeyViewModel
		ViewModel
		{
			get {
				return DataContext as HotkeyViewModel;
			}
		}

		protected override void
		OnClosed(EventArgs e)
		{
			instance = new Lazy<HotkeyDialog>
				(() => new HotkeyDialog());
			
			base.OnClosed(e);
		}

		private void
		hotkeyTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;
			
			// While Alt is held, WPF reports Key.System and puts the real key in SystemKey, so
			// Alt+F is stored as F.
			Key key = e.Key == Key.System ? e.SystemKey : e.Key;
			
			ModifierKeys modifiers = Keyboard.Modifiers;
			
			// Only a bare Escape clears the hotkey, while Ctrl+Escape falls through and is stored.
			if (key == Key.Escape && modifiers == ModifierKeys.None) {
				ViewModel.Hotkey = Hotkey.Empty;
				
				return;
			}
			
			// A modifier pressed on its own is ignored, so pressing Ctrl and then K stores K with
			// Control.
			if (
				key == Key.LeftShift ||
				key == Key.RightShift ||
				key == Key.LeftCtrl ||
				key == Key.RightCtrl ||
				key == Key.LeftAlt ||
				key == Key.RightAlt ||
				key == Key.LWin ||
				key == Key.RWin
			) {
				return;
			}
			
			// Update hotkey
			
			var
			viewModel =
			ViewModel;
			
			var
			hotkey =
			new Hotkey();
			
			hotkey.Key = key;
			hotkey.Modifiers = Keyboard.Modifiers;
			viewModel.Hotkey = hotkey;
		}
	}
}
