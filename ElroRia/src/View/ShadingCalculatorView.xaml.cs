/*
 * Shading calculator that, for one facade, highlights its analytical surfaces together with their
 * openings. It passes CaptureAndAnalyzeSunPoints as the callback of the asynchronous highlight, so
 * sun-point analysis follows the highlighting.
 */
using System.Collections.Generic;
using System.Linq;
using DorneVex.Model;
using ElroRia.Model;
using ElroRia.Utils.BuildingAnalyze;
using HelixToolkit.Wpf.SharpDX;

namespace ElroRia.View
{
    public class ShadingCalculatorView : BitmapsCalculatorBase
    {

        protected override void HighlightElement(FPCameraModel cameraLocation, int currentFacadeId)
        {
            var surfaces = MyDataContext.AnalyticalSurfaces.Where(i => i.FacadeNumber == currentFacadeId).ToList();
            buildingModelDX.HighlightElementsAsync(ElementsToHighlight(surfaces), CaptureAndAnalyzeSunPoints, HighlightMaterial);
        }



        private List<FPMeshElementModel> ElementsToHighlight(List<FPWallSurfaceModel> surfaces)
        {
            var result = new List<FPMeshElementModel>();
            foreach (var surface in surfaces)
                result.AddRange(ElementToHighlight(surface));

            return result;
        }

        private List<FPMeshElementModel> ElementToHighlight(FPWallSurfaceModel surface)
        {
            // A surface with no elements is highlighted on its own.
            if (surface.SurfaceElements == null || surface.SurfaceElements.Count == 0)
                return new List<FPMeshElementModel> { surface };

            // Keeps only elements with category id -2000014 or -2000023 that are also mesh
            // elements, and puts the surface itself first. For example, a wall with two matching
            // windows gives three items.
            var apertures = surface.SurfaceElements.Where(i => i.CategoryId == -2000014 || i.CategoryId == -2000023).OfType<FPMeshElementModel>().ToList();
            apertures.Insert(0, surface);
            return apertures;
        }
    }
}
