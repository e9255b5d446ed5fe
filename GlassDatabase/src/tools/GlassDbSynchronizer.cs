/*
 * Downloads the glass catalogue page by page, merges each page into the local constructions XML
 * file, and then writes a JSON marker file that records which glass ids were imported.
 * SyncConstructionXml decides whether to run. SyncData resets the per-run state and subscribes
 * GlassModel_OnItemsBinded, and GetData requests the page held in DataFilterModel. The handler
 * processes each page and calls GetData again until the last page is reached. Any failure
 * unsubscribes the handler and reports false through GlassDbSyncronized, and RemoveAllGlasses
 * later reads the marker files to undo the imports.
 */
using Autodesk.Revit.UI;
using DorneVex;
using Common_Revit;
using GlassDatabase.ConstructionsModel;
using GlassDatabase.model;
using GlassDatabase.Properties;
using GlassDatabase.tools.enums;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Application = System.Windows.Forms.Application;

namespace GlassDatabase.tools
{
    public class GlassDbSynchronizer
    {
        /// <summary>
        /// Ids of every imported glass across all pages of the current run; they are serialized
        /// into the marker file once the last page is handled.
        /// </summary>
        private List<string> _importedGlassIds;
        private readonly UIApplication _application;
        private GlassesModel _glassesModel;
        private ConstructionsXML _constructionsXml;

        /// <summary>
        /// Total page count taken from the most recent response; it is compared with
        /// _currentPageNumber to decide when paging stops.
        /// </summary>
        private int _numberOfPages;
        private int _currentPageNumber;

        private readonly Logger _logger;


        /// <summary>
        /// One request filter is reused for every page, and during a run only its Page value
        /// changes.
        /// </summary>
        private GetDataModel DataFilterModel { get; }

        public Action<int, int> DataBinded { get; set; }
        public Action<bool> GlassDbSyncronized { get; set; }

        public GlassDbSynchronizer(Logger logger)
        {
            _application = StaticRevitData.Application;
            _logger = logger;

            // Page size is 100 items, the UV bounds span 0–100, the SHGC and VLT bounds span 0–1,
            // and there is no search text; Page starts at 1 and is advanced by the binding
            // handler.
            DataFilterModel = new GetDataModel
            {
                Items = 100,
                Page = 1,
                MinUV = 0,
                MaxUV = 100,
                MinSHGC = 0,
                MaxSHGC = 1,
                MinVLT = 0,
                MaxVLT = 1,
                SearchTxt = null,
                IsVendorFiltered = AppInit.Instance.Vendorization,
                Vendor = StaticInit.CurrentVendor,
                Region = "All Regions",
                IsEpdFiltered = false,
                EPD = false,
                ListType = GlassListTypeEnum.DatabaseGlass
            };
        }

        public static string GetSyncInfoFileFullPath(UIApplication application)
        {
            // VersionNumber is parsed as an integer, so a non-numeric version string throws here.
            int revitMainVersion =
                int.Parse(application.Application.VersionNumber);

            string revitLanguageCode = application.ActiveUIDocument.Document.Application.Language.ToLanguageCode();

            string commonAppDataPath =
                Environment.GetFolderPath(
                    Environment.SpecialFolder.CommonApplicationData);
            // Each Revit version and language gets its own marker and so its own sync state; for
            // example, version V with language code L gives install_startup_file_V-L.txt. The
            // parts are joined by plain concatenation, so InstallFolderPath must supply the
            // separators around itself.
            string systemFile = $"install_startup_file_{revitMainVersion}-{revitLanguageCode}.txt";

            //Add bundle install folder name 
            return commonAppDataPath + AppInit.Instance.InstallFolderPath + systemFile;
        }

        public static bool IsGlassDbSynchronized(UIApplication application)
        {
            // The marker's existence alone counts as synchronized; its contents are not read here.
            return File.Exists(GetSyncInfoFileFullPath(application));
        }

