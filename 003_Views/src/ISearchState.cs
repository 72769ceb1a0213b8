using System;
using FilePort.Core.Model;

namespace FilePort.Core.Data
{
    /// <summary>
    /// The state of one search: its text, whether it is active, what it found and the folder
    /// selected among the results.
    /// </summary>
    public interface ISearchState
    {
        bool SearchActive { get; set; }

        Guid SearchSessionId { get; }

        string SearchText { get; set; }

        SearchResult SearchResult { get; set; }

        Folder SelectedItem { get; set; }
    }
}
