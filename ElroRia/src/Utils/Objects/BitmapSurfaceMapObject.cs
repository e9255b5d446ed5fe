/*
 * Links a surface id and facade number to a camera model and a list of 2D points named Indexes.
 */
using DorneVex.Model;
using System.Collections.Generic;
using System.Windows;

namespace ElroRia.Utils.Objects
{
    public class BitmapSurfaceMapObject
    {
        public int SurfaceId { get; set; }
        public int FacadeNumber { get; set; }
        public FPCameraModel CameraLocation { get; set; }
        public List<Point> Indexes { get; set; }
    }
}