        public void SyncConstructionXml(bool forceSync)
        {

            // When a marker exists and no forced sync is asked for, there is nothing to do, and
            // the caller still receives a success report.
            if (IsGlassDbSynchronized(_application) && !forceSync)
            {
                GlassDbSyncronized?.Invoke(true);
                return;
            }

            // Removing the marker first means an interrupted run leaves the database reported as
            // unsynchronized, so the next call repeats the full download.
            if (File.Exists(GetSyncInfoFileFullPath(_application)))
            {
                File.Delete(GetSyncInfoFileFullPath(_application));
            }

            // If the marker is still present after the delete, the sync stops with a warning and a
            // false result.
            if (File.Exists(GetSyncInfoFileFullPath(_application)))
            {
                MessageBox.Show(Resources.SyncFileCanNotBeChanged, Resources.CanNotSyncFile, MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                GlassDbSyncronized?.Invoke(false);
                return;
            }

            SyncData();
        }

        private void SyncData()
        {
            // Resets all per-run state, so a forced resync starts from page 1 with an empty id
            // list, a new model and a new XML handler.
            _currentPageNumber = 1;
            _importedGlassIds = new List<string>();
            _glassesModel = new GlassesModel();
            _constructionsXml = new ConstructionsXML(_logger);

            // Subscribed before the first request so that the first page's data reaches the
            // handler; every exit path below unsubscribes it.
            _glassesModel.OnItemsBinded += GlassModel_OnItemsBinded;

            GetData();
        }

        private void GetData()
        {
            try
            {
                // Requests the page currently set in DataFilterModel.Page; its results are handled
                // in GlassModel_OnItemsBinded.
                _glassesModel.GetData(DataFilterModel, "");
            }
            catch (Exception ex)
            {
                _logger?.Error(ex);

                // Unsubscribing ends the paging loop, and because no marker is written the
                // database stays unsynchronized.
                _glassesModel.OnItemsBinded -= GlassModel_OnItemsBinded;


                MessageBox.Show(ex.Message, Resources.CanNotDownloadGlasses, MessageBoxButton.OK, MessageBoxImage.Warning);

                GlassDbSyncronized?.Invoke(false);
            }
        }

        private void GlassModel_OnItemsBinded(PaginatedGlass data)
        {
            // Progress is reported before the total is stored, passing the page being handled and
            // the page count from this response.
            DataBinded?.Invoke(_currentPageNumber, data.pageCount);

            _numberOfPages = data.pageCount;


            // Lets the Windows Forms message loop process pending messages so the progress display
            // can redraw between pages.
            Application.DoEvents();

            // Glasses whose source is "revit" are skipped, so they are neither written to the XML
            // nor recorded as imported.
            var glasses = data.data.Where(i => i.source != "revit").ToList();

            // Ids are recorded before the XML update, so a failing page still adds its ids, but
            // the marker is then never written.
            _importedGlassIds.AddRange(glasses.Select(i => i._id));

            try
            {
                var windowTypes = glasses.GlassToWindowTypes();
                _constructionsXml.UpdateCXml(windowTypes);
            }
            catch (Exception ex)
            {
                _logger?.Error(ex);

                _glassesModel.OnItemsBinded -= GlassModel_OnItemsBinded;

                MessageBox.Show(ex.Message, Resources.CanNotUpdateLocalFile, MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                GlassDbSyncronized?.Invoke(false);
                return;
            }

            // Stops once the current page reaches the server's count. With 3 pages, pages 1 and 2
            // advance and page 3 writes the marker; a count of 0 ends after the first page.
            if (_currentPageNumber >= _numberOfPages)
            {
                _glassesModel.OnItemsBinded -= GlassModel_OnItemsBinded;

                // if page number the same with selected number exit from loop

                // write Ids to file
                string commonAppDataPath =
                    Environment.GetFolderPath(
                        Environment.SpecialFolder.CommonApplicationData);

                //Add bundle install folder name 
                var fullFolderPath = commonAppDataPath + AppInit.Instance.InstallFolderPath;

                // The marker's folder may not exist yet, and StreamWriter needs it to be there.
                if (!Directory.Exists(fullFolderPath))
                {
                    Directory.CreateDirectory(fullFolderPath);
                }

                using (var file = new StreamWriter(GetSyncInfoFileFullPath(_application)))
                {
                    // Pairs the constructions XML path with the imported ids, so RemoveAllGlasses
                    // can later remove exactly these entries from that file.
                    string json = JsonConvert.SerializeObject(new ConstructionsXmlElementsInfoModel
                    {
                        FileName = _constructionsXml.GetFilePath(),
                        ElementsIds = _importedGlassIds
                    });


                    file.Write(json);
                    file.Flush();
                    file.Close();
                }

                MessageBox.Show(Resources.DatabaseSyncSuccess, Resources.Info, MessageBoxButton.OK,
                    MessageBoxImage.Information);

                GlassDbSyncronized?.Invoke(true);

                return;
            }


            // Advances the shared filter and requests the next page from inside this handler, so
            // paging continues without an outer loop.
            _currentPageNumber++;
            DataFilterModel.Page = _currentPageNumber;


            Application.DoEvents();

            GetData();
        }


        /// <summary>
        /// Undoes every recorded import for a bundle. Each install_startup_file*.txt marker in the
        /// bundle's Contents\Source folder is read, its ids are removed from the XML file it names,
        /// and the marker is deleted. Any exception, including a missing folder, stops the loop and
        /// returns false, which leaves later markers in place.
        /// </summary>
        public static bool RemoveAllGlasses(string bundleFolderName)
        {

            try
            {
                var hashFiles = Directory
                    .GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                              + "\\Autodesk\\ApplicationPlugins\\" + bundleFolderName + "\\Contents\\Source")
                    .Where(i => i.Contains("install_startup_file")
                                && Path.GetExtension(i) == ".txt").ToList();

                foreach (var file in hashFiles)
                {
                    using (var fStream = new StreamReader(file))
                    {
                        ConstructionsXmlElementsInfoModel docInfo =
                            JsonConvert.DeserializeObject<ConstructionsXmlElementsInfoModel>(fStream.ReadToEnd());

                        // A marker whose JSON deserializes to null is still deleted below, without
                        // any XML file being changed.
                        if (docInfo != null)
                        {
                            ConstructionsXML constructionsXml = new ConstructionsXML(docInfo.FileName);

                            constructionsXml.RemoveItems(docInfo.ElementsIds);
                        }

                        fStream.Close();
                    }

                    File.Delete(file);
                }
            }
            catch (Exception e)
            {

                Console.WriteLine(e);

                return false;
            }
            return true;
        }
    }
}
