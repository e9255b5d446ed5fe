/*
 * Turns faces extracted from a Revit document for a glazed unit into HelixToolkit SharpDX mesh
 * models and frames a camera on them. The constructor and GetNewMeshModel extract faces, store the
 * first component's face normal, rebuild MeshModels and then aim the camera.
 * GetEdgeHighlightingMeshModel instead fills TempMeshModels and leaves MeshModels and the camera
 * alone. Before either list is refilled, its current contents move into ModelBuffer or
 * TempMeshModelBuffer. SetNormal must run before SetCameraAndRotationPoint, because the camera is
 * offset along _normal.
 */
using DorneVex.Base;
using DorneVex.Extensions;
using ZenmeTec.Model;
using ZenmeTec.Revit;
using ZenmeTec.Utils;
using HelixToolkit.Wpf.SharpDX;
using HelixToolkit.Wpf.SharpDX.Model;
using NLog;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Material = HelixToolkit.Wpf.SharpDX.Material;
using MeshGeometry3D = HelixToolkit.Wpf.SharpDX.MeshGeometry3D;

namespace ZenmeTec.ViewModels
{
    internal class ViewerVM : BindableBase
    {
        /// <summary>
        /// Returns a list of face lists, which PopulateMeshGeometryModel flattens into one model
        /// per face.
        /// </summary>
        private DXGeometryExtractor _geometryExtractor;
        private Autodesk.Revit.DB.Document _document;
        private Point3D _rotationPoint;
        private Logger _logger;
        /// <summary>
        /// Set only by SetNormal, and stays null until a glazed unit is given; GetCameraPosition
        /// reads it.
        /// </summary>
        private Autodesk.Revit.DB.XYZ _normal;
        private Vector3D _lookDirection;
        private Point3D _cameraPosition;
        private Vector3D _upDirection;
        private bool _showCameraInfo;

        public ViewerVM(Autodesk.Revit.DB.Document document, GAWindow selectedGlazedUnit = null)
        {
            _logger = LogManager.GetCurrentClassLogger();
            _document = document;
            EffectsManager = new DefaultEffectsManager();
            _geometryExtractor = new DXGeometryExtractor();

            MeshModels = new List<MeshGeometryModel3D>();
            ModelBuffer = new List<MeshGeometryModel3D>();
            TempMeshModels = new List<MeshGeometryModel3D>();
            TempMeshModelBuffer = new List<MeshGeometryModel3D>();

            // With no glazed unit the viewer starts empty and the camera properties keep their
            // defaults.
            SetNormal(selectedGlazedUnit);

            if (selectedGlazedUnit != null)
            {
                List<List<Objects.HFace>> faceListList = _geometryExtractor.Extract(document, selectedGlazedUnit);
                PopulateMeshGeometryModel(faceListList, true);
                SetCameraAndRotationPoint();
            }
        }

        public Model3DGroup Model { get; set; }

        public MeshGeometryModel3D MeshModel { get; private set; }

        public List<MeshGeometryModel3D> MeshModels { get; set; }

        public List<MeshGeometryModel3D> ModelBuffer { get; set; }
        public List<MeshGeometryModel3D> TempMeshModelBuffer { get; set; }

        public List<MeshGeometryModel3D> TempMeshModels { get; set; }

        public EffectsManager EffectsManager { get; }

        public MeshGeometry3D CubeMesh { get; private set; }

        public PhongMaterial Red { get; }

        /// <summary>
        /// When highlightIdStrings is given, the scene is rebuilt with those items marked but the
        /// camera stays where it is, so highlighting does not reset the user's view; only a plain
        /// reload reframes.
        /// </summary>
        internal void GetNewMeshModel(GAWindow glazedUnit, List<string> highlightIdStrings = null)
        {
            List<List<Objects.HFace>> faceListList = _geometryExtractor.Extract(_document, glazedUnit, highlightIdStrings);
            SetNormal(glazedUnit);
            PopulateMeshGeometryModel(faceListList, true);

            if (highlightIdStrings == null)
            {
                SetCameraAndRotationPoint();
            }
        }

        internal void GetEdgeHighlightingMeshModel(List<Autodesk.Revit.DB.Solid> solids)
        {
            // Draws the given solids as an overlay in TempMeshModels; the previous overlay moves
            // to TempMeshModelBuffer, and MeshModels and the camera are unchanged.
            List<List<Objects.HFace>> faceListList = _geometryExtractor.Extract(_document, solids);
            PopulateMeshGeometryModel(faceListList, false);
        }

