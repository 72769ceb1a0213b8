using System.Globalization;

/// <summary>
/// Stand-in for the code's hidden-string loader, whose strings are kept from the reader. It decodes
/// nothing and holds no text: lb gives back the id's own text.
/// </summary>
internal static class ResourceStrings
{
	internal static string
	lb(int id)
	{
		return id.ToString(CultureInfo.InvariantCulture);
	}
}
