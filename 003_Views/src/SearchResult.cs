using System.Collections.Generic;
using FilePort.Core.Model;

namespace FilePort.Core.Data
{
    /// <summary>
    /// The folders a search found.
    /// </summary>
    public sealed class SearchResult
    {
        /// <summary>
        /// No folders: the result before any search, and of a search that found nothing.
        /// </summary>
        public static readonly SearchResult Empty = new SearchResult(new Folder[0]);

        public SearchResult(IEnumerable<Folder> folders)
        {
            Folders = new List<Folder>(folders).AsReadOnly();
        }

        public IReadOnlyList<Folder> Folders { get; }
    }
}
