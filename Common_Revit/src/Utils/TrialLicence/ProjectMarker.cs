/*
 * Reads, and on request writes, a Guid marker kept in the active Revit document through extensible
 * storage. Get looks for a DataStorage element that carries an entity of the nested schema and has
 * the storage name, and can create one inside its own transaction if none exists. StorageSchema
 * builds the schema on first use with the single Guid field that both paths read or write.
 */
using System;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB;
using System.Linq;

namespace Common_Revit.Utils.TrialLicence
{
    public class ProjectMarker
    {
        /// <summary>
        /// Returns the Guid stored in the file under the marker schema. Returns Guid.Empty if not found.
        /// </summary>
        /// <param name="inputGuid"> If create is false, inputGuid is not used.</param>
        /// <param name="create">If true, the inputGuid variable is written to the file and returned</param>
        /// <returns></returns>
        public static Guid Get(Guid inputGuid, bool create = false)
        {
            Guid returnGuid = Guid.Empty;
            ExtensibleStorageFilter filter = new ExtensibleStorageFilter(StorageSchema.SchemaGuid);
            Document doc = StaticRevitData.Application.ActiveUIDocument.Document;
            // The filter keeps only elements holding an entity of this schema; the name check then
            // narrows to the marker element, and the first match wins if several exist.
            var dataStorage = new FilteredElementCollector(doc).OfClass(typeof(DataStorage)).WherePasses(filter)
                .Where(e => e.Name == StorageSchema.StorageName).FirstOrDefault() as DataStorage;
            if (dataStorage == null)
            {
                if (create)
                {
                    using (Transaction t = new Transaction(doc, "Create named Guid storage"))
                    {
                        t.Start();
                        dataStorage = DataStorage.Create(doc);
                        dataStorage.Name = StorageSchema.StorageName;
                        Entity entity = new Entity(StorageSchema.GetSchema());
                        entity.Set("Guid", inputGuid);
                        dataStorage.SetEntity(entity);
                        t.Commit();
                        returnGuid = inputGuid;
                    }
                }
                // Without create, a document lacking the marker yields Guid.Empty and nothing is
                // written.
                return returnGuid;
            }
            else
            {
                // Existing storage is read, never overwritten, even when create is true, so
                // inputGuid is ignored; an entity that is not valid leaves the result Guid.Empty.
                Entity entity = dataStorage.GetEntity(StorageSchema.GetSchema(create: false));
                if (entity.IsValid())
                {
                    returnGuid = entity.Get<Guid>("Guid");
                }
                return returnGuid;
            }

        }
        public static class StorageSchema
        {
            public static readonly Guid SchemaGuid = new Guid("{e3bbf25d-99fc-4998-b9fd-32c306654214}");
            public static readonly string StorageName = "tornevioStorageName";
            /// <summary>
            /// With create true a missing schema is built and registered; with false, Lookup's
            /// result, possibly null, is returned as is.
            /// </summary>
            public static Schema GetSchema(bool create = true)
            {
                Schema schema = Schema.Lookup(SchemaGuid);
                if (create && schema == null)
                {
                    SchemaBuilder builder = new SchemaBuilder(SchemaGuid);
                    builder.SetSchemaName(StorageName);
                    builder.AddSimpleField("Guid", typeof(Guid));
                    schema = builder.Finish();
                }
                return schema;
            }
        }
    }
}
