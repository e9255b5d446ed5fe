/*
 * Drives the screen for adding window glazing to the wall surfaces of the current building. The
 * walls being edited are either the checked or selected ones, or all walls wider than 1 when
 * nothing is selected. A glazing percentage, a cill height or a web-service distribution
 * regenerates openings on those walls. GenerateGlazing sends each wall to add, modify or remove an
 * opening, and those methods write the rebuilt wall, opening and host wall back into the
 * building's lists. A deep backup taken on activation lets Cancel restore the building, and an
 * event from the glass catalogue marks when a glass is chosen.
 */
using DorneVex.Extensions;
using DorneVex.Model;
using DorneVex.Utils.Command;
using ElroRia;
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using static ElroRia.Utils.Extensions;
using ElroRia.Utils.Objects;
using ElroRia.ViewModel;
using ValviTro.Utils;
using ValviTro.Utils.BuildingAnalyze;
using ValviTro.Utils.Enums;
using GlassDatabase.viewModel;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Input;
using BuildingCalculator = ValviTro.Utils.BuildingAnalyze.BuildingCalculator;

namespace ValviTro.ViewModel
{
    public partial class AddGlazingVM : ActivatorBaseVM
    {
        /// <summary>
        /// Runs QuickCalculateBuilding after every geometry or glass change.
        /// </summary>
        BuildingCalculator _buildingCalculator;
        /// <summary>
        /// Computes the window mesh for a wall from a percentage or cill height.
        /// </summary>
        GlazingCreator _findPercentageGlazing;
        /// <summary>
        /// Builds the opening and glazing objects, and the wall geometry that holds them.
        /// </summary>
        GetVirtualElement _virtualElement;

        /// <summary>
        /// Walls the user is working on; null or empty makes GetSelectedSurfaces fall back to every
        /// wall wider than 1.
        /// </summary>
        List<FPWallSurfaceModel> _selectedSurfaces;
        /// <summary>
        /// Deep clones of the building lists taken by CreateBackup; Cancel puts these back in place
        /// of the live lists.
        /// </summary>
        List<FPBuildingElementModel> _buildingElements_backup;
        List<FPAnalyticalSurfaceModel> _analyticalSurfaces_backup;
        List<FPAnalyticalSpaceModel> _analyticalSpaces_backup;
        List<FPAnalyticalOpeningModel> _analyticalOpenings_backup;

        /// <summary>
        /// Raised as the last step of Cancel, after the building has been restored and the model
        /// rebuilt.
        /// </summary>
        public System.Action OnCancel { get; set; }
        /// <summary>
        /// Resolves the working walls on every read, so an empty selection always means every wall
        /// surface with Width over 1.
        /// </summary>
        private List<FPWallSurfaceModel> GetSelectedSurfaces
        {
            get
            {
                if (_selectedSurfaces == null || !_selectedSurfaces.Any())
                {
                    var ret = Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().Where(i => i.Width > 1).ToList();
                    return ret;
                }
                else
                {
                    return _selectedSurfaces;
                }
            }
        }



        double _percentageGlazing = default;

        /// <summary>
        /// When true, the next PercentageGlazing assignment only stores and announces the value and
        /// skips regeneration; SetValues sets it so it can show a computed value without rebuilding
        /// the walls.
        /// </summary>
        bool _initPercentageGlazing;
        public double PercentageGlazing
        {
            get { return _percentageGlazing; }
            set
            {
                _percentageGlazing = value;
                this.OnPropertyChanged(() => this.PercentageGlazing);

                // The flag is cleared here, so only the single assignment made right after it is
                // set is skipped.
                if (_initPercentageGlazing)
                {
                    _initPercentageGlazing = false; 
                    return;
                }
                // Every wall surface of the building receives the value, but GenerateGlazing
                // rebuilds only the walls returned by GetSelectedSurfaces.
                var surfaces = this.Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>();
                foreach (var surface in surfaces)
                {
                    surface.PercentageGlazing = value;
                }
                this.GenerateGlazing( GlazingCreationEnum.PercentageGlazing);
            }
        }

