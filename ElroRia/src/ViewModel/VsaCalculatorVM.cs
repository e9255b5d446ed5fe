/*
 * Groups the analytical surfaces by facade number and gives each facade ten sun direction vectors
 * for the base calculator. The vectors come from that facade's corner points and the normal of its
 * first surface. Results are cached under the VSA folder.
 */
using DorneVex;
using DorneVex.Extensions;
using ElroRia;
using ElroRia.Model;
using ElroRia.Utils.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace ElroRia.ViewModel
{
	public class VsaCalculatorVM : BitmapCalculatorBaseVM
	{
		public override string FolderPath => AppInit.Instance.CachePath + "\\VSA";

		public VsaCalculatorVM(List<BitmapSurfaceMapObject> mappedSurfaces) : base(mappedSurfaces)
		{
		}

		protected override List<BitmapCalculatorItemObject> GetSunPositions()
		{
			// Each group of surfaces that share a FacadeNumber becomes one item, holding both the
			// surfaces and their directions.
			return AnalyticalSurfaces
				.GroupBy(i => i.FacadeNumber)
				.Select(facade => new
				{
					facade,
					points = GetFacadesSunPath(facade.ToList())
				})
				.Select(a => new BitmapCalculatorItemObject()
				{
					AnalyticalSurfaces = a.facade.ToList(),
					SunDirections = a.points
				})
				.ToList();
		}
		private List<Vector3D> GetFacadesSunPath(List<FPWallSurfaceModel> surfaces)
		{
			var path = new List<Vector3D>();
			// If no face has points, the Min and Max calls below throw on the empty array.
			var points = surfaces
				.SelectMany(i => i.Faces)
				.Where(i => i.Points.Any())
				.SelectMany(i => i.Points)
				.Select(i => new Vector3D(i.X, i.Y, i.Z))
				.ToArray();
			var max = points.Max(i => i.X) > points.Max(i => i.Y)
				? points.Max(i => i.X)
				: points.Max(i => i.Y);

			// The first surface's normal stands for the whole facade.
			var surfaceN = surfaces.First().Normal;

			// With normal X of 0, cx is the middle of the X range; with 1 it is the minimum. For X
			// from 0 to 10, that gives 5 or 0.
			var cx = points.Min(i => i.X) +
				(points.Max(i => i.X) - points.Min(i => i.X)) / 2 * (1 - surfaceN.X);

			var cz = points.Min(i => i.Z) +
				(points.Max(i => i.Z) - points.Min(i => i.Z)) / 2 * (1 - surfaceN.Z);

			// i=0 gives altitude 90 and azimuth 0, i=9 gives 9 and 81. Dividing by 1/(10000+max)
			// multiplies by 10000+max, so with max 0 and i=0, x = 10000·nX + cx and y = 0.
			for (int i = 0; i < 10; i++)
			{
				double angleAltitude = 90 - 9 * i;
				double angleAzimuth = 9 * i;

				var x = (Math.Sin(angleAltitude.ToRadians()) / (1 / (10000 + max))) * surfaceN.X + cx;
				var z = (Math.Sin(angleAltitude.ToRadians()) / (1 / (10000 + max))) * surfaceN.Z + cz;
				var y = Math.Sin(angleAzimuth.ToRadians()) / (1 / (10000 + max));
				var vector = new Vector3D(x, y, z);
				// The vector is reversed, then scaled to model units.
				vector.Negate();
				path.Add(vector * StaticInit.ScaleModel3D);
			}
			return path;
		}
	}
}
