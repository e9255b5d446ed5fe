using DorneVex.Utils;
using ZenmeTec.Model;

namespace ZenmeTec.Utils;

internal static class GAConvert
{
    public static double SquareFt_to_SquareMetres(double squareFeet)
    {
        return squareFeet * Constants.Conversion.SQR_FT_TO_SQR_METRES;
    }

    /// <summary>
    /// U-values are stored metric (W/m² K). getString false gives the value to show in the current
    /// units; getString true turns a value typed in the current units into the metric one to store.
    /// </summary>
    public static double SetOrGetU_Value(this double value, bool getString)
    {
        if (FPConvert.IsMetric) return value;
        return getString ? value * Constants.Analysis.IMPERIAL_CONV_CONST : value / Constants.Analysis.IMPERIAL_CONV_CONST;
    }

    /// <summary>
    /// Same as SetOrGetU_Value for R-values (m² K/W metric, ft² F hr/BTU imperial).
    /// </summary>
    public static double SetOrGetR_Value(this double value, bool getString)
    {
        if (FPConvert.IsMetric) return value;
        return getString ? value / Constants.Analysis.IMPERIAL_CONV_CONST : value * Constants.Analysis.IMPERIAL_CONV_CONST;
    }
}