        /// <summary>
        /// In terms of orbiting the camera on the x, y or z axis.
        /// Set once the mesh model is created. Or if an orbit has taken place, this will be the mid point of the bounding box of the mesh.
        /// </summary>
        public Point3D RotationPoint
        {
            get => _rotationPoint; set
            {
                SetProperty(ref _rotationPoint, value);
            }
        }

        /// <summary>
        /// XYZ value of the camera.
        /// </summary>
        public Point3D CameraPosition
        {
            get => _cameraPosition; set
            {
                SetProperty(ref _cameraPosition, value);
            }
        }

        /// <summary>
        /// Direction the camera is looking in.
        /// </summary>
        public Vector3D LookDirection
        {
            get => _lookDirection; set
            {
                SetProperty(ref _lookDirection, value);
            }
        }

        /// <summary>
        /// Direction representing the up axis of the camera.
        /// </summary>
        public Vector3D UpDirection
        {
            get => _upDirection;
            set
            {
                SetProperty(ref _upDirection, value);
            }
        }

        public bool ShowCameraInfo
        {
            get => _showCameraInfo;
            set
            {
                SetProperty(ref _showCameraInfo, value);
            }
        }


        public void SetCameraAndRotationPoint()
        {
            // Re-read from Constants on every reset, even when there are no models.
            ShowCameraInfo = Constants.ShowCameraInfo;
            // With no models nothing else changes, so the camera keeps its previous values.
            if (MeshModels.Count > 0)
            {
                // Uses the bounds centre of the middle model at index Count / 2, so both 5 models
                // and 4 models pick MeshModels[2].
                Vector3D vector3D = MeshModels[MeshModels.Count / 2].Bounds.Center.ToVector3D();

                // Up is fixed to +Y whatever the normal is.
                UpDirection = new Vector3D(0, 1, 0);
                RotationPoint = new Point3D(vector3D.X, vector3D.Y, vector3D.Z);
                // The camera sits 2 units from the centre along _normal; GetLookDirection reads
                // RotationPoint and CameraPosition, so both must be set before it.
                CameraPosition = GetCameraPosition(vector3D, 2);
                LookDirection = GetLookDirection();
            }
        }

       

