using System.Windows.Controls;

namespace DorneVex.UserControls;

/// <summary>
/// The project's button.
/// </summary>
public class CustomButtonUC : Button
{
}
