using System.Windows.Controls;

namespace DorneVex.UserControls;

/// <summary>
/// The project's text box.
/// </summary>
public class CustomTextBoxUC : TextBox
{
}
