/*
 * Lets the user group checked wall surfaces of a building, preview the windows to be placed as red
 * lines in a 3D viewer, and then create Revit window family instances on the host walls. On
 * construction it looks for window family symbols whose family name starts with
 * "ElroRiaWindowFamily". If none are found, it disables adding, loads the family, and finishes
 * setup from transaction-manager events. CreateGroupsAndPreviewCommand validates the input and
 * fills CalculatedSurfaces, and the preview and add commands then reuse those groups after
 * clamping the distances. Placement is queued as a Revit transaction, and the chosen glass
 * specification is then imported onto the new instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using DorneVex.Enums;
using DorneVex.UserControls;
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElsaFen.Properties;
using ElroRia.Utils;
using ElroRia.Utils.Objects;
using ElroRia.ViewModel;
using ElsaFen.Utils.AddGlazingUtils;
using CyreNia.Utils;
using CyreNia.ViewModel;
using GlassDatabase.tools;
using GlassDatabase.viewModel;
using Common_Revit;
using Common_Revit.Enums;
using Common_Revit.Objects;
using Common_Revit.Transactions;
using HelixToolkit.Wpf.SharpDX;
using DorneVex.Model;
using Element = Autodesk.Revit.DB.Element;
using FamilyInstance = Autodesk.Revit.DB.FamilyInstance;
using LincVM = CyreNia.ViewModel.LincVM;
using Line = Autodesk.Revit.DB.Line;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace ElsaFen.ViewModel
{
	public class AddWindowsVM : ActivatorBaseVM
	{
		#region Variables and Properties

		private readonly CreationUtils _creationUtils;
		private RevitTransactionManager _transactionManager;
		/// <summary>
		/// Stays null until GetSurfaceGroups first runs, which happens only from
		/// CreateGroupsAndPreviewCommand.
		/// </summary>
		public List<CalculatedSurfaceData> CalculatedSurfaces { get; set; }
		/// <summary>
		/// Lower bound that ValidateDistanceValues applies to width, height, cill height and, for
		/// non-spread windows, separation distance.
		/// </summary>
		private const int MIN_DISTANCE_LENGTH = 400;

		private NewRenvoLinWindowInstance _creationModel;
		public NewRenvoLinWindowInstance CreationModel
		{
			get { return _creationModel; }
			set
			{
				_creationModel = value;
				OnPropertyChanged(() => CreationModel);
			}
		}

		/// <summary>
		/// Builds a fresh list of every PriorityEnum value on each read, so the list always matches
		/// the enum.
		/// </summary>
		public List<PriorityEnum> TargetPriorities
		{
			get { return Enum.GetValues(typeof(PriorityEnum)).OfType<PriorityEnum>().ToList(); }
		}

		private LincVM _linc;
		public LincVM Linc
		{
			get { return _linc; }
			set
			{
				_linc = value;
				OnPropertyChanged(() => Linc);
			}
		}

		private bool _canAddWindows = true;
		public bool CanAddWindows
		{
			get { return _canAddWindows; }
			set
			{
				_canAddWindows = value;
				OnPropertyChanged(() => CanAddWindows);
			}
		}

		/// <summary>
		/// Holds the result of LoadElroRiaFamilies and is only assigned when no matching window
		/// symbol existed at construction.
		/// </summary>
		public bool RenvolinWindowFamilyPreset { get; set; }

		private int _selectedSurfaceGroupIndex;
		public int SelectedSurfaceGroupIndex
		{
			get { return _selectedSurfaceGroupIndex; }
			// A non-negative index redraws the preview limited to that group. A negative index
			// only raises the change notification, so the current preview stays as it is.
			set
			{
				_selectedSurfaceGroupIndex = value;
				OnPropertyChanged(() => SelectedSurfaceGroupIndex);
				if (value >= 0)
				{
					ShowPreview(true);
				}
			}
		}

		private bool _surfacePrevewMode;
		public bool SurfacePreviewMode
		{
			get { return _surfacePrevewMode; }
			set
			{
				_surfacePrevewMode = value;
				OnPropertyChanged(() => SurfacePreviewMode);
			}
		}

		#endregion

		#region Commands

		/// <summary>
		/// Each getter returns a new DelegateCommand. The grouping step is skipped entirely when
		/// CanPreviewWindows reports a problem.
		/// </summary>
		public ICommand CreateGroupsAndPreviewCommand
		{
			get
			{ 
				return new DelegateCommand(() => {
					if (CanPreviewWindows() == false) return;
					CreateGroupsAndPreview();
				});
			}
		}

		public ICommand ClearAndRestartCommand
		{
			get {
				// Removes the preview lines and leaves preview mode, but keeps CalculatedSurfaces,
				// so preview and add still work on the old groups.
				return new DelegateCommand(() => {
					BuildingViewer.SelectedBuildingLineElements = null;
					SurfacePreviewMode = false;
				});
			}
		}

		public ICommand PreviewCommand
		{
			get {
				return new DelegateCommand(() => {
					// Clamping runs first so the preview uses the same minimum sizes that
					// placement would.
					ValidateDistanceValues();
					ShowPreview(false);
				});
			}
		}

		public ICommand AddWindowsCommand
		{
			get {
				return new DelegateCommand(() => {
					ValidateDistanceValues();
					AddWindows();
				});
			}
		}

		/// <summary>
		/// Raised at the end of GetSurfaceGroups, after CalculatedSurfaces is fully populated.
		/// </summary>
		public Action OnGroupsCreated { get; set; }

		#endregion

		public AddWindowsVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents navigatorEvents) : base(buildingElements, navigatorEvents)
		{
			// Linc is loaded and its data fetched here, before the view model is activated,
			// because OnActivated subscribes to Linc.GlassVM.
			_transactionManager = GetTransactionManager.Instance.TransactionManager;

			Linc = new LincVM(Building.Project);
			Linc.Load();
			Linc.GetData();

			_creationUtils = new CreationUtils();

			var windows = new FilteredElementCollector(StaticRevitData.Document)
				.OfClass(typeof(FamilySymbol))
				.OfCategory(BuiltInCategory.OST_Windows);

			var familySymbols = windows.Where(x => x is FamilySymbol familySymbol && familySymbol.FamilyName.StartsWith("ElroRiaWindowFamily")).Select(x => x as FamilySymbol);
			// Reuses the sequence if it is already an array; otherwise it is materialized once so
			// Any and First do not re-run the collector.
			FamilySymbol[] familySymbolsArray = familySymbols as FamilySymbol[] ?? familySymbols.ToArray();
			if (familySymbolsArray.Any() == false)
			{
				// Both handlers are attached before the load starts, so the outcome of the "Load
				// ElroRia family" transaction re-enables setup or reports the failure.
				CanAddWindows = false;

				_transactionManager.TransactionCommited += RenvoLinWindowFamilyLoaded;
				_transactionManager.TransactionRolledBack += RenvoLinWindowFamilyNotLoaded;

				var RenvoLinWindowFamilyLoader = new RenvoLinFamilyLoadOptions();
				RenvolinWindowFamilyPreset = RenvoLinWindowFamilyLoader.LoadElroRiaFamilies(StaticRevitData.Document, _transactionManager, Logger);
			}
			else
			{
				SetUpCreationModel(familySymbolsArray);
			}
		}

		private void RenvoLinWindowFamilyNotLoaded(string transactionName)
		{
			// Ignores every transaction except the family load. Each handler removes only itself,
			// and only after its own matching event.
			if (!transactionName.Equals("Load ElroRia family")) return;
			MessageBox.Show(Resources.RenvoLinWindowFamilyNotLoadedMessage, Resources.RenvoLinWindowFamilyNotLoadedTitle, MessageBoxButton.OK, MessageBoxImage.Error);
			Logger.Error(Resources.RenvoLinWindowFamilyNotLoadedTitle);
			_transactionManager.TransactionRolledBack -= RenvoLinWindowFamilyNotLoaded;
		}

		private void RenvoLinWindowFamilyLoaded(string transactionName)
		{
			if (!transactionName.Equals("Load ElroRia family")) return;
			// Re-queries the document because the newly committed family is not part of the
			// earlier collector result.
			var windows = new FilteredElementCollector(StaticRevitData.Document)
				.OfClass(typeof(FamilySymbol))
				.OfCategory(BuiltInCategory.OST_Windows);

			var familySymbols = windows.Where(x => x is FamilySymbol familySymbol && familySymbol.FamilyName.StartsWith("ElroRiaWindowFamily")).Select(x => x as FamilySymbol);
			FamilySymbol[] familySymbolsArray = familySymbols as FamilySymbol[] ?? familySymbols.ToArray();
			CanAddWindows = true;
			SetUpCreationModel(familySymbolsArray);
			_transactionManager.TransactionCommited -= RenvoLinWindowFamilyLoaded;
		}

		/// <summary>
		/// Default model: fixed initial glazing size, spread windows, a heat-gain target and the
		/// first matching symbol. First() throws if the array is empty.
		/// </summary>
		private void SetUpCreationModel(FamilySymbol[] familySymbols)
		{
			CreationModel = new NewRenvoLinWindowInstance
			{
				UseInitialGlazingSpecs = true,
				WindowsAreSpread = true,
				TargetPriority = PriorityEnum.TARGET_HEAT_GAIN,
				FamilySymbol = familySymbols.First()
			};
		}

		private void GetSurfaceGroups(IEnumerable<FPWallSurfaceModel> surfaces)
		{
			CalculatedSurfaces = new List<CalculatedSurfaceData>();
			// Surfaces join a group only when orientation, angle to floor and rounded size all
			// match. For example, widths 3.0004 and 2.9996 both round to 3.000 and share a group,
			// while 3.0006 rounds to 3.001 and starts a new one.
			var groups = surfaces.GroupBy(s => new { s.Orientation.AngleToNorth, Height = Math.Round(s.Height, 3), Width = Math.Round(s.Width, 3), s.AngleToFloor });
			var count = 0;
			foreach (var surfaceGroup in groups)
			{
				// Each group gets its own clone, so per-group edits do not change the shared
				// CreationModel. Group numbers run 0, 1, 2 in enumeration order, matching
				// SelectedSurfaceGroupIndex.
				NewRenvoLinWindowInstance creationModel = (NewRenvoLinWindowInstance)CreationModel.Clone();
				var calculatedSurface = new CalculatedSurfaceData(count++, creationModel, surfaceGroup.ToList(), Building.BuildingManager);

				CalculatedSurfaces.Add(calculatedSurface);
			}

			OnGroupsCreated?.Invoke();
		}

		private void AddWindows()
		{
			// Window models are computed immediately from the current settings. Only the Revit
			// placement is deferred into the queued transaction.
			var windows = CalculatedSurfaces.SelectMany(i => _creationUtils.CreateNewWindowInstances(i, StaticRevitData.Application, Logger)).ToList();
			_transactionManager.AddToTransactionQueue(new RevitTransaction("Create a new window instance", (app) =>
			{
				AddWindowsToSelectedSurfaces(app, windows);
			}));
		}

		/// <summary>
		/// Places one family instance per model. The glass specification of the first model is then
		/// imported and duplicated onto all created instances.
		/// </summary>
		private void AddWindowsToSelectedSurfaces(UIApplication app, List<NewRenvoLinWindowInstance> windows)
		{
			var import = new GlassImport(_transactionManager);

			var handler = new OneShotHandlerQueue<List<UpdateRevitStatusObject>>();
			import.ItemsUpdated += handler.Handle;

			handler.Add((result) =>
			{
				// The message appears only when the import reports exactly one result. Succeeded
				// shows an Info title and icon, DidNothing an Info title with a Warning icon, and
				// any other status an Error title and icon.
				if (result.Count != 1)
					return;

				var windowTitle = result.First().Status == UpdateRevitEnum.Succeeded ||
								  result.First().Status == UpdateRevitEnum.DidNothing ?
					ElroRia.Properties.Resources.Info :
					ElroRia.Properties.Resources.Error;

				var imageType = result.First().Status == UpdateRevitEnum.Succeeded
					? CustomMessageBoxTypeEnum.Info
					: result.First().Status == UpdateRevitEnum.DidNothing
						? CustomMessageBoxTypeEnum.Warning
						: CustomMessageBoxTypeEnum.Error;

				CustomMessageBox.Show(result.First().Message, windowTitle, imageType);
			});

			var windowInstances = new List<FamilyInstance>();

			foreach (NewRenvoLinWindowInstance windowModel in windows)
			{
				// Revit requires an active symbol before NewFamilyInstance, and the regeneration
				// makes the activation take effect before placement.
				if (!windowModel.FamilySymbol.IsActive)
				{
					windowModel.FamilySymbol.Activate();
					app.ActiveUIDocument.Document.Regenerate();
				}

				// Swaps axes between the preview model and Revit. For example, a model point (1,
				// 2, 3) becomes Revit (1, -3, 2).
				var insertionPoint =
					new XYZ(windowModel.InsertionPoint.X, -windowModel.InsertionPoint.Z, windowModel.InsertionPoint.Y);

				FamilyInstance windowInstance = windowModel.Wall.Document.Create
					.NewFamilyInstance(insertionPoint, windowModel.FamilySymbol, windowModel.Wall, null,
						StructuralType.NonStructural);

				windowInstance.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).Set(windowModel.CillHeight);
				windowInstances.Add(windowInstance);

				// Uses the first "Width" and "Height" parameters that hold a value. If either is
				// missing, both keep the family's defaults.
				List<Parameter> widthParameters = windowInstance.GetParameters("Width").ToList();
				List<Parameter> heightParameters = windowInstance.GetParameters("Height").ToList();

				Parameter widthParameter = widthParameters.FirstOrDefault(p => p.HasValue);
				Parameter heightParameter = heightParameters.FirstOrDefault(p => p.HasValue);

				if (widthParameter != null && heightParameter != null)
				{
					widthParameter.Set(windowModel.Width);
					heightParameter.Set(windowModel.Height);
				}
			}

			import.ImportAndDuplicate(windows.First().GlassSpecification, windowInstances);
		}

		private void CreateGroupsAndPreview()
		{
			// Only checked wall surfaces are grouped; other analytical surface types are dropped
			// by OfType.
			GetSurfaceGroups(Building.AnalyticalSurfaces
				.Where(i => i.IsChecked == true)
				.OfType<FPWallSurfaceModel>());

			// The full preview is replaced at once, because setting the index to 0 redraws only
			// group 0.
			ShowPreview(false);

			SelectedSurfaceGroupIndex = 0;
			SurfacePreviewMode = true;
		}

		private void ShowPreview(bool onlySelectedIndex)
		{
			var solids = new List<LineBuilder>();
			IEnumerable<CalculatedSurfaceData> requiredSurfaces = !onlySelectedIndex ? CalculatedSurfaces : CalculatedSurfaces.Where(i => i.GroupNumber == SelectedSurfaceGroupIndex);

			foreach (CalculatedSurfaceData item in requiredSurfaces)
			{
				// Groups whose own model has a zero width or height are left out of the preview.
				if (item.CreationModel.Height == 0 || item.CreationModel.Width == 0) continue;
				solids.AddRange(_creationUtils.CreateNewWindowInstances(item, StaticRevitData.Application, Logger).Select(i => _creationUtils.ReturnNewSolid(i)).ToList());
			}

			// Replaces any existing viewer selection with one red line element per generated line.
			BuildingViewer.SelectedBuildingLineElements = solids.Select(i => new FPLineElementModel
			{
				Id = new Id(),
				Line = i,
				LineThickness = 0.75,
				SelectionColor = System.Windows.Media.Colors.Red,
				CategoryId = (int)BuiltInCategory.OST_Windows
			}).ToList();
		}

		private bool CanPreviewWindows()
		{
			// The checks run in order, and the first failure shows its warning and returns false.
			// A surface passes only if it is checked, has no existing glazing and has a single
			// host element. Glass and the size or target fields must also be set for the chosen
			// mode.
			var surfacess = Building.AnalyticalSurfaces
				.OfType<FPWallSurfaceModel>()
				.Where(i => i.IsChecked == true)
				.ToList();

			if (!surfacess.Any())
			{
				MessageBox.Show(Resources.PleaseSelectSurfaceWithoutGlazing, ElroRia.Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
				return false;
			}

			if (surfacess.Any(i => i.PercentageGlazing > 0))
			{
				MessageBox.Show(Resources.SelectedSurfaceWithWindowWarning, ElroRia.Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
				return false;
			}

			if (CreationModel.GlassSpecification == null)
			{
				MessageBox.Show(Resources.PleaseSelectGlass, ElroRia.Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
				return false;
			}

			if (CreationModel.UseInitialGlazingSpecs)
			{
				if (CreationModel.Width == 0 || CreationModel.Height == 0)
				{
					MessageBox.Show(Resources.PleaseSetWindowWidth, ElroRia.Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
					return false;
				}
			}

			if (!CreationModel.UseInitialGlazingSpecs)
			{
				if (CreationModel.TargetPriority == PriorityEnum.TARGET_HEAT_GAIN || CreationModel.TargetPriority == PriorityEnum.MAX_HEAT_GAIN)
				{
					if (CreationModel.TargetSolarLoad == 0)
					{
						MessageBox.Show(Resources.PleaseSetSolarLoad, ElroRia.Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
						return false;
					}
				}
			}

			if (!CreationModel.UseInitialGlazingSpecs && CreationModel.TargetPriority == PriorityEnum.PERCENTAGE_GLAZING)
			{
				if (CreationModel.TargetPercentageGlazing == 0)
				{
					MessageBox.Show(Resources.PleaseSetPercentageGlazing, ElroRia.Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
					return false;
				}
			}

			if (surfacess.Any(s => s.SurfaceElements.Count() > 1))
			{
				MessageBox.Show(Resources.MoreThanOneWallHost, ElroRia.Properties.Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
				return false;
			}

			return true;
		}

		private void ValidateDistanceValues()
		{
			// Raises values below the minimum; larger values are untouched. For example, a width
			// of 250 becomes 400, while 600 stays 600.
			if (CreationModel == null) return;

			if (CreationModel.Width < MIN_DISTANCE_LENGTH)
				CreationModel.Width = MIN_DISTANCE_LENGTH;

			if (CreationModel.Height < MIN_DISTANCE_LENGTH)
				CreationModel.Height = MIN_DISTANCE_LENGTH;

			// Separation distance matters only for non-spread windows, so spread windows keep
			// whatever value is set.
			if (!CreationModel.WindowsAreSpread && CreationModel.SeparationDistance < MIN_DISTANCE_LENGTH)
				CreationModel.SeparationDistance = MIN_DISTANCE_LENGTH;

			if (CreationModel.CillHeight < MIN_DISTANCE_LENGTH)
				CreationModel.CillHeight = MIN_DISTANCE_LENGTH;
		}

		#region Handlers

		private void OnSelectedGlassFromDb(GlassModel glass)
		{
			CreationModel.GlassSpecification = glass;
		}

		#endregion

		/// <summary>
		/// The glass selection feeds CreationModel only while the view model is active.
		/// </summary>
		protected override void OnActivated()
		{
			base.OnActivated();
			Linc.GlassVM.OnSelectedItem += OnSelectedGlassFromDb;
		}

		/// <summary>
		/// Unsubscribes from glass selection and removes any preview lines and preview mode, so
		/// nothing lingers in the shared viewer.
		/// </summary>
		protected override void OnDeactivated()
		{
			base.OnDeactivated();
			Linc.GlassVM.OnSelectedItem -= OnSelectedGlassFromDb;
			if (BuildingViewer.SelectedBuildingLineElements != null)
			{
				BuildingViewer.SelectedBuildingLineElements = null;
			}
			if (SurfacePreviewMode == true)
			{
				SurfacePreviewMode = false;
			}
		}
	}
}
