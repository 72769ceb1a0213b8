/*
 * Holds the state of one search for data binding: the search text, its result, the selected folder
 * and whether a search is active. Each settable property raises a change notification only when
 * the stored value changes. The session id is fixed when the instance is created.
 */
using FilePort.Core.Data;
using FilePort.Core.Model;
using GalaSoft.MvvmLight;
using System;

public sealed class SearchViewModel : ViewModelBase, ISearchState
{
    #region Constructor

    /// <summary>
    /// ViewModel for searching
    /// </summary>
    public SearchViewModel()
    {
        // Each instance gets a new Guid, and the private setter keeps it unchanged afterwards.
        this.SearchSessionId = Guid.NewGuid();
    }

    #endregion

    #region Visual State

    private bool _searchActive;
    public bool SearchActive
    {
        get { return _searchActive; }
        set
        {
            if (_searchActive == value) { return; }
            _searchActive = value;
            RaisePropertyChanged("SearchActive");
        }
    } 

    #endregion

    #region Search Data

    private Guid _searchSessionId;
    public Guid SearchSessionId
    {
        get { return _searchSessionId; }
        private set { _searchSessionId = value; }
    }

    private string _searchText = String.Empty;
    /// <summary>
    /// Text value to use for searching.
    /// </summary>
    public string SearchText
    {
        get { return _searchText; }
        set
        {
            if (_searchText == value) { return; }
            // Null is stored as an empty string, so the getter never returns null. Setting null
            // while the text is already empty still raises a notification, because null differs
            // from the empty string.
            _searchText = value ?? string.Empty;
            RaisePropertyChanged("SearchText");
        }
    }

    private SearchResult _searchResult = SearchResult.Empty;
    /// <summary>
    /// Results of current search.
    /// </summary>
    public SearchResult SearchResult
    {
        get { return _searchResult; }
        set
        {
            // Casting to object compares references and bypasses any equality overloads, so an
            // equal but distinct result still notifies.
            if ((object)_searchResult == (object)value) { return; }
            _searchResult = value;
            RaisePropertyChanged("SearchResult");
        }
    }

    private Folder _selectedItem;
    public Folder SelectedItem
    {
        get { return _selectedItem; }
        set
        {
            if ((object)_selectedItem == (object)value) { return; }
            _selectedItem = value;
            RaisePropertyChanged("SelectedItem");
        }
    } 

    #endregion
}
