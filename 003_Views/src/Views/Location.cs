using System;
using System.Security.Cryptography;
using System.Text;

namespace FilePort.Core.Model
{
	/// <summary>
	/// A folder tree that searches look in.
	/// </summary>
	public sealed class
	Location
	{
		public long
		Id
		{
			get; set;
		}
		
		public string
		Name
		{
			get; set;
		}
		
		public string
		Path
		{
			get; set;
		}
		
		/// <summary>
		/// The SHA-256 hash of Path's UTF-8 text, in hex; null while Path is null.
		/// </summary>
		public string
		PathHash
		{
			get {
				if (Path == null) {
					return null;
				}
				
				using (var sha256 = SHA256.Create()) {
					return BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(Path))).Replace("-", string.Empty);
				}
			}
		}
	}
}