        double _headHeight;
        public double HeadHeight
        {
            get { return _headHeight; }
            set
            {
                _headHeight = value;
                OnPropertyChanged(() => this.HeadHeight);
            }
        }

        double _cillHeight;
        public double CillHeight
        {
            get { return _cillHeight; }
            set
            {
                _cillHeight = value;
                OnPropertyChanged(() => this.CillHeight);
            }
        }


        double _selectionArea = default;
        public double SelectionArea
        {
            get { return _selectionArea; }
            set
            {
                _selectionArea = value;
                this.OnPropertyChanged(() => this.SelectionArea);
            }
        }


        double _glazingArea = default;
        public double GlazingArea
        {
            get { return _glazingArea;  }
            set
            {
                _glazingArea = value;
                this.OnPropertyChanged(() => this.GlazingArea);
            } 
        }


        double _currentPercentageGlazing = default;
        /// <summary>
        /// Share of the working walls' area already taken by openings, in percent; SetValues
        /// refreshes it after each change.
        /// </summary>
        public double CurrrentPercentageGlazing
        {
            get { return _currentPercentageGlazing; }
            set
            {
                _currentPercentageGlazing = value;
                this.OnPropertyChanged(() => this.CurrrentPercentageGlazing);
            }
        }


        List<InternalSurfacesObject> _internalSurfaces = default;
        public List<InternalSurfacesObject> InternalSurfaces
        {
            get
            {
                return _internalSurfaces;
            }
            set
            {
                this._internalSurfaces = value;
                this.OnPropertyChanged(() => this.InternalSurfaces);
            }
        }


        InternalSurfacesObject _selectedInternalSurface = default;
        public InternalSurfacesObject SelectedInternalSurface
        {
            get { return _selectedInternalSurface; }
            set
            {
                _selectedInternalSurface = value;
                OnPropertyChanged(() => this.SelectedInternalSurface);
            }
        }


        private ElroRia.ViewModel.LincVM _glassDatabase = default;
        public ElroRia.ViewModel.LincVM GlassDatabase
        {
            get { return _glassDatabase; }
            set
            {
                this._glassDatabase = value;
                this.OnPropertyChanged(() => this.GlassDatabase);
            }
        }


        private bool _isGlassSelected = default;
        public bool IsGlassSelected
        {
            get
            {
                return _isGlassSelected;
            }
            set
            {
                this._isGlassSelected = value;
                this.OnPropertyChanged(() => this.IsGlassSelected);
            }
        }

        /// <summary>
        /// Each command getter builds a new DelegateCommand on every read; the commands hold no
        /// state of their own.
        /// </summary>
        public ICommand AutoDistributeCommand
        {
            get
            {
                return new DelegateCommand(this.AutoDistribute);
            }
        }

