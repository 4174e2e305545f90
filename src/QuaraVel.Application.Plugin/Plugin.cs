/*
 * Runs when the CAD application loads the plugin. It warns if the DLL sits under a Program Files
 * folder, loads helper libraries from the plugin folder, builds the Ninject kernel and hands it to
 * Commands, and sets up logging from the saved preferences. It then extracts the main database,
 * migrates the user database and prints the product name and version to the command line. Any
 * exception in these steps is shown in an alert and logged as fatal instead of being rethrown, and
 * Terminate only flushes the log.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using QuaraVel.Application.UserInterface;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DataAccess;
using QuaraVel.Infrastructure.DataAccess.MainDbRepos;
using QuaraVel.Infrastructure.FileIO;
using QuaraVel.Resources;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Ninject;

namespace QuaraVel.Application.Plugin
{
	public class Plugin : IExtensionApplication
	{
		public void Initialize()
		{
			// Registering the code-pages provider makes Windows code-page encodings available to
			// Encoding.GetEncoding.
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

			// The wrong-folder check only shows a warning; loading continues either way.
			if (IsDllInWrongFolder())
				Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(Res_Strings.err_WrongFolder);

			try
			{
				// Libraries are loaded from the plugin's own folder before the kernel is built. A
				// listed file that is absent is skipped without error.
				LoadAssemblies();

				kernel = new StandardKernel(new Registrations());
				// Commands receives this same kernel through its static property.
				Commands.Kernel = kernel;

				var environment = kernel.Get<IRuntimeEnvironment>();
				var preferences = kernel.Get<IPreferencesRepository>().GetPreferences();
				// Logging is configured from the preferences before the database steps run.
				Logger.IsOn = preferences.LoggerIsOn;
				Logger.AppVersion = environment.AssemblyVersion;
				Logger.AppId = preferences.UserID;

				var mngr = kernel.Get<ZipFileManager>();
				mngr.ExtractDbFile();

				var provider = kernel.Get<UserDbProvider>();
				provider.MigrateUp();

				var commandLine = kernel.Get<ICommandLine>();
				commandLine.WriteText($"{environment.AssemblyProduct} v.{environment.AssemblyVersion} for {environment.CadName}");
			}
			catch (System.Exception e)
			{
				// The stack trace goes to the editor only when a document is open. If the kernel
				// was never created, for example because LoadAssemblies threw, cad_name falls back
				// to an empty string. The flush writes the fatal entry out straight away.
				Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(e.Message);
				Autodesk.AutoCAD.ApplicationServices.Core.Application
					.DocumentManager
					.MdiActiveDocument?
					.Editor.WriteMessage(Environment.NewLine + e.StackTrace);
				var logger = Logger.GetLogger();
				var ev = new NLog.LogEventInfo { Message = "Error" };
				ev.Properties.Add("os_version", Environment.OSVersion.ToString());
				ev.Properties.Add("cad_name", kernel?.Get<IRuntimeEnvironment>()?.CadName ?? string.Empty);
				ev.Properties.Add("ex_message", e.Message);
				ev.Properties.Add("stack_trace", e.StackTrace);
				logger.Fatal(ev);
				logger.Factory?.Flush();
			}
		}

		public void Terminate()
		{
			// Flushes pending log entries on unload; if Factory is null, nothing happens.
			var logger = Logger.GetLogger();
			logger.Factory?.Flush();
		}

		private static void LoadAssemblies()
		{
			string currentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string[] assemblies = new string[] { "DotNetProjects.Input.Toolkit.dll", "Newtonsoft.Json.dll", "Microsoft.Xaml.Behaviors.dll", "ControlzEx.dll", "MahApps.Metro.dll", "DiffPlex.dll", "NLog.dll" };
			foreach (var assembly in assemblies)
			{
				string assemblyPath = Path.Combine(currentDirectory, assembly);
				if (File.Exists(assemblyPath))
					_ = Assembly.LoadFrom(assemblyPath);
			}
		}

		private static bool IsDllInWrongFolder()
		{
			// Example: a DLL at C:\Program Files\Tool\plugin.dll lower-cases to c:\program
			// files\tool\plugin.dll, which starts with c:\program files, so the result is true. On
			// the usual layout that prefix also covers the x86 folder.
			string dllLocation = Assembly.GetExecutingAssembly().Location;

			string wrongLocationOne = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
			string wrongLocationTwo = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

			string dllLocationLowerCase = dllLocation.ToLower();
			string wrongLocationOneLowerCase = wrongLocationOne.ToLower();
			string wrongLocationTwoLowerCase = wrongLocationTwo.ToLower();

			// A system without these folders gives empty paths, which every location starts with.
			bool isDllInWrongFolder = wrongLocationOne != "" && dllLocationLowerCase.StartsWith(wrongLocationOneLowerCase) ||
									  wrongLocationTwo != "" && dllLocationLowerCase.StartsWith(wrongLocationTwoLowerCase);

			return isDllInWrongFolder;
		}

		private StandardKernel kernel;
	}
}
