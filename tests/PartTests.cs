using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Lucene.Net.Analysis.TokenAttributes;
using Xunit;

namespace Security.Tests
{
    public class PartTests
    {
        /// <summary>
        /// Reset must come before the first IncrementToken and End after the last. The term
        /// attribute is updated in place, so it is read inside the loop.
        /// </summary>
        private static string Tokens(Lucene.Net.Analysis.Analyzer analyzer, string text)
        {
            var tokens = new List<string>();
            using (var stream = analyzer.GetTokenStream("field", new StringReader(text)))
            {
                var term = stream.AddAttribute<ICharTermAttribute>();
                stream.Reset();
                while (stream.IncrementToken())
                    tokens.Add(term.ToString());
                stream.End();
            }
            return string.Join("|", tokens);
        }

        [Fact]
        public void Analyzer_lowercases_and_drops_stop_words_and_the_delimiter()
        {
            // "The" and "and" are dropped as stop words, and "lazy-dog" splits at the hyphen as
            // well as at the delimiter.
            Assert.Equal("quick|brown|fox|lazy|dog", Tokens(new SeparatorStopAnalyzer(','), "The Quick, brown FOX and the lazy-dog"));
            // The standalone X is dropped, but the x inside "Box" and "fox" does not split those
            // words.
            Assert.Equal("box|fox", Tokens(new SeparatorStopAnalyzer('x'), "Box X fox"));
        }

        [Fact]
        public void Analyzer_case_sensitive_splits_on_the_delimiter_alone()
        {
            // Case-sensitive mode keeps case, spaces and stop words. The empty piece between ",,"
            // and the one after the trailing comma yield no token.
            Assert.Equal("The Quick|brown FOX|and", Tokens(new SeparatorStopAnalyzer(',', true), "The Quick,brown FOX,,and,"));
        }

        [Fact]
        public void Control_characters_are_refused_as_delimiters()
        {
            Assert.Throws<ArgumentException>(() => new SeparatorStopAnalyzer('\t'));
            Assert.Throws<ArgumentException>(() => new DelimitedListConverter<int>(new Int32Converter(), '\n'));
            Assert.Throws<ArgumentNullException>(() => new DelimitedListConverter<int>(null, ','));
        }

        [Fact]
        public void DateTimeFormatConverter_writes_utc_text_and_reads_it_back()
        {
            var converter = new DateTimeFormatConverter();
            // A leap day with 1234567 extra ticks checks that all seven fractional digits survive
            // the round trip.
            var utc = new DateTime(2024, 2, 29, 13, 14, 15, DateTimeKind.Utc).AddTicks(1234567);

            var text = (string)converter.ConvertFrom(utc);
            Assert.Equal("2024-02-29T13:14:15.1234567Z", text);
            var back = (DateTime)converter.ConvertFrom(text);
            Assert.Equal(utc, back);
            Assert.Equal(DateTimeKind.Utc, back.Kind);
            // A local time is turned into UTC before formatting, so it writes the same text.
            Assert.Equal(text, converter.ConvertTo(utc.ToLocalTime(), typeof(string)));
            Assert.Equal(utc, converter.ConvertTo(text, typeof(DateTime)));
            Assert.Equal("2024-02-29", new DateTimeFormatConverter("yyyy-MM-dd").ConvertFrom(utc));
        }

        [Fact]
        public void DateTimeFormatConverter_rejects_null_other_formats_and_other_types()
        {
            var converter = new DateTimeFormatConverter();
            // Null throws, while an unsupported type such as int gives null.
            Assert.Throws<ArgumentNullException>(() => converter.ConvertFrom(null));
            Assert.Throws<FormatException>(() => converter.ConvertFrom("2024-02-29"));
            Assert.Null(converter.ConvertFrom(42));
            Assert.False(converter.CanConvertFrom(typeof(int)));
        }

        [Fact]
        public void DelimitedListConverter_reads_items_skipping_empty_ones_and_writes_them_back()
        {
            var converter = new DelimitedListConverter<int>(new Int32Converter(), ';');
            // "1;;22;3;" gives 1, 22, 3: empty items between and after delimiters are skipped. An
            // empty string gives an empty list, not null.
            Assert.Equal(new List<int> { 1, 22, 3 }, converter.ConvertFrom("1;;22;3;"));
            Assert.Empty((List<int>)converter.ConvertFrom(string.Empty));
            Assert.Equal("1;22;3", converter.ConvertTo(new List<int> { 1, 22, 3 }, typeof(string)));
            Assert.Null(converter.ConvertFrom(5));
            // A value that is not a list gives null, but null itself throws.
            Assert.Null(converter.ConvertTo("text", typeof(string)));
            Assert.Throws<ArgumentNullException>(() => converter.ConvertTo(null, typeof(string)));
        }

        /// <summary>
        /// AllowMultiple lets TwoTags carry two tags, which is how GetSingleAttribute is made to
        /// throw below.
        /// </summary>
        [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
        private sealed class TagAttribute : Attribute
        {
            public TagAttribute(string name) { Name = name; }
            public string Name { get; }
        }

        [Tag("one")]
        private sealed class OneTag { }

        [Tag("a"), Tag("b"), Serializable]
        private sealed class TwoTags { }

        [Fact]
        public void AttributeHelpers_find_single_many_and_any()
        {
            Assert.Equal("one", typeof(OneTag).GetSingleAttribute<TagAttribute>(false).Name);
            Assert.Null(typeof(PartTests).GetSingleAttribute<TagAttribute>(false));
            // More than one match throws rather than picking one.
            Assert.Throws<InvalidOperationException>(() => typeof(TwoTags).GetSingleAttribute<TagAttribute>(false));
            Assert.Equal(2, typeof(TwoTags).GetAttributes<TagAttribute>(false).Length);

            // Any<object> is true for any non-empty array and false for an empty one.
            Assert.True(AttributeHelpers.Any<object>(typeof(OneTag).GetCustomAttributes(false)));
            Assert.True(AttributeHelpers.Any<SerializableAttribute>(typeof(TwoTags).GetCustomAttributes(false)));
            Assert.False(AttributeHelpers.Any<SerializableAttribute>(typeof(OneTag).GetCustomAttributes(false)));
            Assert.False(AttributeHelpers.Any<object>(new object[0]));
        }
    }
}
