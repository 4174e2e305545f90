/*
 * Holds the CAD name, the assembly metadata, and the file names and paths the plugin uses. Most
 * file paths join a fixed name to ResourcesFolder; only the main database path uses MainDbFolder.
 * The assembly values are read by reflection on every access rather than cached, and the download
 * location can be changed at run time through its setter.
 */
using QuaraVel.Core.Entities;
using System;
using System.IO;
using System.Reflection;

namespace QuaraVel.Application.Plugin
{
	public class PluginEnvironment : IRuntimeEnvironment
	{
		/// <summary>
		/// A null or empty resources folder throws ArgumentNullException in both cases. cadName and
		/// mainDbFolder are not checked, so a null mainDbFolder fails only later, when
		/// MainDbFilePath calls Path.Combine.
		/// </summary>
		public PluginEnvironment(string cadName, string resourcesFolder, string mainDbFolder)
		{
			if (string.IsNullOrEmpty(resourcesFolder))
				throw new ArgumentNullException(nameof(resourcesFolder));

			CadName = cadName;
			ResourcesFolder = resourcesFolder;
			MainDbFolder = mainDbFolder;
		}

		public string CadName { get; }
		public string AssemblyVersion =>
			Assembly.GetExecutingAssembly().GetName().Version.ToString();

		public string AssemblyDescription =>
			GetCustomAttribute<AssemblyDescriptionAttribute>(x => x.Description);

		public string AssemblyProduct =>
			GetCustomAttribute<AssemblyProductAttribute>(x => x.Product);

		public string AssemblyCopyright =>
			GetCustomAttribute<AssemblyCopyrightAttribute>(x => x.Copyright);

		public string AssemblyCompany =>
			GetCustomAttribute<AssemblyCompanyAttribute>(x => x.Company);

		public string ResourcesFolder { get; }

		public string MainDbFolder { get; }

		/// <summary>
		/// MainDbFileName and MainZipDbFileName are the same name; the two files differ only by
		/// folder, MainDbFolder versus ResourcesFolder.
		/// </summary>
		public string MainDbFileName => "maindatabase";
		public string MainDbFilePath => Path.Combine(MainDbFolder, MainDbFileName);

		public string MainZipDbFileName => "maindatabase";
		public string MainZipDbFilePath => Path.Combine(ResourcesFolder, MainZipDbFileName);

		public string MainZipDbFilePathWeb
		{
			get { return mainZipDbFilePathWeb; }
			set { mainZipDbFilePathWeb = value; }
		}

		public string DefaultUserDbFileName => "userdatabase.db";
		public string DefaultUserDbFilePath => Path.Combine(ResourcesFolder, DefaultUserDbFileName);

		public string DefaultBlocksFileName => "blocks.dwg";
		public string DefaultBlocksFilePath => Path.Combine(ResourcesFolder, DefaultBlocksFileName);

		public string ConfigurationFileName => "settings.xml";
		public string ConfigurationFilePath => Path.Combine(ResourcesFolder, ConfigurationFileName);

		public string ServerFileName => "database.zip";

		public string AutomaticPlacementFileName => "automaticPlacement.xml";
		public string AutomaticPlacementFilePath => Path.Combine(ResourcesFolder, AutomaticPlacementFileName);

		public string CrossingFileName => "crossing.xml";
		public string CrossingFilePath => Path.Combine(ResourcesFolder, CrossingFileName);

		/// <summary>
		/// Returns the chosen property of the first attribute of type T on this assembly, or an
		/// empty string when the assembly has no such attribute.
		/// </summary>
		private string GetCustomAttribute<T>(Func<T, string> func)
		{
			var customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(T), inherit: false);

			if (customAttributes.Length > 0)
				return func((T)customAttributes[0]);

			return string.Empty;
		}

		private string mainZipDbFilePathWeb = @"http://downloads.example/files/db/maindatabase";
	}
}
