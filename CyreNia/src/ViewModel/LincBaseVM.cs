/*
 * Applies a glass product chosen in the glass database to Revit window families. It targets either
 * the family instance last selected in Revit or, in bulk, the glazing elements on checked wall
 * surfaces. The constructor subscribes to Revit selection changes so SelectedFamily follows the
 * selection, and it routes GlassImport's results and callbacks back through this view model.
 * ImportFromLincToRevit chooses the path and opens an options dialog for the surface case. The
 * dialog's Applied callback runs ApplyGlassToSurfaces, which narrows the glazing to main-document
 * elements before importing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common_Revit;
using Common_Revit.Enums;
using Common_Revit.Objects;
using Common_Revit.Transactions;
using DorneVex;
using DorneVex.Enums;
using DorneVex.Model;
using DorneVex.UserControls;
using DorneVex.Utils;
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElroRia.ViewModel;
using CyreNia.Properties;
using CyreNia.Utils;
using CyreNia.View;
using GlassDatabase.model;
using GlassDatabase.tools;
using GlassDatabase.View;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace CyreNia.ViewModel;
public class LincBaseVM : ElroRia.ViewModel.LincBaseVM
{
    protected readonly RevitTransactionManager _transactionManager;
    public delegate void GlassApplyingDelegate(GlassModel glass);
    public event GlassApplyingDelegate GlassApplying;
    public event GlassApplyingDelegate GlassApplied;
    /// <summary>
    /// Null when no family instance is tracked; when set, import targets only this instance and the
    /// surface path is skipped.
    /// </summary>
    public FamilyInstance? SelectedFamily { get; set; }
    public GlassImport GlassImport { get; }

    public ICommand ImportData => new DelegateCommand(ImportFromLincToRevit);

    public LincBaseVM(FPProjectModel project) : base(project)
    {
        _transactionManager = GetTransactionManager.Instance.TransactionManager;
        _transactionManager.RevitSelectedElementsChanged += _transactionManager_RevitSelectionChanged;
        GlassImport = new GlassImport(_transactionManager);
        GlassImport.ItemsUpdated += OnItemsUpdated;
        // The lambdas read the events when they are called, so handlers attached after
        // construction are still raised.
        GlassImport.OnGlassApplying = (g) => GlassApplying?.Invoke(g);
        GlassImport.OnGlassApplied = (g) => GlassApplied?.Invoke(g);
    }

    /// <summary>
    /// A single result becomes a message box: Updated gives an Info box, NoChange gives a Warning
    /// box still titled Info, and anything else gives an Error box. Zero or several results open
    /// the UpdateStatusView dialog instead.
    /// </summary>
    private void OnItemsUpdated(List<UpdateRevitStatusObject> obj)
    {
        if (obj.Count == 1)
        {
            string title = obj.First().Status == UpdateRevitEnum.Updated || obj.First().Status == UpdateRevitEnum.NoChange
                ? "Info" 
                : "Error";

            CustomMessageBoxTypeEnum type = obj.First().Status == UpdateRevitEnum.Updated
                ? CustomMessageBoxTypeEnum.Info
                : obj.First().Status == UpdateRevitEnum.NoChange
                    ? CustomMessageBoxTypeEnum.Warning
                    : CustomMessageBoxTypeEnum.Error;

            CustomMessageBox.Show(obj.First().Message, title, type, null);
        }
        else
        {
            new UpdateStatusView()
            {
                UpdateStatus = obj
            }.ShowDialog();
        }
    }

    /// <summary>
    /// Re-checks the Revit selection once glass data is bound, so a family selected before the view
    /// loaded is picked up.
    /// </summary>
    protected override void Model_OnItemsBinded(PaginatedGlass data)
    {
        base.Model_OnItemsBinded(data);
        CheckSelection();
    }

    private void _transactionManager_RevitSelectionChanged(List<ElementId> elements)
    {
        CheckSelection();
    }

    /// <summary>
    /// Only the last selected id is used; if that element is not a FamilyInstance, SelectedFamily
    /// keeps its previous value, and re-selecting the same id returns early.
    /// </summary>
    private void CheckSelection()
    {
        var uiDoc = StaticRevitData.Application.ActiveUIDocument;

        if (uiDoc?.Selection != null && uiDoc.Selection.GetElementIds().Any())
        {
            var family = uiDoc.Document.GetElement(uiDoc.Selection.GetElementIds().Last()) as FamilyInstance;

            if (family != null)
            {
                if (SelectedFamily != null && SelectedFamily.Id == family.Id)
                {
                    return;
                }

                SelectedFamily = family;
            }
        }
        else if (uiDoc?.Selection == null || uiDoc.Selection.GetElementIds().Count == 0)
        {
            if (SelectedFamily != null && SelectedFamily != null)
            {
                SelectedFamily = null;
            }
        }
    }

    /// <summary>
    /// A glass must be chosen first, then a selected family takes priority over surfaces.
    /// </summary>
    private void ImportFromLincToRevit()
    {
        if (GlassVM.SelectedGlass == null)
        {
            MessageBox.Show(Resources.SelectGlassFromDatabase, ElroRia.Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        if (SelectedFamily != null)
        {
            GlassImport.Import(GlassVM.SelectedGlass, SelectedFamily);
            return;
        }

        // Counts checked wall surfaces with glazing above zero percent; this only gates the
        // options dialog, while the real elements are gathered later in GetSurfaceElements.
        var allSurfacesElementsCount = _building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().Count(i => i.IsChecked == true && i.PercentageGlazing > 0);

        if (allSurfacesElementsCount == 0)
        {
            MessageBox.Show(Resources.SelectSurfaceWithGlassElements, ElroRia.Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        var optionsVM = NavigationService.Instance.Navigate<GlassImportOptionsVM>();

        if (optionsVM != null)
        {
            // The options view model calls this with the user's duplicate-family choice, so import
            // runs only after the dialog is confirmed.
            optionsVM.Applied = ApplyGlassToSurfaces;
        }
    }

    /// <summary>
    /// Exceptions from gathering or importing are logged here and not rethrown.
    /// </summary>
    private void ApplyGlassToSurfaces(bool duplicateFamily)
    {
        try
        {
            List<Element> elements = GetSurfaceElements();
            if (elements == null)
            {
                return;
            }

            if (duplicateFamily)
            {
                GlassImport.MultiImportAndDuplicate(GlassVM.SelectedGlass, elements);
            }
            else
            {
                GlassImport.MultiImport(GlassVM.SelectedGlass, elements);
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
    }

    /// <summary>
    /// Returns null after showing a warning when nothing can be imported; the caller treats null as
    /// a signal to stop.
    /// </summary>
    private List<Element>? GetSurfaceElements()
    {
        var surfaceElements = _building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>()
            .Where(i => i.SurfaceElements != null && i.IsChecked == true)
            .SelectMany(i => i.SurfaceElements)
            .OfType<FPGlazingElementModel>().ToList();

        // get all selected surfaces glass (includes the glass in linked document)
        if (surfaceElements.Count == 0)
        {
            MessageBox.Show(Resources.SelectedSurfacesWithoutGlass, ElroRia.Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
            return null;
        }

        // Keeps glazing whose DocumentId matches the document flagged IsMainDocument; First throws
        // if none is flagged. Example: 5 glazing elements, 2 from a link, gives 3 kept and the
        // warning below.
        var filteredElements = surfaceElements.Where(i => i.Id.DocumentId == _transactionManager.Documents.First(d => d.IsMainDocument).DocumentId).ToList();
        var unfilteredElements = surfaceElements.Except(filteredElements).ToList();

        if (filteredElements.Count == 0)
        {
            MessageBox.Show(Resources.AllSelectedElementsBelongsToLinkedDocuments, ElroRia.Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
            return null;
        }

        if (unfilteredElements.Any())
        {
            MessageBox.Show(Resources.SomeSelectedElementsBelongsToLinkedDocuments, ElroRia.Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        // Each kept id is resolved to a Revit Element through the active UI document.
        var elements = filteredElements.Select(i => StaticRevitData.Application.ActiveUIDocument.Document.GetElement(new ElementId(i.Id.ElementId))).ToList();
        return elements;
    }

    public override void Dispose()
    {
        base.Dispose();

        // Detaches the selection handler so Revit selection events stop reaching a disposed view
        // model.
        _transactionManager.RevitSelectedElementsChanged -= _transactionManager_RevitSelectionChanged;
    }
}
