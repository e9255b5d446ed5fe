/*
 * Turns rendered wall bitmaps into pixel masks. AddCameraObject must register a camera for every
 * wall surface before PopulateMappedSurface runs, and each surface needs a surface<Id>.bmp file in
 * the SurfaceMap cache folder. PopulateMappedSurface builds one map object per surface, holding
 * its facade number, camera and covered pixels, and passes the whole list to OnSurfaceMapped.
 */
using System.Collections.Generic;
using System.Linq;
using DorneVex;
using DorneVex.Extensions;
using DorneVex.Model;
using DorneVex.Utils;
using ElroRia.Utils.Objects;

namespace ElroRia.ViewModel
{
    public class BitmapSurfaceMapVM : BitmapBaseVM
    {
        private readonly Dictionary<int, FPCameraModel> _cameraObjects;

        public override string FolderPath => AppInit.Instance.CachePath + "\\SurfaceMap";

        public System.Action<List<BitmapSurfaceMapObject>> OnSurfaceMapped { get; set; }

        public BitmapSurfaceMapVM()
        {
            _cameraObjects = new Dictionary<int, FPCameraModel>();
        }

        public void PopulateMappedSurface()
        {
            var mappedSurfaces = new List<BitmapSurfaceMapObject>();

            foreach (var surface in AnalyticalSurfaces)
            {
                var mappedSurface = SetSurfaceMapObject(surface.Id.ElementId);
                mappedSurfaces.Add(mappedSurface);
            }

            OnSurfaceMapped?.Invoke(mappedSurfaces);
        }

        /// <summary>
        /// Throws InvalidOperationException when no camera was registered for the id. Pixels whose
        /// AverageRGB is below 250 are recorded as (column, row) points, scanned column by column;
        /// pixels at 250 or above count as background.
        /// </summary>
        private BitmapSurfaceMapObject SetSurfaceMapObject(int surfaceId)
        {
            var mappedSurface = new BitmapSurfaceMapObject()
            {
                SurfaceId = surfaceId,
                FacadeNumber = AnalyticalSurfaces.First(i => i.Id.ElementId == surfaceId).FacadeNumber,
                Indexes = new List<System.Windows.Point>(),
                CameraLocation = _cameraObjects.First(i => i.Key == surfaceId).Value
            };

            var bitmap = GetBitmapFromFile(surfaceId);
            var lockBitmap = new LockBitmap(bitmap);
            lockBitmap.LockBits();

            for (int i = 0; i < lockBitmap.Width; i++)
            {
                for (int j = 0; j < lockBitmap.Height; j++)
                {
                    if (lockBitmap.GetPixel(i, j).AverageRGB() < 250)
                    {
                        mappedSurface.Indexes.Add(new System.Windows.Point(i, j));
                    }
                }
            }

            lockBitmap.UnlockBits();
            bitmap.Dispose();

            return mappedSurface;
        }

        public void AddCameraObject(int surfaceNumber, FPCameraModel cameraObject)
        {
            // Keys must be unique; registering the same surface number twice throws
            // ArgumentException.
            _cameraObjects.Add(surfaceNumber, cameraObject);
        }
        
        private System.Drawing.Bitmap GetBitmapFromFile(int elementNumber, bool isFacade = false)
        {
            // With the default isFacade of false, surface 42 maps to SurfaceMap\surface42.bmp in
            // the cache folder.
            var path = $"{FolderPath}\\{(isFacade ? "facade" : "surface")}{elementNumber}.bmp";
            return new System.Drawing.Bitmap(path);
        }
    }
}
