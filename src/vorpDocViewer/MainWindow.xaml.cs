/*
 * Shows a local HTML documentation page in the window's browser control once the window has
 * loaded.
 */
using System;
using System.Windows;
using System.IO;

namespace vorpDocViewer
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	internal partial class MainWindow : Window
	{
		public MainWindow()
		{
			WindowStartupLocation = WindowStartupLocation.CenterScreen;
			InitializeComponent();
		}

		public void NavigateLocal(string document)
		{
			// GetFullPath resolves the ..\ segments of the source-tree docs path before the file:
			// URI is built.
			browser1.Navigate(new Uri("file:" + Path.GetFullPath(DocViewerBase.Paths.DocumentationDir + document)));
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			string documentToOpen = "index.html";

			// init the commandline arguments
			string[] cmdLineArgs = System.Environment.GetCommandLineArgs();

			if (cmdLineArgs.Length > 0)
			{
				foreach (string str in cmdLineArgs)
				{
					// The first argument ending in .html or .htm, compared case-sensitively,
					// replaces index.html. The program's own path, first in the array, never
					// matches.
					if (str.EndsWith(".html") || str.EndsWith(".htm"))
					{
						documentToOpen = str;
						break;
					}
				}
			}

			NavigateLocal(documentToOpen);
		}
	}
}
