/*
 * Base for sun calculations over surfaces that have already been mapped from bitmaps. Subclasses
 * supply sun positions for each iteration, BitmapItems numbers them and counts their sun
 * directions, and the mapped surfaces are kept for the calculation.
 */
using System;
using System.Linq;
using ElroRia.Utils.Objects;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using DorneVex.Base;
using DorneVex.Utils.CacheUtils;
using ElroRia.Model;

namespace ElroRia.ViewModel
{
    public abstract class BitmapCalculatorBaseVM : BitmapBaseVM
    {
        public List<BitmapSurfaceMapObject> MappedAnalyticalSurfaces { get; }

        /// <summary>
        /// Every read calls GetSunPositions again and returns a new list. Items from index 1 on get
        /// their index as IterationID, while the first item keeps the value GetSunPositions gave
        /// it. BitmapItemsCount is set as a side effect, so read it after this property: items with
        /// 3, 4 and 5 sun directions give 12.
        /// </summary>
        public List<BitmapCalculatorItemObject> BitmapItems
        {
            get
            {
                var result = GetSunPositions();
                for (int iterationId = 1; iterationId < result.Count; iterationId++)
                {
                    result[iterationId].IterationID = iterationId;
                }

                BitmapItemsCount = result.SelectMany(i => i.SunDirections).Count();
                return result;
            }
        }

        public int BitmapItemsCount { get; private set; }

        public Action<List<BitmapCalculatorObject>> DataCalculated { get; set; }

        protected BitmapCalculatorBaseVM(List<BitmapSurfaceMapObject> mappedSurfaces)
        {
            MappedAnalyticalSurfaces = mappedSurfaces;
        }

        protected abstract List<BitmapCalculatorItemObject> GetSunPositions();

        private List<int> GetItemsFilter()
        {
            return new List<int>()
            {
                -2000897,
                -2000173,
                -2000220,
                -2000322,
                -2006040,
                -2000011,
                -2000032,
                -2000035,
                -2000014,
                -2000023,
                -2000151,
                -2000321,
                -2000170,
                -2000107,
                -2000323,
                -2000320,
                -2000171,
                -2003400
            };
        }
    }
}
