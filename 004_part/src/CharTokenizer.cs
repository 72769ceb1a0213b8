#pragma warning disable 1591

/// <summary>
/// Splits text on one delimiter only: each token is a run of characters other than the delimiter,
/// with case kept.
/// </summary>
internal sealed class CharTokenizer : Lucene.Net.Analysis.Util.CharTokenizer
{
	private readonly char delimiter;

	public CharTokenizer(System.IO.TextReader reader, char delimiter) : base(Lucene.Net.Util.LuceneVersion.LUCENE_48, reader)
	{
		this.delimiter = delimiter;
	}

	protected override bool IsTokenChar(int c)
	{
		return c != delimiter;
	}
}

#pragma warning restore 1591
