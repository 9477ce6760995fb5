/*
 * Holds the solver settings as static properties backed by Settings.xml, a relative path resolved
 * against the current directory. The static constructor runs Load on first use; if Load fails, it
 * assigns defaults and writes them to the file through Save. A missing or unreadable file is
 * therefore replaced by one holding the defaults.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DASY
{
    static class Settings
    {
        #region Constructors

        static Settings()
        {
            // All three defaults overwrite anything Load assigned before it failed, so a partly
            // read file does not mix with the defaults.
            if (!Load())
            {
                MaxIterationsNumber = 100;
                NumericalDifferentiationStep = 0.00001;
                SolutionTolerance = 0.0000000001;
                Save();
            }
        }

        #endregion

        #region Public properties

        public static int MaxIterationsNumber { get; set; }

        public static double NumericalDifferentiationStep { get; set; }

        public static double SolutionTolerance { get; set; }

        #endregion

        #region Private constant fields

        /// <summary>
        /// Relative, so the file lives in whatever directory the process runs from, as
        /// Path.GetFullPath in the messages shows.
        /// </summary>
        private const string SettingsFile = "Settings.xml";

        #endregion

        #region Public methods

        /// <summary>
        /// Сохранение настроек программы
        /// </summary>
        public static void Save()
        {
            var settings =
                new XElement("Settings",
                    new XElement("Solver",
                        new XElement("MaxIterationsNumber", MaxIterationsNumber),
                        new XElement("NumericalDifferentiationStep", NumericalDifferentiationStep),
                        new XElement("SolutionTolerance", SolutionTolerance)));

            // Failure to write is only reported; the in-memory values stay as set.
            if (!Xml.SaveXml(settings, null, SettingsFile))
                Global.Error("Settings",
                    String.Format("Can not save settings to file: \n{0}", Path.GetFullPath(SettingsFile)), true);
            else Global.Log(String.Format("Settings saved to file: {0}", Path.GetFullPath(SettingsFile)));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Загрузка настроек программы
        /// </summary>
        private static bool Load()
        {
            // A missing file returns false without an error message, which leads the static
            // constructor to create it.
            if (!File.Exists(SettingsFile))
            {
                Global.Log("Settings file does not exist.");
                return false;
            }
            try
            {
                var settings = Xml.LoadXml(SettingsFile);

                // Each read passes the current property value as its default, and because Load
                // runs before the static constructor assigns anything, those values are still 0
                // here.
                MaxIterationsNumber = Xml.GetInt(settings.Descendants("MaxIterationsNumber").FirstOrDefault(), MaxIterationsNumber);
                NumericalDifferentiationStep = Xml.GetDouble(settings.Descendants("NumericalDifferentiationStep").FirstOrDefault(), NumericalDifferentiationStep);
                SolutionTolerance = Xml.GetDouble(settings.Descendants("SolutionTolerance").FirstOrDefault(), SolutionTolerance);
            }
            catch (Exception ex)
            {
                var error = String.Format("Error while reading settings file: \n{0}\n\n{1}", Path.GetFullPath(SettingsFile), ex.Message);
                Global.Error("Settings", error, true);
                // Any exception while reading, including a malformed file, is shown to the user
                // and reported as a failed load.
                return false;
            }

            return true;
        }

        #endregion
    }
}
