/*
 * Splash screen for the desktop app. It lists cached project files, and opening a document,
 * whether chosen from the list, from a file dialog or passed in at startup, loads its cached
 * building. OpenFile stores the document name and its derived title and energy model id, marks
 * extraction as running, then asks the desktop BuildingCalculator for the cached building and
 * reports the result through DocumentOpened.
 */
using DorneVex;
using DorneVex.Utils.Command;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Enums;
using ValviTro.Utils.BuildingAnalyze;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using BuildingCalculator = ValviTro.Utils.BuildingAnalyze.BuildingCalculator;

namespace ValviTro.ViewModel
{
    public class SplashscreenVM:ElroRia.ViewModel.SplashscreenVM
    {
        public override string Title => "ElroRia DESKTOP  ";

        /// <summary>
        /// Rebuilt on every read, this maps each file's full path to its friendly name. A missing
        /// cache folder gives an empty map, and the extension test is exact and case-sensitive.
        /// </summary>
        public Dictionary<string, string> DocumentsList 
        {
            get
            {
                if (!Directory.Exists(AppInit.Instance.CachePath))
                    return new Dictionary<string, string>();

                string[] projectFiles = Directory.GetFiles(AppInit.Instance.CachePath);
                List<string> selectedFiles = projectFiles.Where(i => Path.GetExtension(i) == ".tornevio").ToList();

                return selectedFiles.ToDictionary(i => i, j => j.ToFriendlyCachedFileName());
            }
        }

        KeyValuePair<string,string> _selectedValue;
        public KeyValuePair<string, string> SelectedValue
        {
            get
            {
                return _selectedValue;
            }
            // Every assignment opens the file, even when the same entry is chosen again.
            set
            {
                _selectedValue = value;
                OnPropertyChanged(() => SelectedValue);

                OpenFile(value.Key);
            }
        }

        public Action<DocumentOpenStatusEnum> DocumentOpened { get; set; } 
       

        public ICommand OpenFileDialogCommand 
        {
            get
            {
                return new DelegateCommand(OpenFileFromBrowser);
            }
        }

        public SplashscreenVM()
        {
            // This must be assigned before the startup OpenFile below, because OpenFile calls the
            // calculator.
            _buildingCalculator = new BuildingCalculator(Logger);
            
            //Open new document
            if (!string.IsNullOrEmpty(AppInit.Instance.OpenedDocumentName))
            {
                OpenFile(AppInit.Instance.OpenedDocumentName);
            }
        }

        protected void OpenFileFromBrowser() 
        {
            using (System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog()
            {
                InitialDirectory = "c:\\",
                Filter = "ElroRia Files (*.tornevio)|*.tornevio",
                FilterIndex = 2,
                RestoreDirectory = true
            })
            {
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    OpenFile(dlg.FileName);
                }
            }
        }

        public void OpenFile(string fileName)
        {
            // The name is stored on AppInit first, which lets the constructor reopen the same
            // document in a new instance.
            AppInit.Instance.OpenedDocumentName = fileName;
            //Update Static data
            StaticInit.DocumentTitle = fileName.ToFriendlyCachedFileName();
            StaticInit.EnergyModelID = fileName.GetEnergyModelFromFileName();

            BuildingExtracting = true;
            _buildingCalculator.GetCachedBuilding((bool success) => 
            {
                // The busy flag is cleared before listeners hear the result, and a failed load is
                // reported as an unreadable document.
                BuildingExtracting = false;
                DocumentOpened?.Invoke(success ? DocumentOpenStatusEnum.Open : DocumentOpenStatusEnum.CanNotReadDocument);
            });
        }

        public void SplashscreenClosed()
        {
            // Reported as Closed, the same way as a document status from OpenFile.
            DocumentOpened?.Invoke(DocumentOpenStatusEnum.Closed);
        }
    }
}
