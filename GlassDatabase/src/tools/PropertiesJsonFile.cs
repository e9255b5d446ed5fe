/*
 * Stores FPPropertyModel entries in one JSON array file under the local application data folder.
 * Each element of the array is an FPPropertiesModel whose ModelName is the current
 * StaticInit.DocumentTitle, so several documents can share the file. The add methods read the
 * current document's entry with GetItem and merge by SymbolId. SetItem then reloads the whole
 * array, replaces or appends that entry by ModelName, and rewrites the file. The remove methods
 * load the whole array, drop the entry once it is empty, and delete the file once no entries
 * remain. Failures in the public add and remove methods are logged and not rethrown.
 */
using DorneVex;
using DorneVex.Model;
using DorneVex.Utils.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GlassDatabase.tools
{
    [LoggerAttribute]
    public class PropertiesJsonFile
    {
        #region fields
        public const String _fileName = "FPProperties.json";
        /// <summary>
        /// Built once in the constructor; every read, write and delete uses this path.
        /// </summary>
        private string _fileFullName;

        private Logger _log;
        #endregion

        #region constructor
        public PropertiesJsonFile()
        {
            _log = LogManager.GetCurrentClassLogger();
            // The separators are joined by hand, giving
            // <LocalApplicationData>\ElroRia\FPProperties.json.
            String _filePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\ElroRia";
            _fileFullName = string.Format("{0}\\{1}", _filePath, _fileName);
        }
        #endregion

        #region methods
        /// <summary>
        /// Inserts or replaces by SymbolId. For example, stored [A(1), B(2)] merged with models
        /// [B'(2), C(3)] gives [A, B', C], so positions are kept. If models holds the same SymbolId
        /// twice, the first copy is appended and the second replaces it.
        /// </summary>
        public void AddObjects(List<FPPropertyModel> models)
        {
            try
            {
                FPPropertiesModel hashable = GetItem();
                if (hashable == null)
                {
                    // When the document has no entry yet, the incoming list becomes Items as it
                    // is, and any duplicates in it are kept.
                    hashable = new() { ModelName = StaticInit.DocumentTitle, Items = models };
                }
                else
                {
                    foreach (FPPropertyModel hash in models)
                    {
                        FPPropertyModel confidence = hashable.Items.FirstOrDefault(i => i.SymbolId == hash.SymbolId);
                        //add new one
                        if (confidence == null)
                        {
                            hashable.Items.Add(hash);
                        }
                        //edit
                        else
                        {
                            int hashIndex = hashable.Items.IndexOf(confidence);
                            // Replacing at the matched index, rather than removing and adding,
                            // keeps the item's position in the saved order.
                            hashable.Items[hashIndex] = hash;
                        }
                    }
                }

                // SetItem merges into the full array, so entries for other documents survive.
                SetItem(hashable);
            }
            catch (Exception ex)
            {
                // I/O and parse errors that SetItem lets through end here, so the caller gets no
                // signal that nothing was saved.
                _log.Error(ex);
            }
        }
        /// <summary>
        /// Adds only: an existing SymbolId is left untouched, unlike in AddObjects. The file is
        /// rewritten even when nothing changed.
        /// </summary>
        public void AddObject(FPPropertyModel model)
        {
            try
            {
                FPPropertiesModel hashable = GetItem();
                //fisrt time
                if (hashable == null)
                {
                    hashable = new() { ModelName = StaticInit.DocumentTitle, Items = new() { model } };
                }
                else
                {
                    FPPropertyModel hash = hashable.Items.FirstOrDefault(i => i.SymbolId == model.SymbolId);
                    //add new one
                    if (hash == null)
                    {
                        hashable.Items.Add(model);
                    }
                }

                SetItem(hashable);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        public void RemoveObjects(List<int> modelsId)
        {
            try
            {
                List<FPPropertiesModel> hashable = GetItems();
                // A null result means the file is missing or could not be parsed, so there is
                // nothing to remove.
                if (hashable == null) { return; }

                FPPropertiesModel hash = hashable.FirstOrDefault(i => i.ModelName == StaticInit.DocumentTitle);
                if (hash == null) { return; }

                foreach (int id in modelsId)
                {
                    // An id that is not found gives null, and removing null changes nothing.
                    hash.Items.Remove(hash.Items.FirstOrDefault(i => i.SymbolId == id));
                }
                //all items are removed, clearing Json object
                if (hash.Items.Count == 0)
                {
                    hashable.Remove(hashable.FirstOrDefault(i => i.ModelName == StaticInit.DocumentTitle));
                }
                // When no document entry remains, the file is deleted instead of being written as
                // an empty array, so later reads return null through the File.Exists check.
                if (hashable.Count == 0)
                {
                    File.Delete(_fileFullName);
                    return;
                }
                SetItems(hashable);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        /// <summary>
        /// Same flow as RemoveObjects for a single id, but it also returns early when the array is
        /// empty.
        /// </summary>
        public void RemoveObject(int modelId)
        {
            try
            {
                List<FPPropertiesModel> hashable = GetItems();
                if (hashable == null || hashable.Count == 0) { return; }

                FPPropertiesModel hash = hashable.FirstOrDefault(i => i.ModelName == StaticInit.DocumentTitle);
                if (hash == null) { return; }

                hash.Items.Remove(hash.Items.FirstOrDefault(i => i.SymbolId == modelId));
                //all items are removed, clearing Json object
                if (hash.Items.Count == 0)
                {
                    hashable.Remove(hashable.FirstOrDefault(i => i.ModelName == StaticInit.DocumentTitle));
                }
                if (hashable.Count == 0)
                {
                    File.Delete(_fileFullName);
                    return;
                }
                SetItems(hashable);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        /// <summary>
        /// Returns every entry in file order, or null when the file is absent or its content fails
        /// to parse as an array of FPPropertiesModel; parse failures are logged.
        /// </summary>
        public List<FPPropertiesModel> GetItems()
        {
            if (File.Exists(_fileFullName))
            {
                List<FPPropertiesModel> hashables = null;

                using StreamReader sr = new(_fileFullName);
                try
                {
                    // Content that is empty or is not a JSON array throws here, and the catch
                    // below turns that into null.
                    JArray a = JArray.Parse(sr.ReadToEnd());
                    if (a != null)
                    {
                        hashables = a
                            .Select(obj => obj.ToObject<FPPropertiesModel>())
                            .ToList();
                    }

                    sr.Close();
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                    return null;
                }
                return hashables;
            }
            return null;
        }

        /// <summary>
        /// Returns the entry for the current DocumentTitle. Null has three causes: no file,
        /// unreadable content, or no matching entry. The add methods treat all of them as the first
        /// save.
        /// </summary>
        public FPPropertiesModel GetItem()
        {
            if (File.Exists(_fileFullName))
            {
                FPPropertiesModel hashable = null;

                using StreamReader sr = new(_fileFullName);
                try
                {
                    JArray a = JArray.Parse(sr.ReadToEnd());
                    if (a != null)
                    {
                        hashable = a
                            .Select(obj => obj.ToObject<FPPropertiesModel>())
                            .FirstOrDefault(i => i.ModelName == StaticInit.DocumentTitle);
                    }

                    sr.Close();
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                    return null;
                }
                return hashable;
            }
            return null;
        }

        /// <summary>
        /// The StreamWriter constructor truncates the file, so the whole list is written from
        /// scratch.
        /// </summary>
        private void SetItems(List<FPPropertiesModel> items)
        {
            using StreamWriter sw = new StreamWriter(_fileFullName);
            {
                try
                {
                    string serializedObject = JsonConvert.SerializeObject(items);

                    sw.Write(serializedObject);
                    sw.Close();
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                }
            }
        }

        /// <summary>
        /// Matches on model.ModelName and not on DocumentTitle, then writes the full array back.
        /// </summary>
        private void SetItem(FPPropertiesModel model)
        {
            List<FPPropertiesModel> items = GetItems();
            if (items != null)
            {
                var alreadyExists = items.FirstOrDefault(i => i.ModelName == model.ModelName);
                if (alreadyExists != null)
                {
                    int modelIndex = items.IndexOf(alreadyExists);
                    items[modelIndex] = model;
                }
                else
                {
                    items.Add(model);
                }
            }
            else
            {
                // When GetItems returns null, a fresh array holds only this entry, so a file that
                // cannot be parsed is overwritten.
                items = new() { model };
            }
            using StreamWriter sw = new StreamWriter(_fileFullName);
            {
                try
                {
                    string serializedObject = JsonConvert.SerializeObject(items);

                    sw.Write(serializedObject);
                    sw.Close();
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                }
            }
        }
        #endregion
    }
}
