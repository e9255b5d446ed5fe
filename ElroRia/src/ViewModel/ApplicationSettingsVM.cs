/*
 * Backs the application settings screen. The constructor copies the cached settings model into
 * bindable properties. The Change commands and bindings edit only those properties, and nothing is
 * stored until Save writes them back into the same model instance and persists it through
 * ApplicationSettingsCacheManager. Orientation-fix settings are loaded and saved only when the
 * Revit API version is 2023. The screen can also empty the cache folder, or zip the last week's
 * .log files from that folder and post them with the user's description. FirstAppSettingsInit is a
 * static entry point that seeds default settings when none are cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DorneVex;
using DorneVex.Base;
using DorneVex.Communication;
using DorneVex.Enums;
using DorneVex.Model.CacheModels;
using DorneVex.UserManagement;
using DorneVex.Utils;
using DorneVex.Utils.CacheUtils;
using DorneVex.Utils.Command;
using ElroRia.Utils;
using GlassDatabase.model;
using static GlassDatabase.tools.HttpCommunication;
using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;
using Label = System.Windows.Controls.Label;
using MessageBox = System.Windows.MessageBox;

namespace ElroRia.ViewModel
{
    public class ApplicationSettingsVM : FPViewModelBase
    {
        /// <summary>
        /// Loaded from the cache in the constructor, or a new empty model when the cache returns
        /// null; Save mutates and re-persists this same instance.
        /// </summary>
        private ApplicationSettingsCacheModel Settings { get; }

        private WindowSettingsEnum _windowSettings;
        public WindowSettingsEnum WindowSettings
        {
            get => _windowSettings;
            set
            {
                _windowSettings = value;
                OnPropertyChanged(() => WindowSettings);
            }
        }

        private LoggerSettingsEnum _loggerSettings;
        public LoggerSettingsEnum LoggerSettings
        {
            get => _loggerSettings;
            set
            {
                _loggerSettings = value;
                OnPropertyChanged(() => LoggerSettings);
            }
        }

        private string _reportDescription;
        public string ReportDescription
        {
            get => _reportDescription;
            set
            {
                _reportDescription = value;
                OnPropertyChanged(() => ReportDescription);
            }
        }

        /// <summary>
        /// True from just before the upload request is posted until SendReport has shown its
        /// result; it stays false while the zip file is being built.
        /// </summary>
        private bool _sendingReport;
        public bool SendingReport
        {
            get => _sendingReport;
            set
            {
                _sendingReport = value;
                OnPropertyChanged(() => SendingReport);
            }
        }

        public List<EndPointEnum> EndPointsList => Enum.GetValues(typeof(EndPointEnum)).Cast<EndPointEnum>().ToList();

        private EndPointEnum _selectedEndPoint;

        public EndPointEnum SelectedEndPoint
        {
            get => _selectedEndPoint;
            set
            {
                _selectedEndPoint = value;
                OnPropertyChanged(() => SelectedEndPoint);
            }
        }

        /// <summary>
        /// SelectedUnit holds one of these localised strings and is mapped to Settings.IsMetric by
        /// string comparison in the constructor and in Save, so the three entries must stay
        /// distinct.
        /// </summary>
        public List<string> UnitsList => new()
        {
            Properties.Resources.Auto,
            Properties.Resources.Metric,
            Properties.Resources.Imperial
        };

        private string _selectedUnit;
        public string SelectedUnit
        {
            get => _selectedUnit;
            set
            {
                _selectedUnit = value;
                OnPropertyChanged(() => SelectedUnit);
            }
        }

        private float _boundingBoxesTolerance;
        public float BoundingBoxesTolerance
        {
            get => _boundingBoxesTolerance;
            set
            {
                _boundingBoxesTolerance = value;
                OnPropertyChanged(() => BoundingBoxesTolerance);
            }
        }

        private int _minimumRenderCount;
        public int MinimumRenderCount
        {
            get => _minimumRenderCount;
            set
            {
                _minimumRenderCount = value;
                OnPropertyChanged(() => MinimumRenderCount);
            }
        }

        /// <summary>
        /// When this is false, the orientation-fix values are neither read from nor written to
        /// Settings, so Save leaves the cached orientation values unchanged on other versions.
        /// </summary>
        public bool IsRevit2023 => StaticInit.RevitApiVersion == 2023;

        private bool _useOrientationTolerance;
        public bool UseOrientationTolerance
        {
            get => _useOrientationTolerance;
            set
            {
                _useOrientationTolerance = value;
                OnPropertyChanged(() => UseOrientationTolerance);
            }
        }

        private int _orientationTolerance;
        public int OrientationTolerance
        {
            get => _orientationTolerance;
            set
            {
                _orientationTolerance = value;
                OnPropertyChanged(() => OrientationTolerance);
            }
        }

        private OrientationFixEnum _orientationFixType;

        public OrientationFixEnum OrientationFixType
        {
            get => _orientationFixType;
            set
            {
                _orientationFixType = value;
                OnPropertyChanged(() => OrientationFixType);
            }
        }

        /// <summary>
        /// Every read builds a new DelegateCommand; the Change commands take the chosen enum value
        /// as their command parameter.
        /// </summary>
        public ICommand ChangeWindowSettingsCommand => new DelegateCommand(ChangeWindowSettings);
        public ICommand ChangeLoggerSettingsCommand => new DelegateCommand(ChangeLoggerSettings);
        public ICommand ClearCacheCommand => new DelegateCommand(ClearCache);
        public ICommand SendReportCommand => new DelegateCommand(SendReport);
        /// <summary>
        /// Resets only the bound value; 15 is stored only when Save runs.
        /// </summary>
        public ICommand DefaultOrientationToleranceCommand => new DelegateCommand(() => OrientationTolerance = 15);

        public ICommand ChangeOrientationFixCommand => new DelegateCommand(ChangeOrientationFixType);

        public ICommand SaveCommand => new DelegateCommand(Save);

        public ApplicationSettingsVM()
        {
            Settings = ApplicationSettingsCacheManager.Instance.GetCache();

            if (Settings == null)
            {
                Settings = new ApplicationSettingsCacheModel();
                // With no cached settings, the bound properties keep their type defaults (enum
                // defaults, no selected unit, zero tolerance and count) and the orientation block
                // below never runs.
                return;
            }

            WindowSettings = Settings.WindowSettings;

            LoggerSettings = Settings.LoggerSettings;

            // A null IsMetric maps to Auto, true maps to Metric and false maps to Imperial; Save
            // applies the reverse mapping.
            SelectedUnit =
                UnitsList.FirstOrDefault(i => Settings.IsMetric == null
                    ? i == Properties.Resources.Auto
                    : Settings.IsMetric.GetValueOrDefault()
                        ? i == Properties.Resources.Metric
                        : i == Properties.Resources.Imperial);

            SelectedEndPoint = Settings.EndPoint;

            // A zero or negative cached value falls back to the StaticInit default, so a cached
            // tolerance of 0 shows StaticInit.BoundingBoxesTolerance; MinimumRenderCount and
            // OrientationTolerance follow the same rule.
            BoundingBoxesTolerance = Settings.BoundingBoxesTolerance > 0
                ? Settings.BoundingBoxesTolerance
                : StaticInit.BoundingBoxesTolerance;

            MinimumRenderCount = Settings.MinimumRenderCount > 0
                ? Settings.MinimumRenderCount
                : StaticInit.MinimumRenderCount;

            if (IsRevit2023)
            {
                OrientationFixType = Settings.OrientationFixType;

                UseOrientationTolerance = Settings.UseOrientationTolerance;

                OrientationTolerance = Settings.OrientationFixTolerance > 0
                    ? Settings.OrientationFixTolerance
                    : StaticInit.OrientationTolerance;
            }
        }

        /// <summary>
        /// Ignores any parameter that is not a WindowSettingsEnum. Only Public (the same value as
        /// PinToTop) acts on the main window at once, by setting Topmost; other values leave Topmost
        /// as it is, and the choice is persisted only by Save.
        /// </summary>
        private void ChangeWindowSettings(object obj)
        {
            if (obj is not WindowSettingsEnum windowSettings)
                return;
            
            WindowSettings = windowSettings;

            if (StaticInit.MainView != null)
            {
                if (WindowSettings == WindowSettingsEnum.Public)
                    StaticInit.MainView.Topmost = true;
            }
        }

        public void ChangeLoggerSettings(object obj)
        {
            if (obj is not LoggerSettingsEnum loggerSettings)
                return;

            LoggerSettings = loggerSettings;
        }

        /// <summary>
        /// Asks for confirmation, then deletes the whole cache folder recursively and recreates it
        /// empty. That folder is also where CreateZipFile reads .log files and writes LogFiles.zip.
        /// The success message also appears when the folder did not exist; any exception is shown
        /// to the user and logged.
        /// </summary>
        private void ClearCache()
        {
            try
            {
                if (MessageBox.Show(Properties.Resources.ClearCacheQuestion, Properties.Resources.Question,
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    if (Directory.Exists(AppInit.Instance.CachePath))
                    {
                        Directory.Delete(AppInit.Instance.CachePath, true);
                        // Recreated so that later readers find the folder; CreateZipFile's
                        // GetFiles call would throw on a missing folder.
                        Directory.CreateDirectory(AppInit.Instance.CachePath);
                    }

                    MessageBox.Show(Properties.Resources.CacheCleared, Properties.Resources.Info, MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Properties.Resources.Info, MessageBoxButton.OK,
                    MessageBoxImage.Information);
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Upload builds the zip synchronously before its first await, so the UI thread stays busy
        /// while it zips. Any non-success status code, for example 401 or 500, shows the error
        /// message.
        /// </summary>
        private async void SendReport()
        {
            try
            {
                var result = await Upload();

                if (result.IsSuccessStatusCode)
                {
                    MessageBox.Show(Properties.Resources.ReportSent, Properties.Resources.Info, MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(Properties.Resources.ErrorSendingReport, Properties.Resources.Error,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                MessageBox.Show(Properties.Resources.ErrorSendingReport, Properties.Resources.Error,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
            finally
            {
                // MessageBox.Show is modal, so this line runs only after the user has dismissed the
                // result message.
                SendingReport = false;
            }
        }

        private void ChangeOrientationFixType(object obj)
        {
            if (obj is not OrientationFixEnum orientationFixType)
                return;

            OrientationFixType = orientationFixType;
        }

        /// <summary>
        /// Collects the top-level .log files in the cache folder that were created in the last
        /// seven days and zips them into LogFiles.zip in the same folder. It overwrites any earlier
        /// archive and returns the archive's path. The cutoff compares each creation date at
        /// midnight with now minus seven days, time of day included. At 14:00 on day 10 the cutoff
        /// is day 3 at 14:00, so a file from day 3 is left out and files from days 4 to 10 are
        /// included.
        /// </summary>
        private string CreateZipFile()
        {
            DirectoryInfo directory = new DirectoryInfo(AppInit.Instance.CachePath);
            var logFiles = directory.GetFiles().Where(i => Path.GetExtension(i.FullName) == ".log").ToList();

            string filePath = AppInit.Instance.CachePath + "\\LogFiles.zip";

            using (FileStream filesCompressed =
                   File.Create(filePath))
            {
                using (ZipArchive zip =
                       new ZipArchive(filesCompressed, ZipArchiveMode.Create))
                {
                    foreach (FileInfo logFile in logFiles.Where(i => i.CreationTime.Date >= DateTime.Now.AddDays(-7)))
                    {
                        try
                        {
                            // A file created today is zipped from a copy with a -copy.log suffix
                            // in the same folder, which is deleted once zipped; the archive
                            // entry keeps the original file name. Older files are zipped directly.
                            if (logFile.CreationTime.Date == DateTime.Now.Date)
                            {
                                string newFilePath = logFile.FullName.Replace(".log", "") + "-copy.log";
                                File.Copy(logFile.FullName, newFilePath, true);
                                try
                                {
                                    zip.CreateEntryFromFile(newFilePath, logFile.Name, CompressionLevel.Optimal);
                                }
                                finally
                                {
                                    File.Delete(newFilePath);
                                }
                            }
                            else
                            {
                                zip.CreateEntryFromFile(logFile.FullName, logFile.Name, CompressionLevel.Optimal);
                            }
                        }
                        catch (Exception e)
                        {
                            // A file that cannot be copied or read is logged and left out, so the
                            // archive can be partial or empty.
                            Logger.Error(e);
                        }
                    }
                }
            }

            return filePath;
        }

        /// <summary>
        /// Builds the zip, then posts it as a multipart form with boundary fileForm and one part
        /// named LogFiles.zip. The license key falls back to a fixed placeholder when no
        /// registration data is loaded. ReportDescription travels in the error_description header,
        /// not in the body. The stream, content and client are disposed once the response arrives,
        /// and the caller reads only the status code.
        /// </summary>
        private async Task<HttpResponseMessage> Upload()
        {
            string filePath = CreateZipFile();

            using (MultipartFormDataContent formContent = new MultipartFormDataContent("fileForm"))
            {
                using (var fileStream = File.OpenRead(filePath))
                {
                    formContent.Headers.ContentType.MediaType = "multipart/form-data";
                    //Adding file
                    formContent.Add(new StreamContent(fileStream), "LogFiles.zip", "LogFiles.zip");
                    //Creating client to connect a service

                    using (var client = new HttpClient())
                    {
                        string licenseKey = UserInfoUtility.Instance.RegistrationData != null
                            ? UserInfoUtility.Instance.RegistrationData.license_key
                            : "YOUR-LICENSE-KEY";

                        //Setting header properties

                        client.DefaultRequestHeaders.Add("Authorization", FPToken.Instance.GetToken);
                        client.DefaultRequestHeaders.Add("license_key", licenseKey);
                        client.DefaultRequestHeaders.Add("error_description", ReportDescription);
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("multipart/form-data"));

                        SendingReport = true;

                        EndPoints endPoints = new EndPoints();


                        //Sending request and getting response back
                        var result = await client.PostAsync(endPoints.URL_SEND_ERROR_LOGS, formContent);

                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cached settings unchanged, without filling in zero values. When nothing is
        /// cached, it creates defaults (private window, verbose logging, automatic units,
        /// StaticInit tolerances, no orientation fix, orientation tolerance off), caches them and
        /// returns them.
        /// </summary>
        public static ApplicationSettingsCacheModel FirstAppSettingsInit()
        {
            var applicationSettingsCacheModel = ApplicationSettingsCacheManager.Instance.GetCache();

            if (applicationSettingsCacheModel == null)
            {
                applicationSettingsCacheModel = new ApplicationSettingsCacheModel()
                {
                    WindowSettings = WindowSettingsEnum.Private,
                    LoggerSettings = LoggerSettingsEnum.Verbose,
                    IsMetric = null,
                    BoundingBoxesTolerance = StaticInit.BoundingBoxesTolerance,
                    MinimumRenderCount = StaticInit.MinimumRenderCount,
                    OrientationFixType = OrientationFixEnum.None,
                    UseOrientationTolerance = false,
                    OrientationFixTolerance = StaticInit.OrientationTolerance
                };
                ApplicationSettingsCacheManager.Instance.SetCache(applicationSettingsCacheModel);
            }

            return applicationSettingsCacheModel;
        }

        private void Save()
        {
            Settings.WindowSettings = WindowSettings;

            Settings.LoggerSettings = LoggerSettings;

            if (SelectedUnit == Properties.Resources.Auto)
            {
                Settings.IsMetric = null;
            }
            else
            {
                Settings.IsMetric = SelectedUnit == Properties.Resources.Metric;
            }

            Settings.EndPoint = SelectedEndPoint;

            // The session operation is recorded on every save with Metric or Imperial selected,
            // even if the unit did not change; Auto records nothing.
            if (SelectedUnit != Properties.Resources.Auto)
                Utils.FpSessionLoggingUtils.Instance.AddSessionOperation(SessionOperation.UnitSettingsChanged);

            Settings.BoundingBoxesTolerance = BoundingBoxesTolerance;

            Settings.MinimumRenderCount = MinimumRenderCount;

            // Written only on Revit 2023, matching the constructor, so the stored orientation
            // values survive unchanged on other versions.
            if (IsRevit2023)
            {
                Settings.OrientationFixType = OrientationFixType;

                Settings.UseOrientationTolerance = UseOrientationTolerance;

                Settings.OrientationFixTolerance = OrientationTolerance;
            }

            ApplicationSettingsCacheManager.Instance.SetCache(Settings);

            MessageBox.Show(Properties.Resources.SettingsSaved, Properties.Resources.Info, MessageBoxButton.OK,
                MessageBoxImage.Information);
        }
    }
}
