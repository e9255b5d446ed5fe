using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace ZenmeTec.Utils;

/// <summary>
/// Collects rows of column values and writes them as CSV. Columns appear in the order they are
/// first set; a row leaves the columns it doesn't set empty.
/// </summary>
internal class CsvExport
{
    private readonly string _separator;
    private readonly bool _includeHeader;
    private readonly List<string> _columns = new List<string>();
    private readonly List<Dictionary<string, object>> _rows = new List<Dictionary<string, object>>();

    public CsvExport(string separator, bool includeHeader)
    {
        _separator = separator;
        _includeHeader = includeHeader;
    }

    /// <summary>
    /// Sets a value of the row added last.
    /// </summary>
    public object this[string column]
    {
        set
        {
            if (!_columns.Contains(column)) _columns.Add(column);
            _rows[_rows.Count - 1][column] = value;
        }
    }

    public void AddRow()
    {
        _rows.Add(new Dictionary<string, object>());
    }

    public void ExportToFile(string path)
    {
        var csv = new StringBuilder();
        if (_includeHeader) csv.AppendLine(string.Join(_separator, _columns.Select(Format)));
        foreach (var row in _rows)
        {
            csv.AppendLine(string.Join(_separator, _columns.Select(c => row.TryGetValue(c, out var value) ? Format(value) : string.Empty)));
        }
        File.WriteAllText(path, csv.ToString(), Encoding.UTF8);
    }

    /// <summary>
    /// Numbers are written with a dot whatever the culture; text holding the separator, a quote or
    /// a line break is quoted.
    /// </summary>
    private string Format(object value)
    {
        string text = value is System.IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value?.ToString() ?? string.Empty;
        if (text.Contains(_separator) || text.Contains("\"") || text.Contains("\n"))
        {
            text = "\"" + text.Replace("\"", "\"\"") + "\"";
        }
        return text;
    }
}
