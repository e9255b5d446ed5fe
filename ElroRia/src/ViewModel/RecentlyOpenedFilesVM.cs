/*
 * Keeps the list of recently opened documents, loading it from the application saves cache and
 * writing new paths back to that cache. Selecting an entry forwards its full path to whatever
 * handler is set on DocumentSelected.
 */
using System.IO;
using ElroRia.Model;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Enums;
using DorneVex.Base;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System;
using DorneVex.Utils.Command;

namespace ElroRia.ViewModel;
public class RecentlyOpenedFilesVM : ViewModelBase
{
    private List<RecentlyOpenedFilesModel> _recentlyOpenedDocuments;
    private RecentlyOpenedFilesModel       _selectedDocument;

    public List<RecentlyOpenedFilesModel> RecentlyOpenedDocuments { get => _recentlyOpenedDocuments; set
    {
        _recentlyOpenedDocuments = value;
        OnPropertyChanged(() => RecentlyOpenedDocuments);
    }}

    public RecentlyOpenedFilesModel SelectedDocument { get => _selectedDocument; set
    {
        _selectedDocument = value;
        OnPropertyChanged(() => SelectedDocument);
        if(_selectedDocument != null) DocumentSelected?.Invoke(_selectedDocument.FullPath);
    }}

    public Action<string> DocumentSelected { get; set; }
    
    /// <summary>
    /// constructor
    /// </summary>
    public RecentlyOpenedFilesVM()
    {
        var cachedRecentlyOpenedDocs = ApplicationSavesCacheManager.Instance.GetCachedModel<List<RecentlyOpenedFilesModel>>();
        RecentlyOpenedDocuments      = cachedRecentlyOpenedDocs ?? [];
    }
    public bool PushItemIfNotExists(string filePath)
    {
        // Matching is an exact, case-sensitive comparison of full paths, so a known path returns
        // false and writes nothing.
        if(RecentlyOpenedDocuments.Any(i => i.FullPath == filePath)) return false;
        
        var extension    = Path.GetExtension(filePath).Substring(1);
        var fileName     = Path.GetFileNameWithoutExtension(filePath);
        // The extension is upper-cased without its dot and parsed as an OpenedDocumentTypeEnum
        // member name, so .abc is tried as ABC. Enum.Parse throws when no member matches.
        var enumDocType  = (OpenedDocumentTypeEnum)Enum.Parse(typeof(OpenedDocumentTypeEnum), extension.ToUpper());
        
        var newModel = new RecentlyOpenedFilesModel{DocumentType = enumDocType, Name = fileName, FullPath = filePath};
        
        // A copy is extended and handed to the cache, and RecentlyOpenedDocuments is replaced by
        // that copy.
        var newList = RecentlyOpenedDocuments.ToList();
        
        newList.Add(newModel);
        RecentlyOpenedDocuments = newList;
        
        return ApplicationSavesCacheManager.Instance.SetCacheModel(newList);
    }
}
