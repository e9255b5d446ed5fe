/*
 * Holds an opening's height, width and area, where a stored override can replace the computed
 * area. The four-argument constructor loads any persisted override for the symbol name under the
 * current model name. OverrideArea converts imperial input to square metres and keeps and persists
 * it only when it exceeds the computed area.
 */
namespace ZenmeTec.Model
{
    using ZenmeTec.Persistance;
    using ZenmeTec.Utils;

    public class OpeningDimension
    {
        private double _openingArea;
        private string _symbolName;
        private double _areaOverride;

        public OpeningDimension()
        {
            // Zeroes area, height and width and loads no override, so IsAreaOverridden stays
            // false.
            this._openingArea = this.Height = this.Width = 0;
        }

        public OpeningDimension(double area, double height, double width, string symbolName)
        {
            _openingArea = area;
            _symbolName = symbolName;
            Height = height;
            Width = width;
            var areaOverrideVal = PersistenceUtils.LoadAreaOverrideValues(Constants.ModelName, symbolName);
            if(areaOverrideVal.HasValue)
            {
                _areaOverride = areaOverrideVal.Value;
                IsAreaOverridden = true;
            }
        }

        public double Area
        {
            get
            {
                if (IsAreaOverridden)
                    return _areaOverride;
                else
                    return _openingArea;
            }
        }

        public double Width { get; set; }

        public bool IsAreaOverridden { get; private set; }

        public double Height { get; set; }

        /// <summary>
        /// The override is saved under typeName, while the constructor loads by symbol name, so the
        /// two must match for it to reload. Example: with a computed area of 2.0 m², a value of 1.5
        /// m² is silently ignored, and 3.0 m² is stored and returned by Area.
        /// </summary>
        internal void OverrideArea(string typeName, double value)
        {
            if(!DorneVex.Utils.FPConvert.IsMetric)
                value = GAConvert.SquareFt_to_SquareMetres(value);

            if(value > this._openingArea)
            {
                IsAreaOverridden = true;
                this._areaOverride = value;
                PersistenceUtils.SaveAreaOverrideValues(Constants.ModelName, typeName, this._areaOverride);
                
            }
        }
    }
}
