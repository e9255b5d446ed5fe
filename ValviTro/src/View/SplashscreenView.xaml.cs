/*
 * Code-behind for the start window. Close tells the view model the splash was dismissed before
 * closing, and a file dropped on the drop area has its path passed to the view model's OpenFile.
 */
using System.IO;
using System.Linq;
using System.Windows;
using DorneVex.Base;
using ValviTro.ViewModel;

namespace ValviTro.View
{
	public partial class SplashscreenView : WindowBase
	{

		/// <summary>
		/// Null when DataContext is unset or holds another type.
		/// </summary>
		private SplashscreenVM MyDataContext => DataContext as SplashscreenVM;

		public SplashscreenView()
		{
			InitializeComponent();
		}

		private void closeButton_Click(object sender, RoutedEventArgs e)
		{
			if (MyDataContext != null)
			{
				MyDataContext.SplashscreenClosed();
			}
			Close();
		}

		private void UIElement_PreviewDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
			{
				string[] droppedFilePaths =
					e.Data.GetData(DataFormats.FileDrop, true) as string[];

				if (droppedFilePaths != null && droppedFilePaths.Any())
				{
					// Only the first dropped path is checked and opened, and the comparison is
					// case-sensitive, so "plan.TORNEVIO" is rejected.
					var extension = Path.GetExtension(droppedFilePaths[0]);
					if (extension != ".tornevio")
					{
						MessageBox.Show("The file extension needs to be .tornevio", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
						return;
					}
					// A path that no longer exists is ignored without a message.
					if (File.Exists(droppedFilePaths[0]))
					{
						MyDataContext.OpenFile(droppedFilePaths[0]);
					}
				}
			}
		}

		private void dragRectangle_DragOver(object sender, DragEventArgs e)
		{
		}

	}
}
