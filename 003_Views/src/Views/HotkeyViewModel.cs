using GalaSoft.MvvmLight;
using FilePort.Core.Model;

namespace Views
{
	/// <summary>
	/// The hotkey dialog's view model: the hotkey it records.
	/// </summary>
	public sealed class
	HotkeyViewModel
	:
	ViewModelBase
	{
		private Hotkey hotkey = Hotkey.Empty;
		
		public Hotkey
		Hotkey
		{
			get {
				return hotkey;
			}
			
			set {
				Set(ref hotkey, value);
			}
		}
	}
}
