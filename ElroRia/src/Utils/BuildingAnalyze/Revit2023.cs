/*
 * Decides whether a surface's normal points the wrong way, and returns the corrected horizontal
 * normal. It first casts vertical rays from points just outside each face of the surface, looking
 * for a floor below and a roof above, and tries growing offsets until one side alone is enclosed.
 * If every offset is ambiguous, it compares how many horizontal triangles of the surface's space
 * lie near each side. Floors and roofs come from either analytical surfaces or building elements,
 * depending on the constructor used. When visualization is enabled, each test leaves coloured
 * spheres and triangle meshes in the public properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using DorneVex.Extensions;
using ElroRia.Model;
using ElroRia.Utils.Objects;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using Color = System.Windows.Media.Color;
using Ray = SharpDX.Ray;
using DiffuseMaterial = HelixToolkit.Wpf.SharpDX.DiffuseMaterial;


namespace ElroRia.Utils.BuildingAnalyze
{
	public class Revit2023
	{
		/// <summary>
		/// Only one of the two lists is set, by whichever constructor ran; the triangulation
		/// helpers check _surfaces first.
		/// </summary>
		private List<FPAnalyticalSurfaceModel> _surfaces;
		private List<FPBuildingElementModel> _buildingElements;
		/// <summary>
		/// A value of -1 means try the offsets 3, 10 and 15 in turn; any other value is the only
		/// offset tried.
		/// </summary>
		private int _tolerance;
		private bool _visualize;

		/// <summary>
		/// The helper properties are set only when _visualize is true. The triangle properties are
		/// overwritten by whichever test ran last.
		/// </summary>
		public MeshGeometryModel3D PositiveIntersectionShpere { get; private set; }
		public MeshGeometryModel3D NegativeIntersectionShpere { get; private set; }
		public MeshGeometryModel3D PositivePointSphere { get; private set; }
		public MeshGeometryModel3D NegativePointSphere { get; private set; }
		public MeshGeometryModel3D NegativeIntersectedTriangles { get; private set; }
		public MeshGeometryModel3D PositiveIntersectedTriangles { get; private set; }
		/// <summary>
		/// Builds a new uniform scale on every read, so each helper model gets its own transform
		/// instance.
		/// </summary>
		private ScaleTransform3D ScaleTransform => new ScaleTransform3D()
		{
			ScaleX = DorneVex.StaticInit.ScaleModel3D,
			ScaleY = DorneVex.StaticInit.ScaleModel3D,
			ScaleZ = DorneVex.StaticInit.ScaleModel3D
		};

		public Revit2023(List<FPAnalyticalSurfaceModel> surfaces, int tolerance, bool visualize = false)
		{
			_surfaces = surfaces;
			_tolerance = tolerance;
			_visualize = visualize;
		}

		public Revit2023(List<FPBuildingElementModel> buildingElements, int tolerance, bool visualize = false)
		{
			_buildingElements = buildingElements;
			_tolerance = tolerance;
			_visualize = visualize;
		}

		/// <summary>
		/// The ray test runs once per offset and stops at the first definite answer. Only when
		/// every offset is ambiguous does the space-based test decide, so that test never overrides
		/// a ray result.
		/// </summary>
		public bool IsOrientationInverted(FPAnalyticalSurfaceModel surface, out Point3D normal)
		{
			List<int> range;
			if (_tolerance != -1)
			{
				range = new List<int>();
				range.Add(_tolerance);
			}
			else
			{
				range = new List<int>();
				range.Add(3);
				range.Add(10);
				range.Add(15);
			}
			bool? result = null;

			foreach (var tolerance in range)
			{
				result = IsOrientationInverted_BuildingElements(surface, tolerance, out normal);

				if (result != null)
				{
					return result.Value;
				}
			}
			if(result == null)
			{
				var isInverted = IsOrientationInverted_Space(surface, out normal);
				return isInverted;
			}
			normal = surface.Normal;
			return false;
		}

		/// <summary>
		/// Returns true when only the point along the normal is enclosed (floor below, roof above),
		/// meaning the normal points inward. Returns false when only the opposite point is
		/// enclosed, and null when both or neither are.
		/// </summary>
		private bool? IsOrientationInverted_BuildingElements(FPAnalyticalSurfaceModel surface, int tolerance, out Point3D normal)
		{
			normal = surface.Normal;

			// Get triangulated data for ceilings (floors) and roofs
			var floorTriangles = GetTriangulatedFloors(surface);
			var roofTriangles = GetTriangulatedRoofs();

			// Get the center point of the current surface
			var surfaceCenter = surface.GetBounds().Center;

			// Both probe points move only in X and Z and keep the centre's Y, so they stay at the
			// surface's height. Example: with tolerance 10 and normal (1,0,0), they sit 10 units
			// either side in X.
			var negativeShpereCenter = new SharpDX.Vector3(surfaceCenter.X - tolerance * (float)normal.X, surfaceCenter.Y,
				surfaceCenter.Z - tolerance * (float)normal.Z);
			var positiveShpereCenter = new SharpDX.Vector3(surfaceCenter.X + tolerance * (float)normal.X, surfaceCenter.Y,
				surfaceCenter.Z + tolerance * (float)normal.Z);

			// Create rays for floor and roof detection
			var floorRay = new Ray(negativeShpereCenter, new SharpDX.Vector3(0, -1, 0));
			var floorRay2 = new Ray(negativeShpereCenter, new SharpDX.Vector3(0, 1, 0));

			var roofRay = new Ray(positiveShpereCenter, new SharpDX.Vector3(0, -1, 0));
			var roofRay2 = new Ray(positiveShpereCenter, new SharpDX.Vector3(0, 1, 0));

			// floorRes and roofRes test the point along the normal, looking down for a floor and
			// up for a roof; floorRes2 and roofRes2 do the same for the opposite point.
			var floorRes = RayIntersectsTriangle(floorTriangles, roofRay);
			var floorRes2 = RayIntersectsTriangle(floorTriangles, floorRay);

			var roofRes = RayIntersectsTriangle(roofTriangles, roofRay2);
			var roofRes2 = RayIntersectsTriangle(roofTriangles, floorRay2);

			var testRes1 = floorRes != null && roofRes != null;
			var testRes2 = floorRes2 != null && roofRes2 != null;

			var res = testRes1 && !testRes2;
			// This runs before the ambiguity check, so the helper models are replaced even on
			// attempts that return null.
			if (_visualize)
			{
				NegativePointSphere = CreateSphere(floorRay.Position, 2, GenerateMaterial_Elements(!res));
				PositivePointSphere = CreateSphere(roofRay.Position, 2, GenerateMaterial_Elements(res));

				NegativeIntersectedTriangles =
					CreateTriangles(new List<Tuple<Vector3, Vector3, Vector3>> { floorRes2, roofRes2 },
						GenerateMaterial_Elements(!res));
				PositiveIntersectedTriangles =
					CreateTriangles(new List<Tuple<Vector3, Vector3, Vector3>> { floorRes, roofRes },
						GenerateMaterial_Elements(res));
			}

			// Both sides enclosed (an interior partition) or neither side enclosed gives no
			// answer, so the caller tries a larger offset or the space test.
			if ((testRes1 & testRes2) || (!testRes1 && !testRes2))
				return null;

			if (res)
			{
				normal = InvertSurfaceNormal(surface.Normal);
			}

			return res;
		}

		/// <summary>
		/// Returns false without changing the normal when there is no space or it has no faces.
		/// </summary>
		private bool IsOrientationInverted_Space(FPAnalyticalSurfaceModel surface, out Point3D normal)
		{
			var space = surface.Space;
			normal = surface.Normal;
			// Early return if the space is null or faces are empty
			if (space == null || space.Faces.Count() == 0)
				return false;

			var positiveBuilder = new MeshBuilder();
			var negativeBuilder = new MeshBuilder();
			var surfaceCenter = surface.GetBounds().Center;

			var offset = 20;
			var tolerance = 0.5f;
			// Filter horizontal faces
			var faces = Triangulate(space).Where(i => DXExtensions.AlmostEqual(i.Item1.Y, i.Item2.Y, tolerance) && DXExtensions.AlmostEqual(i.Item2.Y, i.Item3.Y, tolerance)).ToList();
			var negativeShpereCenter = new SharpDX.Vector3(surfaceCenter.X - offset * (float)normal.X, surfaceCenter.Y,
				surfaceCenter.Z - offset * (float)normal.Z);
			var positiveShpereCenter = new SharpDX.Vector3(surfaceCenter.X + offset * (float)normal.X, surfaceCenter.Y,
				surfaceCenter.Z + offset * (float)normal.Z);
	
			var negativeSphereBounds = CreateBoundingSphere(negativeShpereCenter, offset);
			var positiveSphereBounds = CreateBoundingSphere(positiveShpereCenter, offset);


			var testFaces = IntersectedTrianglesbyShpere(positiveSphereBounds, faces);
			var testFaces2 = IntersectedTrianglesbyShpere(negativeSphereBounds, faces);

			// The side facing into the space should touch more of its floor and ceiling. Example:
			// 6 triangles on the positive side against 2 on the negative gives true; a tie gives
			// false.
			bool res = testFaces.Count() > testFaces2.Count();
			if (_visualize)
			{
				NegativeIntersectionShpere = CreateSphere(negativeSphereBounds.Center, offset, GenerateMaterial_Space(!res));
				PositiveIntersectionShpere = CreateSphere(positiveSphereBounds.Center, offset, GenerateMaterial_Space(res));


				NegativeIntersectedTriangles = CreateTriangles(testFaces2, GenerateMaterial_Space(!res));
				PositiveIntersectedTriangles = CreateTriangles(testFaces, GenerateMaterial_Space(res));
			}

			if (res)
				normal = InvertSurfaceNormal(surface.Normal);

			return res;
		}

		private List<Tuple<Vector3, Vector3, Vector3>> GetTriangulatedFloors(FPAnalyticalSurfaceModel surface)
		{
			if(_surfaces != null)
				return GetFloorsSurfaces(surface).SelectMany(i => Triangulate(i)).ToList();

			if (_buildingElements != null)
				return GetFloors(surface).SelectMany(i => Triangulate(i)).ToList();

			return new List<Tuple<Vector3, Vector3, Vector3>>();
		}

		private List<FPAnalyticalSurfaceModel> GetFloorsSurfaces(FPAnalyticalSurfaceModel surface)
		{
			// A null levelId means the surface has no space or level, and only ground-floor levels
			// are then matched.
			var levelId = surface.Space?.Level?.Id.UniqueId;
			var floors = _surfaces.Where(i => Extensions.IsFloorSurface(i));

			var levelFloors = floors.Where(i => i.Level != null).ToList();
			var spaceFloors = floors.Where(i => i.Space != null && i.Space.Level != null).ToList();


			// Floors with their own level take priority. If some exist but none match, the result
			// is empty and floors found through a space are not used.
			if (levelFloors.Any())
			{
				if (levelId == null)
					return levelFloors.Where(i => i.Level.IsGroundFloorLevel).ToList();
				else
					return levelFloors.Where(i => i.Level.Id.UniqueId == levelId).ToList();
			}
			if (spaceFloors.Any())
			{
				if (levelId == null)
					return spaceFloors.Where(i => i.Space.Level.IsGroundFloorLevel).ToList();
				else
					return spaceFloors.Where(i => i.Space.Level.Id.UniqueId == levelId).ToList();
			}

			return new List<FPAnalyticalSurfaceModel>();
		}

		private List<FPFloorElementModel> GetFloors(FPAnalyticalSurfaceModel surface)
		{
			var levelId =  surface.Space?.Level?.Id.UniqueId;

			// Unlike the surface variant, only floors with their own level are considered; floors
			// reached through a space are ignored.
			var floors = _buildingElements.OfType<FPFloorElementModel>().Where(i => i.Level != null).ToList();
			if (levelId == null)
				return floors.Where(i => i.Level != null && i.Level.IsGroundFloorLevel).ToList();
			else
				return floors.Where(i => i.Level != null && i.Level.Id.UniqueId == levelId).ToList();

		}

		private List<Tuple<Vector3, Vector3, Vector3>> GetTriangulatedRoofs()
		{
			if (_surfaces != null)
				return GetRoofsSurfaces().SelectMany(i => Triangulate(i)).ToList();

			if (_buildingElements != null)
				return GetRoofs().SelectMany(i => Triangulate(i)).ToList();

			return new List<Tuple<Vector3, Vector3, Vector3>>();
		}
		private List<FPAnalyticalSurfaceModel> GetRoofsSurfaces()
		{
			return _surfaces.Where(i => Extensions.IsRoofrSurface(i)).ToList();
		}
		private List<FPRoofElementModel> GetRoofs()
		{
			return _buildingElements.OfType<FPRoofElementModel>().ToList();
		}

		/// <summary>
		/// Returns the first hit in list order, not the nearest, and discards the distance. Returns
		/// null when the list is empty or nothing is hit.
		/// </summary>
		private Tuple<Vector3, Vector3, Vector3> RayIntersectsTriangle(List<Tuple<Vector3, Vector3, Vector3>> triangles, Ray ray)
		{
			foreach (var triangle in triangles)
			{
				var trangle1 = triangle.Item1;
				var trangle2 = triangle.Item2;
				var trangle3 = triangle.Item3;


				if (ray.Intersects(ref trangle1, ref trangle2, ref trangle3, out float distance))
				{
					return triangle;
				}
			}
			return null;
		}

		private List<Tuple<Vector3, Vector3, Vector3>> IntersectedTrianglesbyShpere(BoundingSphere sphere, List<Tuple<Vector3, Vector3, Vector3>> triangles)
		{
			var intTriangles = new List<Tuple<Vector3, Vector3, Vector3>>();
			foreach (var triangle in triangles)
			{
				var trangle1 = triangle.Item1;
				var trangle2 = triangle.Item2;
				var trangle3 = triangle.Item3;
				// Check if the triangle intersects the bounding sphere
				if (sphere.Intersects(ref trangle1, ref trangle2, ref trangle3))
				{
					intTriangles.Add(triangle);
				}
			}
			return intTriangles;
		}


		/// <summary>
		/// Only X and Z are negated, matching the horizontal-only probing. Example: (0.6, 0.2,
		/// -0.8) becomes (-0.6, 0.2, 0.8).
		/// </summary>
		private Point3D InvertSurfaceNormal(Point3D normal)
		{
			return new Point3D(-normal.X,normal.Y, -normal.Z);
		}

		/// <summary>
		/// Treats the concatenated face points as consecutive triples. The point count must be a
		/// multiple of three, or the indexing throws an out-of-range exception.
		/// </summary>
		private List<Tuple<Vector3, Vector3, Vector3>> Triangulate(FPMeshElementModel element)
		{
			var vertices = element.Faces.SelectMany(i => i.Points).ToList();
			List<Tuple<Vector3, Vector3, Vector3>> triangles = new List<Tuple<Vector3, Vector3, Vector3>>();
			for (int i = 0; i < vertices.Count; i += 3)
			{
				triangles.Add(new Tuple<Vector3, Vector3, Vector3>(vertices[i].ToVector3(), vertices[i + 1].ToVector3(), vertices[i + 2].ToVector3()));
			}
			return triangles;
		}

		// Helper function to create a bounding sphere given the center and radius
		private BoundingSphere CreateBoundingSphere(SharpDX.Vector3 center, float radius)
		{
			var meshBuilder = new MeshBuilder();
			meshBuilder.AddSphere(center, radius, 32, 32);

			return meshBuilder.ToMesh().BoundingSphere;
		}

		private MeshGeometryModel3D CreateSphere(SharpDX.Vector3 center, float radius, DiffuseMaterial material)
		{
			var meshBuilder = new MeshBuilder();
			meshBuilder.AddSphere(center, radius, 32, 32);
			var mesh = meshBuilder.ToMesh();

			// The "OrientationHelper" tag and the shared scale are applied to every helper model
			// built here and in CreateTriangles.
			var meshGeometryModel = new MeshGeometryModel3D()
			{
				Geometry = mesh,
				Material = material,
				Tag = "OrientationHelper",
				Transform = ScaleTransform
			};

			return meshGeometryModel;
		}

		private MeshGeometryModel3D CreateTriangles(List<Tuple<Vector3, Vector3, Vector3>> triangles, DiffuseMaterial material)
		{
			var meshBuilder = new MeshBuilder();
			// Null entries are skipped because a failed ray test passes null for a missing floor
			// or roof.
			foreach (var triangle in triangles.Where(i => i != null))
			{
				meshBuilder.AddTriangle(triangle.Item1, triangle.Item2, triangle.Item3);
			}

			var mesh = meshBuilder.ToMesh();

			var meshGeometryModel = new MeshGeometryModel3D()
			{
				Geometry = mesh,
				Material = material,
				Tag = "OrientationHelper",
				Transform = ScaleTransform
			};

			return meshGeometryModel;
		}

		/// <summary>
		/// Inverted yields pure red (255,0,0); not inverted yields pure green (0,255,0).
		/// </summary>
		private DiffuseMaterial GenerateMaterial_Elements(bool inverted)
		{
			var negativeMaterial = new DiffuseMaterial();

			var positiveColor = new Color()
			{
				A = byte.MaxValue,
				R = byte.MaxValue,
				G = byte.MinValue,
				B = byte.MinValue
			};
			var negativeColor = new Color()
			{
				A = byte.MaxValue,
				R = byte.MinValue,
				G = byte.MaxValue,
				B = byte.MinValue
			};

			var negativeC = positiveColor.ToColor4();
			var positiveC = negativeColor.ToColor4();

			negativeMaterial.DiffuseColor = inverted ? negativeC : positiveC;

			return negativeMaterial;
		}

		/// <summary>
		/// Inverted yields (255,120,120) and not inverted (0,120,120), since 255 - 135 = 120. These
		/// are paler than the ray-test colours, which tells the two tests apart.
		/// </summary>
		private DiffuseMaterial GenerateMaterial_Space(bool inverted)
		{
			var negativeMaterial = new DiffuseMaterial();

			var negativeColor = new Color()
			{
				A = byte.MaxValue,
				R = byte.MaxValue,
				G = byte.MaxValue - 135,
				B = byte.MaxValue - 135
			};
			var positiveColor = new Color()
			{
				A = byte.MaxValue,
				R = byte.MinValue,
				G = byte.MaxValue - 135,
				B = byte.MaxValue - 135
			};

			var negativeC = negativeColor.ToColor4();
			var positiveC = positiveColor.ToColor4();

			negativeMaterial.DiffuseColor = inverted ? negativeC : positiveC;

			return negativeMaterial;
		}
	}
}
