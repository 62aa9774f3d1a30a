using System.Windows;

namespace vorpDocViewer
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		public App()
		{
			// Runs before the dispatcher starts, so a maintenance switch that calls Shutdown()
			// ends the viewer without showing MainWindow.
			DocViewerBase.Init();
		}
	}
}
