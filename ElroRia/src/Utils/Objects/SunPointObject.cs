/*
 * Records a sun position vector for a given date and time.
 */
using System;
using System.Windows.Media.Media3D;

namespace ElroRia.Utils.Objects
{
    public class SunPointObject
    {
        public DateTime Date { get; set; }

        public Vector3D SunPosition { get; set; }
    }
}