        public ICommand ApplyCillHeightCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    this.GenerateGlazing(GlazingCreationEnum.CillHeight);
                });
            }
        }

        public ICommand ApplySelectedGlassCommand
        {
            get
            {
                return new DelegateCommand(this.ApplySelectedGlass);
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new DelegateCommand(Save);
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(this.Cancel);
            }
        }




        public AddGlazingVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents navigatorEvents) : base(buildingElements, navigatorEvents)
        {
            this._buildingCalculator = new BuildingCalculator(this.Logger);
            this._virtualElement = new GetVirtualElement();
            this._findPercentageGlazing = new GlazingCreator();

            //Ensure the building don't refresh after any ui change to avoid selection lost
            buildingElements.Reset = false; 

            // The three preset internal surface finishes; the first, Light, is selected by default
            // at the end of the constructor.
            this.InternalSurfaces = new List<InternalSurfacesObject>()
            {
                new InternalSurfacesObject()
                {
                    Name = "Light",
                    Description = "Light walls & floor cavity",
                    Value = 0.6,
                },
                new InternalSurfacesObject()
                {
                    Name = "Medium",
                    Description = "Medium walls & floor cavity",
                    Value = 0.5,
                },
                new InternalSurfacesObject()
                {
                    Name = "Dark",
                    Description = "Dark walls & floor cavity",
                    Value = 0.4,
                }
            };

            // Default cill height used by every glazing generation until the user changes it.
            this.CillHeight = 0.9;
            this.HeadHeight = 2.1;
            // Fills the area summary and loads PercentageGlazing without triggering a rebuild.
            this.SetValues(true);

            this.SelectedInternalSurface = this.InternalSurfaces.First();
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // The catalogue view model is created and loaded only once, and then kept across later
            // activations.
            if (this.GlassDatabase == null)
            {
                this.GlassDatabase = new ElroRia.ViewModel.LincVM(this.Building.Project);
                ((global::GlassDatabase.viewModel.LincVM)this.GlassDatabase).GetData();
            }

            // Subscribed on each activation and unsubscribed in OnDeactivated, so the handler
            // stays attached only while the screen is active.
            if (_glassDatabase != null)
                ((global::GlassDatabase.viewModel.LincVM)_glassDatabase).GlassVM.OnSelectedItem += new GlassViewModel.SelectedItemDelegate(this.GlassVM_OnSelectedItem);

            // Starts from the walls already checked in the viewer; an empty result makes
            // GetSelectedSurfaces use every wall wider than 1.
            this._selectedSurfaces = this.Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().Where(i => i.IsChecked == true).ToList();

            // The backup is taken here so that Cancel returns the building to its state at the
            // moment the screen was opened.
            this.CreateBackup();
        }

        private void CreateBackup()
        {
            // Every element is cloned, so later edits to the live objects leave the backup
            // untouched.
            this._buildingElements_backup = this.Building.BuildingElements.Select(i => i.Clone<FPBuildingElementModel>(4)).ToList();


            var floors = this.Building.AnalyticalSurfaces.OfType<FPFloorSurfaceModel>().Select(i => i.Clone<FPFloorSurfaceModel>(4)).ToList();
            var roof = this.Building.AnalyticalSurfaces.OfType<FPRoofSurfaceModel>().Select(i => i.Clone<FPRoofSurfaceModel>(4)).ToList();
            var walls = this.Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().Select(i => i.Clone<FPWallSurfaceModel>(4)).ToList();

            // Only floor, roof and wall surfaces are collected, in that order, so the backup list
            // holds them grouped by kind.
            this._analyticalSurfaces_backup = new List<FPAnalyticalSurfaceModel>();

            if (floors.Any())
                this._analyticalSurfaces_backup.AddRange(floors);
            if (roof.Any())
                this._analyticalSurfaces_backup.AddRange(roof);
            if (walls.Any())
                this._analyticalSurfaces_backup.AddRange(walls);

            this._analyticalSpaces_backup = this.Building.AnalyticalSpaces.Select(i => i.Clone<FPAnalyticalSpaceModel>(4)).ToList();
            this._analyticalOpenings_backup = this.Building.AnalyticalOpenings.Select(i => i.Clone<FPAnalyticalOpeningModel>(4)).ToList();

        }

        private void GlassVM_OnSelectedItem(GlassModel obj)
        {
            // This handler only ever sets the flag to true; a null selection leaves it as it was.
            if(obj != null)
                this.IsGlassSelected = true;
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            if (this._glassDatabase != null)
                ((global::GlassDatabase.viewModel.LincVM)this._glassDatabase).GlassVM.OnSelectedItem -= new GlassViewModel.SelectedItemDelegate(this.GlassVM_OnSelectedItem);
        }

        protected override void BuildingSelectionChanged(List<FPMeshElementModel> selectedItems)
        {
            // Keeps only wall surfaces from the viewer selection, so picking only floors or roofs
            // leaves the selection empty and falls back to all walls wider than 1.
            this._selectedSurfaces = selectedItems.OfType<FPWallSurfaceModel>().ToList();

            // Reloads the figures for the new selection without regenerating any glazing.
            this.SetValues(true);

            base.BuildingSelectionChanged(selectedItems);
        }

        private void GenerateGlazing(GlazingCreationEnum creationPriority)
        {
            // With no glass chosen the user may continue with the default; answering No leaves
            // every wall unchanged.
            if (((global::GlassDatabase.viewModel.LincVM)this._glassDatabase).GlassVM.SelectedGlass == null)
            {
                if (MessageBox.Show("The glass type is not selected in Glass Database. Do you want to use the Default Glass Type", "Glass Type not selected", MessageBoxButton.YesNo, MessageBoxImage.Information) != MessageBoxResult.Yes)
                    return;
            }


            var surfaces = this.GetSelectedSurfaces;

            // Each wall is routed by two facts, whether it already has openings and whether its
            // percentage is zero. A wall with no openings and a percentage of 25 gets a new
            // opening. A wall with openings and a percentage of 0 has them removed. A wall with
            // openings and a non-zero percentage goes to ModifyExistingOpening; a wall with neither
            // openings nor a percentage is left as it is.
            foreach (var surface in surfaces)
            {
                var insert = surface.AnalyticalOpenings!=null && surface.AnalyticalOpenings.Any();
                if (!insert && surface.PercentageGlazing > 0)
                {
                    this.AddNewOpening(surface);
                }
                else if(insert && surface.PercentageGlazing == 0)
                {
                    this.RemoveExistingOpening(surface);
                }
                else if (insert)
                {
                    this.ModifyExistingOpening(surface, creationPriority);
                }
            }

            // The building is recalculated and the 3D model rebuilt only once, after all walls
            // have been processed.
            this._buildingCalculator.QuickCalculateBuilding();

            this.BuildingViewer.GenerateModel();

            // False keeps the user's PercentageGlazing and only refreshes the areas and the
            // current percentage.
            this.SetValues(false);
        }

        public void ApplySelectedGlass()
        {
            var surfaces = this.GetSelectedSurfaces;

            // The glass is applied to the glazing elements of the working walls; geometry is not
            // changed and the model is not regenerated.
            var windows = surfaces.SelectMany(i => i.SurfaceElements.OfType<FPGlazingElementModel>()).ToList();

            windows.ForEach(i =>
            {
                // If no glass is selected, ToAnalyticalProperties returns null and the windows get
                // null properties.
                i.Properties = this.ToAnalyticalProperties(((global::GlassDatabase.viewModel.LincVM)this._glassDatabase).GlassVM.SelectedGlass);
            });

            this._buildingCalculator.QuickCalculateBuilding();
        }

        public void AutoDistribute()
        {
            // The request is sent as a new, unfilled RestRequestModel.
            var ret = new ElroRia.Utils.Objects.ApiObjects.RestRequestModel();

            var ss = Utils.RestCommunication.AutoDistributeGlazing.Instance.Send(ret);

            // Any status other than OK stops here, before any wall is changed.
            if (Utils.RestCommunication.AutoDistributeGlazing.Instance.CurrentStatus.StatusCode != HttpStatusCode.OK)
                return;

            foreach (var surface in this.Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>())
            {
                // Results are matched to walls by ElementId; walls with no result keep their
                // current percentage.
                var sss = ss.FirstOrDefault(i => i.id == surface.Id.ElementId);
                if(sss!= null)
                {
                    // Results are capped at 95, so a returned 120 becomes 95 and a returned 40
                    // stays 40.
                    surface.PercentageGlazing = sss.percentageGlazed > 95 ? 95 :  sss.percentageGlazed;
                }
            }

            // The rebuild covers only the working walls, even though every wall's percentage may
            // have been updated above.
            this.GenerateGlazing(GlazingCreationEnum.PercentageGlazing);
        }

        void Save()
        {
            var exporter = new BuildingWriter<FenestraExporter>(this.Logger);

            // Export reports its result through the Exported callback rather than a return value.
            exporter.ExportToFile(null, Exported);


        }

        void Exported(bool status)
        {
            if(status)
            {
                MessageBox.Show("Data Saved Succesfully","info",MessageBoxButton.OK,MessageBoxImage.Information);
                return;
            }

            MessageBox.Show("Ups, something went wrong.", "warning", MessageBoxButton.OK, MessageBoxImage.Warning);
        }


        void Cancel()
        {
            // ToList gives the building new list instances, so later adds and removes don't change
            // the backup lists. The elements themselves are the backup clones, though.
            this.Building.BuildingElements = this._buildingElements_backup.ToList();
            this.Building.AnalyticalSurfaces = this._analyticalSurfaces_backup.ToList();
            this.Building.AnalyticalSpaces = this._analyticalSpaces_backup.ToList();
            this.Building.AnalyticalOpenings = this._analyticalOpenings_backup.ToList();

            // Tells listeners that the building figures changed, since the restored objects
            // replace the calculated ones.
            StaticBuildingData.OnBuildingCalculated?.Invoke(true);

            this.BuildingViewer.GenerateModel();
            this.SetValues(true);
            // A fresh backup is needed because the restored objects are the old backup clones, and
            // later edits would otherwise change the backup itself.
            this.CreateBackup();
            this.OnCancel?.Invoke();
        }

        void AddNewOpening(FPWallSurfaceModel surface)
        {
            // The wall normal lets ToGeometry build the wall face with the window cut out in the
            // wall's own plane.
            var normal = ((FPAnalyticalSurfaceModel)surface).Normal.ToVector3();

            var surface_mesh = ((FPMeshElementModel)surface).ToMeshGeometry();

            // New openings are always sized by percentage, whatever mode was requested, with the
            // current cill height.
            var windows_mesh = this._findPercentageGlazing.Find(surface_mesh, surface.PercentageGlazing, this.CillHeight, GlazingCreationEnum.PercentageGlazing);

            var full_mesh = GeometryExtensions.ToGeometry(surface_mesh.Positions.ToList(), windows_mesh.Positions.ToList(), normal);

            // When the wall and window can't be combined, the wall is left as it was.
            if (full_mesh == null)
                return;

            var new_wall = this.CreateMeshElement<FPWallSurfaceModel>(surface, full_mesh);

            var createGlass = true;
            if (createGlass)
            {
                var opening = this._virtualElement.VirtualOpening(surface, windows_mesh);

                // The glazing element takes its thermal and optical properties from the catalogue
                // glass, or null if none is chosen.
                opening.HostElement = this._virtualElement.VirtualGlazing(surface, opening, this.ToAnalyticalProperties(((global::GlassDatabase.viewModel.LincVM)this.GlassDatabase).GlassVM.SelectedGlass));

                new_wall.AnalyticalOpenings = new List<FPAnalyticalOpeningModel>()
                {
                    opening
                };

                if (new_wall.SurfaceElements == null)
                    new_wall.SurfaceElements = new List<FPBuildingElementModel>();

                new_wall.SurfaceElements.Add(opening.HostElement);
            }
            // The host wall and the space are updated on the new wall before it replaces the old
            // entries in the building lists.
            this.UpdateHostWall(new_wall);
            this.UpdateSpace(new_wall);
            this.AddModifyFromStaticData(new_wall);
        }

        void ModifyExistingOpening(FPWallSurfaceModel surface,GlazingCreationEnum creationPriority)
        {
            var normal = ((FPAnalyticalSurfaceModel)surface).Normal.ToVector3();

            // The openings are stripped first, so the window is sized against the full wall
            // outline and not against the wall with its old hole.
            var modified_surface = surface.RemoveOpenings();

            var surface_mesh  = ((FPMeshElementModel)modified_surface).ToMeshGeometry();

            // Unlike AddNewOpening, the requested priority is passed on, so the cill-height
            // command can size the window from CillHeight.
            var windows_mesh = this._findPercentageGlazing.Find(surface_mesh, surface.PercentageGlazing, this.CillHeight, creationPriority);

            var full_mesh = GeometryExtensions.ToGeometry(surface_mesh.Positions.ToList(), windows_mesh.Positions.ToList(), normal);

            if (full_mesh == null)
                return;

            var new_wall = this.CreateMeshElement<FPWallSurfaceModel>(surface, full_mesh);

            var createGlass = true;

            if (createGlass)
            {
                // The first existing opening and glazing element serve as templates, so the
                // rebuilt ones keep their identifiers.
                var new_opening = this.CreateMeshElement<FPAnalyticalOpeningModel>(surface.AnalyticalOpenings.First(), windows_mesh);

                var new_window = this.CreateMeshElement<FPGlazingElementModel>(surface.SurfaceElements.OfType<FPGlazingElementModel>().First(), windows_mesh);

                // The opening area is recomputed from its new faces and copied to the window, so
                // both report the same area.
                new_opening.Area = new_opening.Faces.ToList().GetArea();
                new_opening.HostElement = new_window;


                new_wall.AnalyticalOpenings = new List<FPAnalyticalOpeningModel>() { new_opening };

                new_window.Area = new_opening.Area;

                // Any glazing element with the same UniqueId is removed before the new one is
                // added, so the wall lists it only once.
                var old_element = new_wall.SurfaceElements.OfType<FPGlazingElementModel>().FirstOrDefault(i => i.Id.UniqueId == new_window.Id.UniqueId);

                if (old_element != null)
                {
                    new_wall.SurfaceElements.Remove(old_element);
                }

                new_wall.SurfaceElements.Add(new_window);

            }
            this.UpdateHostWall(new_wall);
            this.UpdateSpace(new_wall);
            this.AddModifyFromStaticData(new_wall);
        }

        void RemoveExistingOpening(FPWallSurfaceModel surface)
        {
            var modified_surface = surface.RemoveOpenings();

            var surface_mesh = ((FPMeshElementModel)modified_surface).ToMeshGeometry();
            var new_wall = this.CreateMeshElement<FPWallSurfaceModel>(surface, surface_mesh);
            new_wall.AnalyticalOpenings = new List<FPAnalyticalOpeningModel>();

            // Removes every surface element of category -2000014 from the rebuilt wall.
            new_wall.SurfaceElements.RemoveAll(i=>i.CategoryId == -2000014);

            // The host wall element loses its glazing children and gets its faces regenerated from
            // the now solid wall.
            var host = new_wall.Walls.FirstOrDefault();
            if (host != null)
            {
                host.Element.Children.RemoveAll(i=> i is FPGlazingElementModel);
                host.Element.Faces = this._virtualElement.GetWallGeometry(new_wall);
            }

            this.UpdateHostWall(new_wall);

            this.UpdateSpace(new_wall);
            // The old first opening is passed so it can also be removed from the building's
            // opening list.
            this.RemoveFromStaticData(new_wall, surface.AnalyticalOpenings.FirstOrDefault());
        }

        void UpdateHostWall(FPWallSurfaceModel surface)
        {
            // Both a host wall element and a glazing element are required; otherwise the host wall
            // is left unchanged.
            var host = surface.Walls.FirstOrDefault()?.Element as FPWallElementModel;
            var window = surface.SurfaceElements.OfType<FPGlazingElementModel>().FirstOrDefault();

            if (host != null && window != null)
            {
                host.Faces = this._virtualElement.GetWallGeometry(surface);
                // The host's children are replaced by this single window, dropping any previous
                // children.
                host.Children = new List<FPBuildingElementModel>() { window };
            }
        }

        void UpdateSpace(FPWallSurfaceModel new_surface)
        {
            // Only the first space that lists a surface with the same ElementId is updated.
            var space = this.Building.AnalyticalSpaces.OfType<FPAnalyticalSpaceModel>().FirstOrDefault(i => i.AnalyticalSurfaces.Select(s=>s.Id.ElementId).Contains(new_surface.Id.ElementId));

            if(space != null)
            {
                // Entries are replaced in place, so the space keeps its surface order.
                for (int i = 0; i < space.AnalyticalSurfaces.Count; i++)
                {
                    if(space.AnalyticalSurfaces[i].Id.ElementId == new_surface.Id.ElementId)
                    {
                        space.AnalyticalSurfaces[i] = new_surface;
                    }
                }
            }
        }

        void RemoveFromStaticData(FPWallSurfaceModel surface, FPAnalyticalOpeningModel opening_to_remove)
        {
            var surfaces = this.Building.AnalyticalSurfaces.ToList();
            // Surfaces are matched by UniqueId; the replacement goes to the end of the list, and a
            // wall not found in the list is not added.
            var old_surface = surfaces.FirstOrDefault(i => i.Id.UniqueId == surface.Id.UniqueId);

            if (old_surface != null)
            {
                surfaces.Remove(old_surface);
                surfaces.Add(surface);
            }
            this.Building.AnalyticalSurfaces = surfaces.ToList();


            // The opening and the host's children of category -2000014 are removed only when the
            // surface has a host wall.
            if (opening_to_remove != null && surface.Walls != null && surface.Walls.Any())
            {
                this.Building.AnalyticalOpenings.Remove(opening_to_remove);

                var host = this.Building.BuildingElements.OfType<FPWallElementModel>().FirstOrDefault(i => i.Id.UniqueId == surface.Walls.First().Element.Id.UniqueId);
                if (host != null)
                {
                    host.Children.RemoveAll(i => i.CategoryId == -2000014);
                }
            }
        }

        void AddModifyFromStaticData(FPWallSurfaceModel surface)
        {

            var surfaces = this.Building.AnalyticalSurfaces.ToList();
            // Same swap as in RemoveFromStaticData: matched by UniqueId, new surface appended,
            // nothing added when no match exists.
            var old_surface = surfaces.FirstOrDefault(i => i.Id.UniqueId == surface.Id.UniqueId);

            if (old_surface != null)
            {
                surfaces.Remove(old_surface);
                surfaces.Add(surface);
            }
            this.Building.AnalyticalSurfaces = surfaces.ToList();

            // The old opening is matched by the ElementId of the new wall's first opening and
            // replaced by that opening.
            var old_opening = this.Building.AnalyticalOpenings.FirstOrDefault(i => i.Id.ElementId == surface.AnalyticalOpenings.First().Id.ElementId);

            if(old_opening != null)
            {
                this.Building.AnalyticalOpenings.Remove(old_opening);
            }
            this.Building.AnalyticalOpenings.Add(surface.AnalyticalOpenings.FirstOrDefault());

            var wall = surface.Walls.FirstOrDefault()?.Element;
            if (wall != null)
            {
                var wall_m = wall as FPWallElementModel;
                if (wall_m != null)
                {
                    var old_wall = this.Building.BuildingElements.FirstOrDefault(i => i.Id.UniqueId == wall_m.Id.UniqueId);
                    // The wall element is swapped only if the building already contains one with
                    // the same UniqueId.
                    if (old_wall != null)
                    {
                        this.Building.BuildingElements.Remove(old_wall);
                        this.Building.BuildingElements.Add(wall_m);
                    }
                }
            }
        }

        private void SetValues(bool initPercentageGlazing)
        {
            this.SelectionArea =this.GetSelectedSurfaces.Sum(i=> i.Area);

            this.GlazingArea = this.GetSelectedSurfaces.SelectMany(i => i.AnalyticalOpenings).Where(i=> i!=null).Sum(i => i.Area);

            // Gives zero for an empty area. For example, 6 of glazing on 20 of wall gives 6 / 20 ×
            // 100 = 30.
            this.CurrrentPercentageGlazing = this.SelectionArea == 0 ? 0 : (this.GlazingArea/this.SelectionArea)*100;

            if (initPercentageGlazing)
            {
                this._initPercentageGlazing = true;
                // The shown percentage is the average of the walls' PercentageGlazing weighted by
                // their Area; the flag set above keeps this assignment from regenerating glazing.
                this.PercentageGlazing = this.GetSelectedSurfaces.WeightedAverage(i => i.PercentageGlazing, j => j.Area);
            }
        }

        private FPAnalyticalProperties ToAnalyticalProperties(GlassModel glassModel)
        {
            // A missing glass gives null properties rather than an error.
            if (glassModel == null)
                return null;

            return new FPAnalyticalProperties()
            {
                FamilyName = glassModel.description,
                TypeId = 66,
                TypeName = glassModel.opening_type,
                AnalyticalPropertiesName = glassModel.name,
                UValue = glassModel.uv,
                SolarHeatGainCoeff = glassModel.shgc.First().value,
                VisualLightTransmittance = glassModel.vlt,
            };
        }
    }
}
