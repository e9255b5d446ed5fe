/*
 * Keeps per-model cached analysis data in LiteDB files: excluded-material flags, per-window
 * overall U-values and panel areas, flipped curtain wall ids, area overrides, SHGC/VLT pairs,
 * materials and zones. Each data method opens its own LiteDatabase on a file path from
 * PersistenceSettings. It then looks up one document by id, either the model title passed in or
 * Constants.ModelName. Saves either insert a new document or change the stored dictionary or list
 * and write the whole document back with Update. Loads return empty or null when the file,
 * collection, document or key is absent, and several delete the file on LiteException so the next
 * save recreates it.
 */
using Autodesk.Revit.DB;
using DorneVex.Model;
using DorneVex.Model.Persistence;
using ZenmeTec.Model;
using LiteDB;
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Windows;

namespace ZenmeTec.Persistance
{
    /// <summary>
    /// Holds only static helpers and has no fields, so nothing is shared between calls except the
    /// database files themselves.
    /// </summary>
    class PersistenceUtils
    {        
        /// <summary>
        /// Upserts the flag dictionary for one model title into the file and collection chosen by
        /// collectionType. On update, the stored dictionary is replaced wholesale, not merged, so
        /// keys the caller left out are lost.
        /// </summary>
        public static void Save(string title, CollectionType collectionType, Dictionary<string, bool> document, Logger log)
        {
            string filePath = string.Empty;
            string collectionName = string.Empty;
                                                                                                               
            // get the file locations
            GetCollectionDetails(collectionType, ref filePath, ref collectionName);
            
            // Disposing the database at the end of the using block closes the file, so later calls
            // in this class can open the same path again.
            using (var db = new LiteDatabase(filePath))
            {
                var col = db.GetCollection<ExcludedMaterialsCache>(collectionName);
                // The model title is the document's BsonId, so each model has at most one document
                // in the collection.
                var item = col.FindById(title);
                if(item == null)
                {
                    item = new ExcludedMaterialsCache
                    {
                        ModelID = title,
                        Cache = document
                    };

                    col.Insert(item);
                    log.Debug("Inserted new cache");
                }
                else
                {
                    // The in-memory change is only persisted by the Update below, which writes the
                    // whole document back under the same id.
                    item.Cache = document;
                    col.Update(title, item);
                    log.Debug("Updated existing cache");
                }
            }
        }

