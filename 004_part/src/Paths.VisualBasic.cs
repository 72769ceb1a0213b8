/*
 * Supplies helpers for text analysis, string conversion and attribute lookup. An analyzer turns
 * field text into tokens, either with a delimiter-based tokenizer or with Lucene's standard chain,
 * which also lowercases and drops stop words. Two TypeConverters map values to and from strings:
 * one between DateTime and a fixed-format UTC string, and one between a delimited string and a
 * List of T, with each element handled by an inner converter. Reflection extensions read the
 * attributes of a given type from a member.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

#pragma warning disable 1591

internal sealed class SeparatorStopAnalyzer : Lucene.Net.Analysis.Analyzer
{
	private readonly char delimiter;
	private readonly bool caseSensitive;
	private readonly Lucene.Net.Util.LuceneVersion version;

	public SeparatorStopAnalyzer(char delimiter, bool caseSensitive = false, Lucene.Net.Util.LuceneVersion version = Lucene.Net.Util.LuceneVersion.LUCENE_30)
	{
		// Rejecting control characters means the delimiter is always a printable or whitespace
		// character.
		if (char.IsControl(delimiter))
		{
			throw new ArgumentException("Parameter cannot be a control character.", "delimiter");
		}

		this.delimiter = delimiter;
		this.caseSensitive = caseSensitive;
		this.version = version;
	}

	protected override Lucene.Net.Analysis.TokenStreamComponents CreateComponents(string fieldName, System.IO.TextReader reader)
	{
		// The tokenizer that reads the input is kept apart from the end of the filter chain,
		// because TokenStreamComponents needs both.
		Lucene.Net.Analysis.Tokenizer source = null;
		Lucene.Net.Analysis.TokenStream ret = null;

		if (caseSensitive)
		{
			ret = source = new CharTokenizer(reader, delimiter);
		}
		else
		{
			// A set with one entry and ignoreCase false, so only a token exactly equal to the
			// delimiter is removed.
			var delimiters = new Lucene.Net.Analysis.Util.CharArraySet(version, 1, false);
			delimiters.Add(delimiter + "");

			ret = source = new Lucene.Net.Analysis.Standard.StandardTokenizer(version, reader);
			ret = new Lucene.Net.Analysis.Standard.StandardFilter(version, ret);
			ret = new Lucene.Net.Analysis.Core.LowerCaseFilter(version, ret);
			// English stop words are dropped after lowercasing, which lets capitalised forms match
			// too.
			ret = new Lucene.Net.Analysis.Core.StopFilter(version, ret, Lucene.Net.Analysis.Core.StopAnalyzer.ENGLISH_STOP_WORDS_SET);
			ret = new Lucene.Net.Analysis.Core.StopFilter(version, ret, delimiters);
		}

		return new Lucene.Net.Analysis.TokenStreamComponents(source, ret);
	}
}

internal sealed class DateTimeFormatConverter : TypeConverter
{
	private readonly string format;

	/// <summary>
	/// With the default pattern, a DateTime is written in UTC with seven fractional-second digits
	/// and a literal Z.
	/// </summary>
	public DateTimeFormatConverter() : this("yyyy-MM-ddTHH:mm:ss.fffffffZ")
	{
	}

	public DateTimeFormatConverter(string format)
	{
		this.format = format;
	}

	public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
	{
		return (sourceType == typeof(string) || sourceType == typeof(DateTime));
	}

	public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
	{
		return (destinationType == typeof(string) || destinationType == typeof(DateTime));
	}

	public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
	{
		if (value == null)
		{
			throw new ArgumentNullException("value");
		}

		// The result type comes from the type of the value, not from the requested type: a
		// DateTime becomes a string and a string becomes a DateTime.
		if (value.GetType() == typeof(DateTime))
		{
			DateTime d = (DateTime) value;
			return d.ToUniversalTime().ToString(format);
		}
		else if (value.GetType() == typeof(string))
		{
			// A null provider means parsing uses the current culture, and the parsed value is then
			// marked as UTC without being shifted.
			var d = DateTime.ParseExact((string) value, format, null);
			return DateTime.SpecifyKind(d, DateTimeKind.Utc);
		}

		// Values of any other type give null rather than an exception.
		return null;
	}

	public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
	{
		if (value == null)
		{
			throw new ArgumentNullException("value");
		}

		// This has the same logic as ConvertFrom, and destinationType is ignored here.
		if (value.GetType() == typeof(DateTime))
		{
			DateTime d = (DateTime) value;
			return d.ToUniversalTime().ToString(format);
		}
		else if (value.GetType() == typeof(string))
		{
			var d = DateTime.ParseExact((string) value, format, null);
			return DateTime.SpecifyKind(d, DateTimeKind.Utc);
		}

		return null;
	}
}

internal static class AttributeHelpers
{
	public static T GetSingleAttribute<T>(this System.Reflection.MemberInfo member, bool inherit)
	{
		// Returns default(T) when the attribute is absent and throws when more than one is found.
		return member.GetAttributes<T>(inherit).SingleOrDefault();
	}

	public static T[] GetAttributes<T>(this System.Reflection.MemberInfo member, bool inherit)
	{
		return member.GetCustomAttributes(typeof(T), inherit).Cast<T>().ToArray();
	}

	/// <summary>
	/// This is not an extension method; it checks an attribute array that has already been fetched.
	/// </summary>
	public static bool Any<T>(object[] attributes)
	{
		return attributes.OfType<T>().Any();
	}
}

internal sealed class DelimitedListConverter<T> : TypeConverter where T : new()
{
	private readonly char delimiter;
	/// <summary>
	/// Converts each element between its string form and T.
	/// </summary>
	private readonly TypeConverter valueConverter;

	public DelimitedListConverter(TypeConverter valueConverter, char delimiter)
	{
		if (valueConverter == null)
		{
			throw new ArgumentNullException("valueConverter");
		}

		if (char.IsControl(delimiter))
		{
			throw new ArgumentException("Parameter cannot be a control character.", "delimiter");
		}

		this.valueConverter = valueConverter;
		this.delimiter = delimiter;
	}

	public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
	{
		return sourceType == typeof(string);
	}

	public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
	{
		return destinationType == typeof(string);
	}

	public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
	{
		if (value == null)
		{
			throw new ArgumentNullException("value");
		}

		if (value is string)
		{
			var ret = value as string;
			// An empty string gives an empty list, so an empty collection written out by ConvertTo
			// reads back the same.
			if (ret.Length == 0)
			{
				return new List<T>();
			}

			// Empty pieces are discarded: with ',' the input "a,,b" yields two elements.
			return ret.Split(new char[] { delimiter }, StringSplitOptions.RemoveEmptyEntries).Select(x => (T) valueConverter.ConvertFrom(x)).Cast<T>().ToList();
		}

		return null;
	}

	public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
	{
		if (value == null)
		{
			throw new ArgumentNullException("value");
		}

		if (typeof(ICollection<T>).IsAssignableFrom(value.GetType()))
		{
			var coll = value as ICollection<T>;
			// Elements are joined with the delimiter, for example 1 and 2 give "1,2". Values that
			// are not an ICollection of T give null.
			return string.Join("" + delimiter, coll.Select(x => valueConverter.ConvertToString(x)));
		}

		return null;
	}
}

#pragma warning restore 1591
