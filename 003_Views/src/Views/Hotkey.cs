using System.Text;
using System.Windows.Input;

namespace FilePort.Core.Model
{
	/// <summary>
	/// A key combination, such as Ctrl+Shift+F.
	/// </summary>
	public sealed class
	Hotkey
	{
		/// <summary>
		/// No key and no modifiers.
		/// </summary>
		public static readonly Hotkey
		Empty =
		new Hotkey();
		
		public Key
		Key
		{
			get; set;
		}
		
		public ModifierKeys
		Modifiers
		{
			get; set;
		}
		
		/// <summary>
		/// The text the hotkey box shows: modifiers then the key, "Ctrl+Shift+F"; empty for Empty.
		/// </summary>
		public override string
		ToString()
		{
			var
			text =
			new StringBuilder();
			
			if ((Modifiers & ModifierKeys.Control) != 0) {
				text.Append("Ctrl+");
			}
			if ((Modifiers & ModifierKeys.Shift) != 0) {
				text.Append("Shift+");
			}
			if ((Modifiers & ModifierKeys.Alt) != 0) {
				text.Append("Alt+");
			}
			if ((Modifiers & ModifierKeys.Windows) != 0) {
				text.Append("Win+");
			}
			if (Key != Key.None) {
				text.Append(Key);
			}
			
			return text.ToString();
		}
	}
}
