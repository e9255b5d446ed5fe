/*
 * Highlights one façade of the building and positions the camera for it, after which the viewport
 * runs CaptureAndAnalyzeSunPoints once the scene has refreshed. HighlightElement picks the
 * façade's surfaces and their glazing, averages their normals, and passes both to the building
 * model's highlight call with the given camera location.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using DorneVex.Model;
using ElroRia.Model;
namespace ElroRia.View
{
   public class VsaCalculatorView : BitmapsCalculatorBase
    {
       public VsaCalculatorView()
       {
           DataContextChanged += VsaCalculatorView_DataContextChanged;
           
       }

       /// <summary>
       /// This runs on every DataContext change, so the shadow intensity is set again each time the
       /// view is bound.
       /// </summary>
       private void VsaCalculatorView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
       {
           buildingModelDX.viewport3D.ShadowIntensity = -4;
       }


       protected override void HighlightElement(FPCameraModel cameraLocation, int currentFacadeId)
       {
           var surfaces = MyDataContext.AnalyticalSurfaces!.Where(i => i.FacadeNumber == currentFacadeId).ToArray();
           var glazing = surfaces
               .Where(i => i.SurfaceElements != null)
               .SelectMany(i => i.SurfaceElements!.OfType<FPGlazingElementModel>()).OfType<FPMeshElementModel>().ToList();
           // If the façade has glazing, only the glazing is highlighted; otherwise its surfaces
           // that are also mesh elements are highlighted.
           var elements = glazing.Any() ? glazing : surfaces.OfType<FPMeshElementModel>().ToList();

           var normals = surfaces.Select(i => i.Normal);
           var normal = new Vector3D(0, 0, 0);
           if (normals.Any())
           {
               // X and Z are averaged and Y is set to 0. For example, normals (1,0.2,0) and
               // (0,0,1) give (0.5,0,0.5), which is not normalized; no surfaces leaves the zero
               // vector.
               normal = new Vector3D(normals.Average(i => i.X), 0, normals.Average(i => i.Z));
           }
           
           buildingModelDX.HighlightElementsAsync(elements, CaptureAndAnalyzeSunPoints,  HighlightMaterial,
               normal, cameraLocation);
       }
   }
}
