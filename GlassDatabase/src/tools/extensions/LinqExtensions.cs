/*
 * Extension methods on List<GlassModel> for text search, inclusive range filters, EPD and region
 * filters, and vendor-based reordering, plus generic chunking and an in-place shuffle. The filters
 * return the input list itself when it is null or empty or the filter is switched off, and a new
 * list otherwise, so they can be chained one after another. Shuffle draws from a static Random
 * shared by all callers.
 */
using DorneVex.Model;
using GlassDatabase.tools.enums;
using GlassDatabase.tools.objects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace GlassDatabase.tools.extensions
{
    public static class LinqExtensions
    {
        /// <summary>
        /// One shared instance, so shuffles called in quick succession do not reuse a time-based
        /// seed; Random is not thread-safe.
        /// </summary>
        private static Random rng = new Random();

        #region filter
        /// <summary>
        /// Case-insensitive substring search done by upper-casing both sides. Null or empty text
        /// returns the input unchanged. An unhandled enum value leaves searchList empty.
        /// </summary>
        public static List<GlassModel> Search(
            this List<GlassModel> list,
            string text,
            SearchByEnum searchBy)
        {
            if (string.IsNullOrEmpty(text) || list == null || list.Count == 0)
            {
                return list;
            }


            List<GlassModel> searchList = new List<GlassModel>();
            switch (searchBy)
            {
                case SearchByEnum.Anything:
                    List<GlassModel> anything = new List<GlassModel>();
                    PropertyInfo[] infos;
                    foreach (GlassModel item in list)
                    {
                        // Each public property's ToString() text is searched, so any property can
                        // match.
                        infos = item.GetType().GetProperties();
                        foreach (PropertyInfo info in infos)
                        {
                            object value = info.GetValue(item);
                            if (value != null && value.ToString().ToUpper().Contains(text.ToUpper()))
                            {
                                anything.Add(item);
                                // The break stops at the first matching property, so an item is
                                // added at most once.
                                break;
                            }
                        }
                    }
                    searchList = anything;
                    break;
                case SearchByEnum.Source:
                    // Only the first vendor's name is searched, so every item needs at least one
                    // vendor.
                    searchList = list
                        .Where(i => i.vendor.First().name.ToUpper()
                                   .Contains(text.ToUpper())).ToList();
                    break;
                case SearchByEnum.Description:
                    searchList = list
                         .Where(i => i.description.ToUpper()
                                    .Contains(text.ToUpper())).ToList();
                    break;
                case SearchByEnum.Name:
                    searchList = list
                         .Where(i => i.name.ToUpper()
                                    .Contains(text.ToUpper())).ToList();
                    break;
                case SearchByEnum.Regions:
                    searchList = list
                         .Where(i => i.regions.Any(r => r.ToUpper().Contains(text.ToUpper()))).ToList();
                    break;

            }
            return searchList;
        }
        /// <summary>
        /// Bounds are inclusive: min 1.0 and max 2.0 keep uv values of exactly 1.0 and 2.0. A NaN
        /// bound drops every item, because comparisons with NaN are false.
        /// </summary>
        public static List<GlassModel> FilterByUV(this List<GlassModel> list, double minUV, double maxUV)
        {
            if (list == null || list.Count == 0)
            {
                return list;
            }
            return list.Where(i => i.uv >= minUV && i.uv <= maxUV).ToList();
        }

        public static List<GlassModel> FilterBySHGC(this List<GlassModel> list, double minSHGC, double maxSHGC)
        {
            if (list == null || list.Count == 0)
            {
                return list;
            }
            // Uses the first shgc entry, not the angle-0 lookup done by
            // SolarHeatGainCoeffConverter.
            return list.Where(i => i.shgc.First().value >= minSHGC && i.shgc.First().value <= maxSHGC).ToList();
        }

        public static List<GlassModel> FilterByVLT(this List<GlassModel> list, double minVLT, double maxVLT)
        {
            if (list == null || list.Count == 0)
            {
                return list;
            }
            return list.Where(i => i.vlt >= minVLT && i.vlt <= maxVLT).ToList();
        }

        public static List<GlassModel> FilterByEPD(this List<GlassModel> list, bool epd, bool isEpdFiltered)
        {
            if (!isEpdFiltered || list == null || list.Count == 0)
            {
                return list;
            }
            return list.Where(i => i.epd == epd).ToList();
        }

        public static List<GlassModel> FilterByRegion(this List<GlassModel> list, string region, bool isRegionFiltered)
        {
            if (!isRegionFiltered || string.IsNullOrEmpty(region) || list == null || list.Count == 0)
            {
                return list;
            }
            // Exact, case-sensitive match, unlike the Regions case of Search.
            return list.Where(i => i.regions.Contains(region)).ToList();
        }
        #endregion

        /// <summary>
        /// A stable partition: [G1, A, G2, B], where G is a Generic vendor, gives [A, B, G1, G2].
        /// </summary>
        public static List<GlassModel> GenericLast(this List<GlassModel> list)
        {
            List<GlassModel> temp = new();
            temp.AddRange(list.Where(i => i.vendor.First().name != "Generic"));
            temp.AddRange(list.Where(i => i.vendor.First().name == "Generic"));
            return temp;
        }

        /// <summary>
        /// A stable partition that moves items whose first vendor is priorityVendorName to the
        /// front; the list is enumerated twice.
        /// </summary>
        public static List<GlassModel> PriorityVendor(this List<GlassModel> list, string priorityVendorName)
        {
            List<GlassModel> temp = new();
            temp.AddRange(list.Where(i => i.vendor.First().name == priorityVendorName));
            temp.AddRange(list.Where(i => i.vendor.First().name != priorityVendorName));
            return temp;
        }

        /// <summary>
        /// Runs lazily. Each chunk is a new list, and the last one may be shorter: 5 items with a
        /// size of 2 give 2, 2, 1. An empty source yields nothing, a size of 0 yields one chunk
        /// holding everything, and a negative size throws once enumeration starts.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Split<T>(this IEnumerable<T> source, int chunkSize)
        {
            List<T> chunk = new List<T>(chunkSize);

            foreach (var item in source)
            {
                chunk.Add(item);

                if (chunk.Count == chunkSize)
                {
                    yield return chunk;
                    chunk = new List<T>(chunkSize);
                }
            }

            if (chunk.Count > 0)
            {
                yield return chunk;
            }
        }

        #region shuffle 
        /// <summary>
        /// In-place Fisher–Yates shuffle. k falls in 0..n inclusive, so an element can stay where
        /// it is; lists of 0 or 1 items are left unchanged.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = rng.Next(n + 1);
                (list[k], list[n]) = (list[n], list[k]);
            }
        }
        #endregion
    }
}