        /// <summary>
        /// Records one glazed unit's computed panel data in the model's dictionary, keyed by the
        /// unit's Revit element integer id. A second save for the same id overwrites the first.
        /// Errors are not rethrown: the cache file is deleted and the user is shown a message.
        /// </summary>
        internal static void SaveOverallUValues(string title, GAWindow glazedUnit, Logger log)
        {
            // A unit whose OverallUValue is exactly 0.0 writes nothing, and any earlier entry
            // stored for that id stays unchanged.
            if (glazedUnit.OverallUValue == 0.0) { return; }

            // Takes a snapshot of the unit's values at call time. Later changes to glazedUnit are
            // not seen in the database until this method is called again.
            var dataToSave = new PanelData()
            {
                UValue = glazedUnit.OverallUValue,
                GlazedArea = glazedUnit.GetVisionGlazingArea(),
                SolidArea = glazedUnit.TotalSolidPanelArea,
                FrameArea = glazedUnit.TotalFrameArea,
                FramePercentage = glazedUnit.TotalPercentageFrame,
                TotalArea = glazedUnit.TotalExposedArea,
                SHGC = glazedUnit.SHGC_WeightedAve,
                VLT = glazedUnit.VLT_WeightedAve
            };

            try
            {
                using (var db = new LiteDatabase(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_OVERALL_U_VALUES))
                {
                    var col = db.GetCollection<OverallUValues>("OverallUValuesCollection");
                    var result = col.FindById(title);
                    if (result == null)
                    {
                        // new capture a new record!
                        var newFrame = new Dictionary<int, PanelData>();
                        // The Revit element id's IntegerValue is the dictionary key. For example,
                        // unit 1234 is stored under 1234, next to any other units of the same
                        // model.
                        newFrame.Add(glazedUnit.Id.IntegerValue, dataToSave);
                        result = new OverallUValues
                        {
                            ModelId = title,
                            UValues = newFrame
                        };

                        col.Insert(result);
                    }
                    else
                    {
                        // update
                        if (result.UValues.Any(f=> f.Key == glazedUnit.Id.IntegerValue))
                            result.UValues[glazedUnit.Id.IntegerValue] = dataToSave;
                        else
                            result.UValues.Add(glazedUnit.Id.IntegerValue, dataToSave);                      

                        // Writing the whole document back is what persists the added or replaced
                        // entry. Without it, the change to result.UValues stays in memory only.
                        col.Update(title, result);
                    }
                }
            }
            catch (Exception ex)
            {
                // delete the file - will be re-created
                log.Error("AAHHH! " + ex.Message + "; " + ex.StackTrace);
                log.Debug("Deleting the cache file...");

                // Any failure, including in the LiteDB calls, deletes the whole file, so stored
                // values for every model are lost and rebuilt on later exports.
                bool successfulDeletion = DeleteFile(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_OVERALL_U_VALUES, log);

                string message = string.Empty;

                if (successfulDeletion)
                {
                    message = "There was a problem with the cache file. It has now been deleted. Please try the export again.";
                }
                else
                {
                    message = "There was a problem with the cache file and it was not possible to delete the file. Please contact ElroRia support";
                }

                // Shows a modal message box. It blocks until the user dismisses it, and the method
                // then returns normally, so callers are never told of the failure.
                MessageBox.Show(message, "Cache file problem", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            
        }

        /// <summary>
        /// Results returned by UpdateCurtainWallOrientation. The Not variants mean the request was
        /// refused or found nothing, without an exception, while Failed covers exceptions and
        /// unmatched operations.
        /// </summary>
        public enum CrudOutcome
        {
            Created,
            NotCreated,
            Read,
            NotRead,
            Updated,
            NotUpdated,
            Deleted,
            NotDeleted,
            Success,
            Failed
        }

        /// <summary>
        /// Selects what UpdateCurtainWallOrientation does with the given wall id.
        /// </summary>
        public enum Operation
        {
            Create,
            Read,
            Update,
            Delete
        }

        /// <summary>
        /// Keeps one document under Constants.ModelName holding the integer ids of walls whose
        /// facing direction has been flipped. Create adds an id, Read tests membership, Delete
        /// removes an id, and Update is always refused. For example, with [5] stored, Create for
        /// wall 12 gives [5,12] and Created; a second Create for 12 logs an error and returns
        /// NotCreated.
        /// </summary>
        internal static CrudOutcome UpdateCurtainWallOrientation(ElementId wallId, Operation operation, Logger log)
        {
            try
            {
                using (var db = new LiteDatabase(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_FACING_DIRECTION_OVERRIDE_PATH))
                {
                    var col = db.GetCollection<FacingOrientationCache>("FacingOrientationOverrideCollection");
                    // The lookup key is Constants.ModelName, not a title argument, so whatever
                    // model that constant names decides which list is used.
                    var cacheItem = col.FindById(Constants.ModelName);

                    // With no document yet, only Create can make one. Read, Update and Delete
                    // report their Not outcome without writing anything.
                    if (cacheItem == null)
                    {
                        if(operation == Operation.Create)
                        {
                            // insert
                            cacheItem = new FacingOrientationCache()
                            {
                                ModelId = Constants.ModelName,
                                FlippedWallIds = new List<int> { { wallId.IntegerValue } }
                            };

                            col.Insert(cacheItem);
                            return CrudOutcome.Created;
                        }
                        else if(operation == Operation.Read)
                        {
                            return CrudOutcome.NotRead;
                        }
                        else if (operation == Operation.Update)
                        {
                            return CrudOutcome.NotUpdated;
                        }
                        else if (operation == Operation.Delete) { return CrudOutcome.NotDeleted; }
                    }
                    else
                    {
                        // Membership is tested once and drives the duplicate and missing guards
                        // below as well as the Read result.
                        var check = cacheItem.FlippedWallIds.Contains(wallId.IntegerValue);

                        // Refuses duplicates, so each wall id appears at most once in the list.
                        if(check && operation == Operation.Create)
                        {
                            log.Error($"entry {wallId.IntegerValue} already exits. Not saving...");
                            return CrudOutcome.NotCreated;
                        }
                        else if(!check && operation == Operation.Delete)
                        {
                            log.Error($"entry {wallId.IntegerValue} doesn't exist. Not removing...");
                            return CrudOutcome.NotDeleted;
                        }
                        else
                        {
                            // Only reached for Create of a new id, Delete of an existing id, or
                            // any Read or Update.
                            switch (operation)
                            {
                                case Operation.Create:
                                    {
                                        cacheItem.FlippedWallIds.Add(wallId.IntegerValue);
                                        col.Update(Constants.ModelName, cacheItem);
                                        return CrudOutcome.Created;
                                    }
                                case Operation.Read:
                                    {
                                        if (check)
                                        {
                                            return CrudOutcome.Read;
                                        }
                                        else
                                        {
                                            return CrudOutcome.NotRead;
                                        }                                        
                                    }
                                case Operation.Update:
                                    {
                                        // The list stores only membership, so Update has nothing
                                        // to change and is always reported as NotUpdated.
                                        return CrudOutcome.NotUpdated;
                                    }
                                case Operation.Delete:
                                    {
                                        cacheItem.FlippedWallIds.Remove(wallId.IntegerValue);
                                        col.Update(Constants.ModelName, cacheItem);
                                        return CrudOutcome.Deleted;
                                    }
                            }
                            col.Update(Constants.ModelName, cacheItem);
                        }                        
                    }

                    // Reached only when operation is none of the four named Operation values.
                    return CrudOutcome.Failed;
                }
            }
            catch(LiteException le)
            {
                // The null-conditional call lets callers pass a null logger without a second
                // exception inside the handler.
                log?.Error(le.Message + ";  " + le.StackTrace);
                // Treats a LiteDB error as a damaged file and deletes it. All flipped wall ids are
                // lost, and the next Create starts a new list.
                if (File.Exists(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_FACING_DIRECTION_OVERRIDE_PATH))
                {
                    File.Delete(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_FACING_DIRECTION_OVERRIDE_PATH);
                }

                return CrudOutcome.Failed;
            }
            catch (Exception ex)
            {
                // Non-LiteDB errors leave the file in place and are only logged.
                log?.Error(ex.Message + ";  " + ex.StackTrace);
                return CrudOutcome.Failed;
            }
        }

        /// <summary>
        /// Upserts one symbol's area override into the model's dictionary. There is no try/catch,
        /// so LiteDB errors reach the caller. For example, with {"A":1.2} stored, saving ("B",3.4)
        /// gives {"A":1.2,"B":3.4}, and then saving ("A",5) gives {"A":5,"B":3.4}.
        /// </summary>
        internal static void SaveAreaOverrideValues(string title, string symbolName, double areaOverride)
        {
            // This single-entry dictionary is the whole document for a new model, and the source
            // of the one value merged into an existing document.
            var newList = new Dictionary<string, double>();
            newList.Add(symbolName, areaOverride);

            using (var db = new LiteDatabase(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_AREA_OVERRIDE_VALUES_PATH))
            {
                var col = db.GetCollection<AreaOverrideValues>("AreaOverrideValuesCollection");
                var cacheItem = col.FindById(title);
                
                if(cacheItem == null)
                {
                    // create a new item
                    cacheItem = new AreaOverrideValues
                    {
                        ModelId = title,
                        OverrideValues = newList
                    };
                    
                    col.Insert(cacheItem);
                }
                else
                {
                    if (cacheItem.OverrideValues.Any(v => v.Key == symbolName))
                    {
                        cacheItem.OverrideValues[symbolName] = newList[symbolName];
                    }
                    else
                    {
                        cacheItem.OverrideValues.Add(symbolName, newList[symbolName]);
                    }

                    // Writes the merged dictionary back; other symbols' overrides are kept.
                    col.Update(title, cacheItem);
                }
            }
        }

        /// <summary>
        /// Returns the stored override area for a symbol in the given model, or null when the file,
        /// collection, document or key is missing.
        /// </summary>
        internal static double? LoadAreaOverrideValues(string title, string symbolName)
        {
            try
            {

                // Checking for the file first means a read never creates a new database file when
                // opening the path.
                if (File.Exists(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_AREA_OVERRIDE_VALUES_PATH))
                {
                    using (var db = new LiteDatabase(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_AREA_OVERRIDE_VALUES_PATH))
                    {
                        // Skipping GetCollection when the collection does not exist keeps a pure
                        // read from creating one.
                        if (db.CollectionExists("AreaOverrideValuesCollection"))
                        {
                            var col = db.GetCollection<AreaOverrideValues>("AreaOverrideValuesCollection");
                            var existingCacheItem = col.FindById(title);

                            if (existingCacheItem != null)
                            {
                                if (existingCacheItem.OverrideValues.ContainsKey(symbolName))
                                {
                                    return existingCacheItem.OverrideValues[symbolName];
                                }
                            }
                        }
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                // Assume there's a problem with the file
                if (File.Exists(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_AREA_OVERRIDE_VALUES_PATH))
                {
                    // Any error drops the whole collection, removing overrides for every model,
                    // and the method then returns null. If reopening the file throws here too,
                    // that exception leaves the method.
                    using (var db = new LiteDatabase(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_AREA_OVERRIDE_VALUES_PATH))
                    {
                        db.DropCollection("AreaOverrideValuesCollection");
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Upserts one zone's boundaries, matched by zone Id, into the list stored under
        /// Constants.ModelName. Errors are rethrown to the caller.
        /// </summary>
        internal static void SaveZone(GAZone gAZone)
        {
            TempZone z = new TempZone(gAZone);

            using (var db = new LiteDatabase(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_U_VALUE_OVERRIDES))
            {
                try
                {
                    var col = db.GetCollection<UValueOverridesCache>("UValueOverrideCollection");
                    var existingCacheItem = col.FindById(Constants.ModelName);
                    if(existingCacheItem == null)
                    {
                        existingCacheItem = new UValueOverridesCache()
                        {
                            ModelID = Constants.ModelName,
                            Zones = new List<TempZone> { z }
                        };

                        col.Insert(existingCacheItem);
                    }
                    else
                    {
                        if (existingCacheItem.Zones.Any(m=>m.Id == z.Id))
                        {
                            // Replaces the matching zone at its existing index, so list order and
                            // zone count stay the same when a zone is saved again.
                            existingCacheItem.Zones[existingCacheItem.Zones.FindIndex(i => i.Id == z.Id)] = z;
                        }
                        else
                        {
                            existingCacheItem.Zones.Add(z);
                        }

                        col.Update(Constants.ModelName, existingCacheItem);
                    }
                }
                catch (Exception ex)
                {
                    var e = ex.StackTrace;
                    // A bare throw keeps the original stack trace for the caller.
                    throw;
                }
            }
        }

        /// <summary>
        /// Upserts one material, matched by name, into the list stored under the material's
        /// ModelName. There is no exception handling, so LiteDB errors reach the caller.
        /// </summary>
        internal static void SaveMaterial(GAMaterial gAMaterial)
        {
            TempMaterial m = new TempMaterial(gAMaterial);

            using (var db = new LiteDatabase(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_MATERIAL_STORE_PATH))
            {
                var col = db.GetCollection<MaterialsCache>("MaterialsCollection");
                var existingCacheItem = col.FindById(gAMaterial.ModelName);
                
                if (existingCacheItem == null)
                {
                    existingCacheItem = new MaterialsCache()
                    {
                        ModelID = gAMaterial.ModelName,
                        Materials = new List<TempMaterial> { m }
                    };

                    col.Insert(existingCacheItem);
                }
                else
                {
                    if (existingCacheItem.Materials.Any(i => i.Name == m.Name))
                    {
                        // Overwrites the entry in place, so each name keeps one position in the
                        // list.
                        existingCacheItem.Materials[existingCacheItem.Materials.FindIndex(i => i.Name == gAMaterial.Name)] = m;
                    }
                    else
                    {
                        existingCacheItem.Materials.Add(m);
                    }

                    col.Update(m.ModelName, existingCacheItem);
                }                
            }
        }

        /// <summary>
        /// Returns the flag dictionary stored for a model title, or an empty dictionary when
        /// nothing is stored or an error occurs. The returned dictionary is the deserialized
        /// object, so changes to it are kept only when passed back to Save.
        /// </summary>
        internal static Dictionary<string, bool> Load(string title, CollectionType collectionType, Logger log)
        {
            string filePath = string.Empty;
            string collectionName = string.Empty;

            GetCollectionDetails(collectionType, ref filePath, ref collectionName);                        
            
            var cache = new Dictionary<string, bool>();
            try
            {
                // https://www.litedb.org/manual/#extended-methods
                using (var db = new LiteDatabase(filePath))
                {
                    // Checking for the collection first keeps a read from creating an empty
                    // collection in the file.
                    if (db.CollectionExists(collectionName))
                    {
                        var col = db.GetCollection<ExcludedMaterialsCache>(collectionName);

                        var cacheItem = col.FindById(title);
                        if (cacheItem != null)
                        {
                            cache = cacheItem.Cache;
                        }
                    }
                }
            }
            catch(LiteException lex)
            {
                // delete the database - it will be recreated
                log.Error($"Error loading the excluded materials cache: {lex.Message}, {lex.InnerException}");
                // A LiteException deletes the whole file, removing entries for all models, and an
                // empty dictionary is returned.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                // return empty dictionary                
                log.Error($"Error: {ex.Message}, {ex.InnerException}");
            }
            finally
            {
                // Gives the caller a fresh dictionary whenever nothing was loaded.
                if(cache.Count == 0)
                    cache = new Dictionary<string, bool>();
            }

            return cache;
        }

        /// <summary>
        /// Stores the pair for a symbol as a two-item list in the order [SHGC, VLT], which is the
        /// order LoadSHGCandVLTValues hands back. If either value is zero or negative, nothing is
        /// written. For example, (0.4, 0.7) is stored as [0.4, 0.7].
        /// </summary>
        internal static void SaveSHGandVLTValues(string title, string symbolName, double shgc, double vlt)
        {
            if (shgc <= 0 || vlt <= 0) { return; }

            var newList = new Dictionary<string, List<double>>();
            newList.Add(symbolName, new List<double> {shgc, vlt});

            using (var db = new LiteDatabase(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_SHGC_VLT_VALUES_PATH))
            {
                var col = db.GetCollection<SHGCandVLTValues>("SHGCandVLTValuesCollection");
                var cacheItem = col.FindById(title);

                if (cacheItem == null)
                {
                    // create a new item
                    cacheItem = new SHGCandVLTValues
                    {
                        ModelId = title,
                        Values = newList
                    };

                    col.Insert(cacheItem);
                }
                else
                {
                    // An existing key has its pair replaced, while a new key is added; other
                    // symbols in the model are untouched.
                    if (cacheItem.Values.Any(v => v.Key == symbolName))
                    {
                        cacheItem.Values[symbolName] = newList[symbolName];
                    }
                    else
                    {
                        cacheItem.Values.Add(symbolName, newList[symbolName]);
                    }

                    col.Update(title, cacheItem);
                }
            }
        }

        /// <summary>
        /// Returns the stored [SHGC, VLT] list for a symbol in the given model, or null when
        /// anything is missing or an error occurs.
        /// </summary>
        internal static List<double> LoadSHGCandVLTValues(string title, string symbolName)
        {
            var shgcAndVltPair = new List<double>(2);
            
            try
            {

                if (File.Exists(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_SHGC_VLT_VALUES_PATH))
                {
                    using (var db = new LiteDatabase(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_SHGC_VLT_VALUES_PATH))
                    {
                        if (db.CollectionExists("SHGCandVLTValuesCollection"))
                        {
                            var col = db.GetCollection<SHGCandVLTValues>("SHGCandVLTValuesCollection");
                            var existingCacheItem = col.FindById(title);

                            if (existingCacheItem != null)
                            {
                                if (existingCacheItem.Values.ContainsKey(symbolName))
                                {
                                    // Returns the list held by the deserialized document, with
                                    // index 0 as SHGC and index 1 as VLT.
                                    return existingCacheItem.Values[symbolName];
                                }
                            }
                        }
                    }
                }
                
                return null;
            }
            catch (LiteException lex)
            {
                // delete the database file and return blanks - it will be recreated
                if (File.Exists(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_SHGC_VLT_VALUES_PATH))
                {
                    // A LiteException deletes the whole file, and execution then falls through to
                    // the final return null.
                    File.Delete(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_SHGC_VLT_VALUES_PATH);
                }
            }
            catch (Exception ex)
            {
                // Assume there's a problem with the file
                if (File.Exists(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_SHGC_VLT_VALUES_PATH))
                {
                    // Other errors keep the file but drop the collection, removing the pairs for
                    // every model.
                    using (var db = new LiteDatabase(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_SHGC_VLT_VALUES_PATH))
                    {
                        db.DropCollection("SHGCandVLTValuesCollection");

                    }
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Rebuilds GAMaterial objects from the stored TempMaterial entries for a model, in stored
        /// order. It returns an empty list when there is no collection or document.
        /// </summary>
        internal static List<GAMaterial> LoadMaterials(string title)
        {
            List<GAMaterial> materials = new List<GAMaterial>();

            try
            {
                // Unlike the area and SHGC loads, there is no File.Exists check here, so opening
                // the path creates the file if it is absent.
                using (var db = new LiteDatabase(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_MATERIAL_STORE_PATH))
                {
                    if (db.CollectionExists("MaterialsCollection"))
                    {
                        var col = db.GetCollection<MaterialsCache>("MaterialsCollection");

                        var cacheItem = col.FindById(title);
                        if (cacheItem != null)
                        {
                            foreach(var m in cacheItem.Materials)
                            {
                                var t = new GAMaterial(m);
                                materials.Add(t);
                            }
                        }
                    }

                    // Returning inside the using block still disposes the database before control
                    // leaves the method.
                    return materials;
                }
            }
            catch(LiteException lex)
            {
                // assume a problem with the underlying database
                if (File.Exists(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_MATERIAL_STORE_PATH))
                {
                    // Deletes the materials file on a LiteDB error, which also removes the data
                    // that Load and Save use for CollectionType.FrameMaterials, since they share
                    // this path.
                    File.Delete(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_MATERIAL_STORE_PATH);
                }
            }
            catch(Exception ex)
            {
                // Every other exception is passed on unchanged.
                throw;
            }

            return materials;
        }

        /// <summary>
        /// Returns the zone list stored under Constants.ModelName, or a new empty list when none is
        /// stored. Only LiteException is caught, after which the file is deleted; other exceptions
        /// reach the caller.
        /// </summary>
        internal static List<TempZone> LoadZones()
        {
            List<TempZone> zones = new List<TempZone>();

            try
            {
                // https://www.litedb.org/manual/#extended-methods
                using (var db = new LiteDatabase(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_U_VALUE_OVERRIDES))
                {
                    if (db.CollectionExists("UValueOverrideCollection"))
                    {
                        var col = db.GetCollection<UValueOverridesCache>("UValueOverrideCollection");

                        var cacheItem = col.FindById(Constants.ModelName);
                        if (cacheItem != null)
                        {
                            // Returns the deserialized list itself, so changes made by the caller
                            // are not persisted unless each zone is passed back to SaveZone.
                            return cacheItem.Zones;
                        }
                    }
                }
            }
            catch (LiteException lex)
            {
                // assume a problem with the underlying database
                // delete it - the database will be recreated when the user overrides again.
                if (File.Exists(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_U_VALUE_OVERRIDES))
                {
                    File.Delete(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_U_VALUE_OVERRIDES);
                }
            }

            return zones;
        }

        /// <summary>
        /// Tries to delete every path listed by PersistenceSettings, even after a failure. It
        /// returns false if any one deletion failed. For example, with three paths where the second
        /// file is locked, the outcomes are [true,false,true] and the result is false.
        /// </summary>
        public static bool ClearLocalDatabases(Logger log)
        {
            log.Debug("Attempting to clear the local database files...");
            var settings = new PersistenceSettings();
            var paths = settings.Paths;
            var outcomeList = new bool[paths.Count];

            for (int i = 0; i < paths.Count; i++)
            {
                outcomeList[i] = DeleteFile(paths[i], log);
            }

            if (outcomeList.Contains(false)) return false;
            return true;
        }

        /// <summary>
        /// Returns true when the file was deleted or did not exist, and false only when Exists or
        /// Delete threw. The error is logged, not rethrown.
        /// </summary>
        private static bool DeleteFile(string path, Logger log)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                    log.Debug(path + " deleted successfully");
                }
            }
            catch (Exception ex)
            {
                log.Error(path + " could not be deleted.");
                log.Error(ex.Message + "; " + ex.StackTrace);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps a CollectionType to its database file and collection name for Save and Load. A
        /// value that matches neither case leaves both outputs as the caller set them.
        /// </summary>
        private static void GetCollectionDetails(CollectionType collectionType, ref string path, ref string collectionName)
        {
            switch (collectionType)
            {
                case CollectionType.ExcludedMaterials:
                    {
                        path = PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_EXCLUSION_STORE_PATH;
                        collectionName = "ExcludedMaterialsCollection";
                        break;
                    }
                case CollectionType.FrameMaterials:
                    {
                        // FrameMaterials shares its file and collection name with SaveMaterial and
                        // LoadMaterials, although Save and Load read and write it as
                        // ExcludedMaterialsCache documents.
                        path = PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_MATERIAL_STORE_PATH;
                        collectionName = "MaterialsCollection";
                        break;
                    }
            }
        }
    }
}
