/*
 * Keeps a JSON list of the Revit elements added, deleted or modified by each document change, and
 * lets subclasses refresh a BuildingCalculator either from that list (soft) or completely (hard).
 * SaveUsersActivity takes each DocumentChangedEventArgs, merges it into the stored list and
 * rewrites the file. RefreshAvailabilityChanged reports whether any changes are pending. Refresh
 * turns a Default request into the subclass's own RefreshType, and for a soft refresh reads the
 * stored list through UserDocumentChanges.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using DorneVex.Utils.Attributes;
using ElroRia.Utils.Enums;
using CyreNia.Utils.Objects;
using Newtonsoft.Json;
using UndoOperation = Autodesk.Revit.DB.Events.UndoOperation;

namespace CyreNia.Utils.BuildingAnalyze
{
    [Logger]
    public abstract class RefreshUtils
    {
        /// <summary>
        /// Static, but assigned only in the constructor, so the static SaveUsersActivity can log
        /// only after some instance has been created.
        /// </summary>
        private static NLog.Logger _log;

        public static string RefreshFileName => DorneVex.AppInit.Instance.CachePath + "//RefreshTempFile.bin";

        /// <summary>
        /// Invoked with true after a non-empty change list is written, and with false whenever the
        /// file is deleted.
        /// </summary>
        public static Action<bool> RefreshAvailabilityChanged { get; set; }

        public RefreshUtils()
        {
            _log = NLog.LogManager.GetCurrentClassLogger();
        }


        #region Fields

        public abstract RefreshTypeEnum RefreshType();

        #endregion

        #region Methods

        public static void SaveUsersActivity(DocumentChangedEventArgs e)
        {
            // OpenOrCreate with ReadWrite lets one stream read the existing list and then
            // overwrite it. FileShare.Read still allows other readers.
            using (var stream = new FileStream(RefreshFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
            {
                using (var tr = new StreamReader(stream))
                {
                    using (StreamWriter sw = new StreamWriter(stream))
                    {
                        var json = tr.ReadToEnd();
                        // Rewinds the stream after reading, so the writer starts at the beginning
                        // of the file rather than appending after the old JSON.
                        stream.Position = 0;
                        // A newly created file reads as an empty string, which deserializes to
                        // null and falls back to an empty list.
                        var userDocumentInfos = JsonConvert.DeserializeObject<List<DocumentChangeObject>>(json) ??
                                                new List<DocumentChangeObject>();

                        GetChangesFromDocument(userDocumentInfos, e);

                        if (userDocumentInfos.Any())
                        {
                            try
                            {
                                var serialized = JsonConvert.SerializeObject(userDocumentInfos);
                                sw.Write(serialized);

                                // Sets the file length to the current position so that no content
                                // remains past the newly written JSON.
                                stream.SetLength(stream.Position);

                                RefreshAvailabilityChanged?.Invoke(true);
                                // Returning here skips the delete below, which is reached only
                                // when the merged list is empty or serialization threw.
                                return;
                            }
                            catch (Exception e1)
                            {
                                _log.Error(e1);
                            }
                        }
                    }
                }
            }

            File.Delete(RefreshFileName);
            RefreshAvailabilityChanged?.Invoke(false);
        }

        private static void GetChangesFromDocument(List<DocumentChangeObject> currentChanges, DocumentChangedEventArgs e)
        {
            List<DocumentChangeObject> documentChanges = new List<DocumentChangeObject>();
            // Only the first transaction name is kept, and it is stamped on every entry built from
            // this event.
            var transaction = e.GetTransactionNames().FirstOrDefault();
            foreach (var addedElementId in e.GetAddedElementIds())
            {
                documentChanges.Add(new DocumentChangeObject()
                    {
                        ElementId = addedElementId.IntegerValue,
                        UserOperationType = UserOperationTypeEnum.Added,
                        TransactionName = transaction,
                        TransactionType = e.Operation
                    }
                            );
            }

            foreach (var addedElementId in e.GetDeletedElementIds())
            {
                documentChanges.Add(new DocumentChangeObject()
                    {
                        ElementId = addedElementId.IntegerValue,
                        UserOperationType = UserOperationTypeEnum.Deleted,
                        TransactionName = transaction,
                        TransactionType = e.Operation
                    }
                );
            }

            foreach (var addedElementId in e.GetModifiedElementIds())
            {
                documentChanges.Add(new DocumentChangeObject()
                    {
                        ElementId = addedElementId.IntegerValue,
                        UserOperationType = UserOperationTypeEnum.Modified,
                        TransactionName = transaction,
                        TransactionType = e.Operation
                    }
                );
            }

            // Committed and redone transactions append every entry. Undone transactions cancel
            // entries instead. Any other operation leaves the list unchanged.
            if (e.Operation == UndoOperation.TransactionCommitted || e.Operation == UndoOperation.TransactionRedone)
            {
                currentChanges.AddRange(documentChanges);
            }
            else if (e.Operation == UndoOperation.TransactionUndone)
            {
                foreach (var item in documentChanges)
                {
                    // Removes the most recent entry for the same element id. For example, if
                    // element 5 was added and then the add is undone, the Added entry is dropped,
                    // and an empty list later deletes the file.
                    var sourceItem = currentChanges.LastOrDefault((i) => i.ElementId == item.ElementId);
                    if (sourceItem != null)
                    {
                        currentChanges.Remove(sourceItem);
                    }
                    else
                    {
                        // An undo that touches an element with no recorded entry is stored as a
                        // Modified entry.
                        currentChanges.Add(new DocumentChangeObject()
                            {
                                ElementId = item.ElementId,
                                UserOperationType = UserOperationTypeEnum.Modified,
                                TransactionName = transaction,
                                TransactionType = e.Operation
                            }
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty list when no change file exists. Otherwise it returns whatever the
        /// stored JSON deserializes to.
        /// </summary>
        public List<DocumentChangeObject> UserDocumentChanges()
        {
            var userChanges = new List<DocumentChangeObject>();

            if (!File.Exists(RefreshFileName))
            {
                return userChanges;
            }

            using var reader = new StreamReader(RefreshFileName);
            userChanges = JsonConvert.DeserializeObject<List<DocumentChangeObject>>(reader.ReadToEnd());
            reader.Close();

            return userChanges;
        }


        public void Refresh(BuildingCalculator calculator, RefreshTypeEnum refreshType)
        {
            // Default defers to the subclass's RefreshType. Any resolved value other than Soft or
            // Hard falls through the switch and does nothing.
            if (refreshType == RefreshTypeEnum.Default)
            {
                refreshType = RefreshType();
            }

            switch (refreshType)
            {
                case RefreshTypeEnum.Soft:
                    var changedElements = UserDocumentChanges();
                    BuildingSoftRefresh(calculator, changedElements);
                    break;
                case RefreshTypeEnum.Hard:
                    BuildingHardRefresh(calculator);
                    break;
            }
        }

        /// <summary>
        /// Clears the pending changes after they are used and reports that no refresh is available.
        /// </summary>
        public void ClearRefreshFileData()
        {
            File.Delete(RefreshFileName);
            RefreshAvailabilityChanged?.Invoke(false);
        }

        /// <summary>
        /// Subclasses perform the actual recalculation. The soft variant receives the stored change
        /// list, which may be empty.
        /// </summary>
        protected abstract void BuildingHardRefresh(BuildingCalculator calculator);
        protected abstract void BuildingSoftRefresh(BuildingCalculator calculator, List<DocumentChangeObject> documentChanges);
        #endregion
    }
}
