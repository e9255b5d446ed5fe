/*
 * Lists the glazing elements that lack analytical properties, one row per Revit type, and lets the
 * user highlight, select, open or assign the default glass to those types. The constructor takes a
 * one-time snapshot of such glazing, builds the rows from it and subscribes to document changes;
 * OnDisposed removes that subscription. Both fix paths hand a request to the shared transaction
 * manager. Its callback copies the new type data into the building's element models, marks the
 * matching rows fixed and then raises Fixed. Later edits to the selected type in Revit re-read its
 * properties to refresh that row.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils;
using ElroRia.ViewModel;
using CyreNia.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ElsaFen.ViewModel
{
    public class BuildingQuickFixVM : ElroRia.ViewModel.BuildingQuickFixVM
    {
        /// <summary>
        /// Shared instance; the same object must be used in OnDisposed so the handler added in the
        /// constructor is the one removed.
        /// </summary>
        private Common_Revit.Transactions.RevitTransactionManager _transactionManager;
        /// <summary>
        /// Filled once in the constructor and never rebuilt, so rows, highlights and selections
        /// keep the set of elements that lacked properties when the view model was created.
        /// </summary>
        private readonly List<FPGlazingElementModel> _glazingWithoutProperties;

        public BuildingQuickFixVM(ElroRia.ViewModel.BuildingViewer3DVM buildingElements) : base(buildingElements)
        {
            _transactionManager = GetTransactionManager.Instance.TransactionManager;
            _glazingWithoutProperties = Building
                .BuildingElements
                .GetAllElements()
                .OfType<FPGlazingElementModel>()
                .Where(i => !i.Properties.HasAnalyticalProperties())
                .ToList();
            // GetData groups the list built just above, so the list must be filled first.
            GetData();
            _transactionManager.RevitDocumentChanged += OnRevitDocumentChanged;
        }

        private List<QuickFixModel> _models;
        public List<QuickFixModel> Models
        {
            get { return _models; }
            set
            {
                _models = value;
                OnPropertyChanged(() => Models);
            }
        }

        private QuickFixModel _selectedModel;
        public QuickFixModel SelectedModel
        {
            get { return _selectedModel; }
            set
            {
                _selectedModel = value;
                OnPropertyChanged(() => SelectedModel);
                // The fix-selected action is enabled exactly when a row is selected; setting null
                // disables it.
                FixSelectedEnabled = _selectedModel != null;
            }
        }

        private bool _fixSelectedEnabled;
        public bool FixSelectedEnabled
        {
            get { return _fixSelectedEnabled; }
            set
            {
                _fixSelectedEnabled = value;
                OnPropertyChanged(() => FixSelectedEnabled);
            }
        }

        public ICommand HighlightGlazingCommand
        {
            get
            {
                return new DelegateCommand(model =>
                {
                    var m = (QuickFixModel)model;
                    // OfType keeps only glazing that is also a mesh element; setting this list
                    // replaces any earlier highlight in the viewer.
                    _buildingElements.HighlightedBuildingMeshElements = _glazingWithoutProperties
                        .Where(i => i.Properties.TypeId == m.TypeId)
                        .OfType<FPMeshElementModel>()
                        .ToList();
                });
            }
        }

        public ICommand SelectGlazingItemsCommand
        {
            get
            {
                return new DelegateCommand(model =>
                {
                    var m = (QuickFixModel)model;
                    // Keeps at most one row selected: all other rows are cleared and the clicked
                    // row toggles. Clicking an already selected row deselects it and sets the
                    // viewer selection to null.
                    var otherModels = Models.Except(new List<QuickFixModel>() { m }).ToList();
                    otherModels.ForEach(i => { i.IsSelected = false; });

                    m.IsSelected = !m.IsSelected;
                    _buildingElements.SelectedBuildingMeshElements = m.IsSelected
                        ? _glazingWithoutProperties.Where(i => i.Properties.TypeId == m.TypeId).OfType<FPMeshElementModel>().ToList()
                        : null;
                });
            }
        }

        public ICommand ClearHighlightCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    _buildingElements.HighlightedBuildingMeshElements = null;
                });
            }
        }

        public ICommand OpenInRevitCommand
        {
            get
            {
                return new DelegateCommand(OpenInRevit);
            }
        }

        public ICommand FixSelectedCommand
        {
            get
            {
                return new DelegateCommand(FixSelected);
            }
        }

        /// <summary>
        /// Receives the success flag after every fix attempt, whether it succeeded or not.
        /// </summary>
        public Action<bool> Fixed { get; set; }

        private void OnRevitDocumentChanged(DocumentChangedEventArgs documentChanges)
        {
            var idsModified = documentChanges.GetModifiedElementIds();
            // Changes are ignored while no row is selected; only the selected type is refreshed.
            if (idsModified == null || SelectedModel == null) return;

            // Matches by integer id, so edits to elements other than the selected type's element
            // return early.
            var currentId = idsModified.FirstOrDefault(i => i.IntegerValue == SelectedModel.TypeId);
            if (currentId == null) return;

            var element = Common_Revit.StaticRevitData.Document.GetElement(currentId);
            var glazingsOfCurrentType = Building
                .BuildingElements
                .GetAllElements()
                .Where(i => i.Properties.TypeId == SelectedModel.TypeId)
                .ToList();
            // Runs over every building element whose type id matches, not only the glazing
            // snapshot, and copies the analytical data from the changed Revit element.
            glazingsOfCurrentType.ForEach(i => Utils.Extensions.SetAnalyticalProperties(i, element));
            var properties = glazingsOfCurrentType.First().Properties;

            // A positive visual light transmittance counts as having analytical properties. For
            // example, a value of 0 marks the row not fixed and shows "<None>".
            var hasAnalyticalProperties = properties.VisualLightTransmittance > 0;
            Models.First(i => i.TypeId == SelectedModel.TypeId).IsFixed = hasAnalyticalProperties;
            Models.First(i => i.TypeId == SelectedModel.TypeId).AnalyticalPropertyName = hasAnalyticalProperties ? properties.AnalyticalPropertiesName : "<None>";
        }

        public void GetData()
        {
            // One row per type id. For example, five glazings spread over two types give two rows,
            // each named from its group's first element.
            Models = _glazingWithoutProperties.GroupBy(i => i.Properties.TypeId)
                .Select(i => new QuickFixModel
                {
                    TypeId = i.Key,
                    TypeName = i.First().Properties.TypeName,
                    AnalyticalPropertyName = Resources.NoAnalyticalProperties,
                    ElementsIds = i.Select(e => e.Id.ElementId).ToList()
                }).ToList();
        }

        protected override void FixAll()
        {
            // Looks up the Revit type element for every row, including rows already fixed.
            var feedbackTypes = Models.Select(i => Common_Revit.StaticRevitData.Document.GetElement(new ElementId(i.TypeId))).ToList();
            // Every type gets the same default glass name.
            var analyticalPropsName = DorneVex.AppInit.Instance.DefaultGlass.name;
            Common_Revit.RevitParameterUtils.Instance.SetAnalyticalData_ConstructionName(feedbackTypes, analyticalPropsName, _transactionManager, (canSet, feedbackTypes) =>
            {
                if (canSet)
                {
                    // Reads glazing from the current building instead of the snapshot, so every
                    // glazing of a fixed type is updated, even glazing that already had
                    // properties.
                    var newGlazings = Building.BuildingElements.GetAllElements().OfType<FPGlazingElementModel>().ToList();
                    foreach (var type in feedbackTypes)
                    {
                        // Rows are matched by type id and shown with the default glass name rather
                        // than a value read back from Revit.
                        newGlazings.Where(i => type.Id.IntegerValue == i.Properties.TypeId).ToList().ForEach(i => { Utils.Extensions.SetAnalyticalProperties(i, type); });
                        Models.Where(i => i.TypeId == type.Id.IntegerValue).ToList().ForEach(i => { i.IsFixed = true; i.AnalyticalPropertyName = analyticalPropsName; });
                    }
                }
                else
                {
                    MessageBox.Show(Resources.QuickFix_CouldNotFixFamilyType, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                Fixed?.Invoke(canSet);
            });
            // Called whatever the outcome, without depending on the callback's canSet result.
            base.FixAll();
        }

        private void FixSelected()
        {
            // Needs SelectedModel to be non-null; the FixSelectedEnabled flag ties the action to
            // having a selection.
            var element = Common_Revit.StaticRevitData.Document.GetElement(new ElementId(SelectedModel.TypeId));
            var analyticalPropsName = DorneVex.AppInit.Instance.DefaultGlass.name;
            Common_Revit.RevitParameterUtils.Instance.SetAnalyticalData_ConstructionName(element, analyticalPropsName, _transactionManager, (canSet, feedbackElement) =>
            {
                if (canSet)
                {
                    Building.BuildingElements.GetAllElements().OfType<FPGlazingElementModel>().ToList().Where(i => feedbackElement.Id.IntegerValue == i.Properties.TypeId).ToList().ForEach(i => { Utils.Extensions.SetAnalyticalProperties(i, feedbackElement); });
                    Models.Where(i => i.TypeId == feedbackElement.Id.IntegerValue).ToList().ForEach(i => { i.IsFixed = true; i.AnalyticalPropertyName = analyticalPropsName; });
                }
                else
                {
                    MessageBox.Show(Resources.QuickFix_CouldNotFixFamilyType, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                Fixed?.Invoke(canSet);
            });
            // Set right after the request is handed off, whether or not the fix succeeds.
            DoneEnabled = true;
        }

        private void OpenInRevit()
        {
            // With this API version, the action shows a warning and does nothing else.
            if (DorneVex.StaticInit.RevitApiVersion == 2023)
            {
                MessageBox.Show(Resources.NotAvailableIn2023, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            RevitCommandId commandId = RevitCommandId.LookupPostableCommandId(PostableCommand.ElementProperties);
            // If Revit refuses the command, the method silently does nothing.
            if (Common_Revit.StaticRevitData.Application.CanPostCommand(commandId))
            {
                try
                {
                    // Queued through the transaction manager. When it runs, it selects the type
                    // element, clears its pin if set, and then posts the element-properties
                    // command.
                    _transactionManager.AddToTransactionQueue(new Common_Revit.Transactions.RevitTransaction("Open the Properties Window", (a) =>
                    {
                        Common_Revit.StaticRevitData.Application.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>() { new ElementId(SelectedModel.TypeId) });
                        var element = Common_Revit.StaticRevitData.Application.ActiveUIDocument.Document.GetElement(new ElementId(SelectedModel.TypeId));
                        if (element.Pinned)
                        {
                            element.Pinned = false;
                        }

                        Common_Revit.StaticRevitData.Application.PostCommand(commandId);
                    }));
                }
                catch (Exception e)
                {
                    // Failures are only logged; the user sees no message.
                    Logger.Error($"Couldn't post Open Properties Window command: {e.Message}, {e.StackTrace}");
                }
            }
        }

        public override void OnDisposed()
        {
            // Unsubscribing stops document edits from reaching a disposed view model. The viewer's
            // selection is then cleared so no glazing stays selected after closing.
            _transactionManager.RevitDocumentChanged -= OnRevitDocumentChanged;
            if (_buildingElements != null && _buildingElements.SelectedBuildingMeshElements != null) _buildingElements.SelectedBuildingMeshElements = null;
            base.OnDisposed();
        }
    }
}
