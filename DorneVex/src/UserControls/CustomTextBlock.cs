using System.Windows.Controls;

namespace DorneVex.UserControls;

/// <summary>
/// The project's text block.
/// </summary>
public class CustomTextBlock : TextBlock
{
}
