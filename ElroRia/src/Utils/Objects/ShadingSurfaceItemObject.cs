/*
 * Stores, for one surface on a numbered facade, its area and a shade percentage for each date and
 * time.
 */
using System;
using System.Collections.Generic;

namespace ElroRia.Utils.Objects
{
    public class ShadingSurfaceItemObject
    {
        public int SurfaceId { get; set; }
        public int FacadeNumber { get; set; }
        public double SurfaceArea { get; set; }
        public Dictionary<DateTime, double> ShadePercentage { get; set; }
    }
}