        /// <summary>
        /// Adds offset times _normal to the point, so normal (0, 1, 0), centre (1, 1, 1) and offset
        /// 2 put the camera at (1, 3, 1); SetNormal must already have run with a glazed unit.
        /// </summary>
        private Point3D GetCameraPosition(Vector3D vector3D, int offset)
        {
            Vector3D normal = new Vector3D(_normal.X, _normal.Y, _normal.Z);
            normal *= offset;
            Vector3D point = vector3D + normal;
            return new Point3D(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// The raw direction is minus offset times the normal, and its components are reordered to
        /// (X, Z, -Y); for example, normal (0, 1, 0) gives (0, -2, 0), which is returned as (0, 0,
        /// 2).
        /// </summary>
        private Vector3D GetLookDirection()
        {
            // Get look direction
            Vector3D lookDirection = RotationPoint - CameraPosition;
            //Vector3D points need to be adjusted to match Revit's LookDirection
            return new Vector3D(lookDirection.X, lookDirection.Z, -lookDirection.Y);
        }

        /// <summary>
        /// clearModels picks the target: true empties MeshModels into ModelBuffer and refills
        /// MeshModels, and false fills TempMeshModels. The overlay moves to its buffer in both
        /// cases, so a full rebuild also drops any edge highlighting.
        /// </summary>
        private void PopulateMeshGeometryModel(List<List<Objects.HFace>> solids, bool clearModels)
        {
            if (clearModels)
            {
                SendModelsToBuffer();
            }
            SendTempModelsToBuffer();

            foreach (var faces in solids)
            {
                foreach (var face in faces)
                {
                    // Every face becomes its own model.
                    Vector3Collection positionCollection = face.Vertices.ToVector3Collection();

                    // Indices are simply 0..n-1, so Vertices must already be a flat triangle list:
                    // vertices 0-2 form the first triangle, 3-5 the second, and so on.
                    List<int> triangleIndices = new List<int>();

                    for (int i = 0; i < positionCollection.Count; i++)
                    {
                        triangleIndices.Add(i);
                    }

                    var meshBuilder = new MeshGeometry3D
                    {
                        Positions = positionCollection.ConvertToRightHand(),
                        Indices = triangleIndices.ToIntCollection()
                    };
                    // Normals are computed from the converted positions and the indices, so this
                    // must follow their assignment.
                    meshBuilder.Normals = MeshGeometryHelper.CalculateNormals(meshBuilder);
                    Color materialColour = face.MaterialColour;

                    Material material = null;
                    // Highlighted faces all get the one fixed colour from GetColour instead of
                    // their own material colour.
                    if (face.Highlighted)
                    {
                        // ScA is alpha scaled to 0..1, so GetColour's alpha of 100 gives about
                        // 0.392 and each ToColor4 call receives about 39.2.
                        var colour = GetColour();
                        material = new PhongMaterial()
                        {
                            SpecularColor = colour.ToColor4(colour.ScA * 100),
                            EmissiveColor = colour.ToColor4(colour.ScA * 100),
                            ReflectiveColor = colour.ToColor4(colour.ScA * 100),
                            DiffuseColor = colour.ToColor4(colour.ScA * 100),
                            AmbientColor = colour.ToColor4(colour.ScA * 100),
                            RenderEnvironmentMap = true,
                            EnableTessellation = true,
                            RenderDiffuseAlphaMap = true,
                            RenderShadowMap = true
                        };
                    }
                    else
                    {
                        // Non-highlighted faces put their material colour in all five colour
                        // slots.
                        material = new PhongMaterial()
                        {
                            SpecularColor = materialColour.ToColor4(materialColour.ScA * 100),
                            EmissiveColor = materialColour.ToColor4(materialColour.ScA * 100),
                            ReflectiveColor = materialColour.ToColor4(materialColour.ScA * 100),
                            DiffuseColor = materialColour.ToColor4(materialColour.ScA * 100),
                            AmbientColor = materialColour.ToColor4(materialColour.ScA * 100),
                            RenderEnvironmentMap = true,
                            EnableTessellation = true,
                            RenderDiffuseAlphaMap = true,
                            RenderShadowMap = true
                        };
                    }

                    var meshGeometryModel = new MeshGeometryModel3D()
                    {
                        IsThrowingShadow = true,
                        Geometry = meshBuilder,
                        Material = material
                    };

                    if (clearModels)
                    {
                        MeshModels.Add(meshGeometryModel);
                    }
                    else
                    {
                        TempMeshModels.Add(meshGeometryModel);
                    }

                }


            }
        }

        private static Color GetColour()
        {
            // Both colours have alpha 100 of 255, and the choice depends only on
            // AppInit.Instance.Vendorization.
            if (!AppInit.Instance.Vendorization)
            {
                return Color.FromArgb(100, 0, 178, 216);    // #00B2D8 - 0,178,216       
            }
            else
            {
                return Color.FromArgb(100, 0, 75, 135);     // #004B87 - 0, 75, 135
            }
        }

        /// <summary>
        /// This is required for swapping the the highlighted Group item,
        /// Because the the TempMeshModels collection is bound to the ViewPort.
        /// If it's not copying this into a new List, swapping the temp models will not trigger OnPropertyChange in the viewport.
        /// </summary>
        private void SendTempModelsToBuffer()
        {
            // When the overlay is empty nothing happens, so the buffer keeps the last non-empty
            // overlay.
            if (TempMeshModels.Count > 0)
            {
                // The buffer is replaced, not appended to.
                TempMeshModelBuffer.Clear();

                foreach (var item in TempMeshModels)
                {
                    TempMeshModelBuffer.Add(item);
                }


                TempMeshModels.Clear();
            }

        }

        /// <summary>
        /// This is required for swapping the the highlighted Group item,
        /// Because the the MeshModels collection is bound to the ViewPort.
        /// If it's not copying this into a new List, swapping the models will not trigger OnPropertyChange in the viewport.
        /// </summary>
        private void SendModelsToBuffer()
        {
            // Same rule as the temp buffer: an empty MeshModels leaves ModelBuffer holding the
            // previous set.
            if (MeshModels.Count > 0)
            {
                ModelBuffer.Clear();

                foreach (var item in MeshModels)
                {
                    ModelBuffer.Add(item);
                }


                MeshModels.Clear();
            }

        }
        [System.Obsolete]
        private void SetNormal(GAWindow selectedGlazedUnit)
        {
            // A null unit leaves _normal as it was.
            if (selectedGlazedUnit == null)
            {
                return;
            }
            // Only the first component sets the normal, and First throws on a unit with no
            // components.
            var item1 = selectedGlazedUnit.Components.First();
            // The face normal is negated when NormalMatchesRefPlane is false, so GetCameraPosition
            // offsets along the normal or its opposite according to that flag.
            _normal = item1.NormalMatchesRefPlane ? item1.Face.FaceNormal : item1.Face.FaceNormal.Negate();
        }

    }
}
