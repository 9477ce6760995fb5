/*
 * Gathers application-wide helpers: name validation, message boxes, logging, file dialogs,
 * unique-name generation, a registry mapping block type names to classes, and deep copying through
 * binary serialization. The static constructor fills the block registries and opens the log writer
 * before any member runs. Log, Error and Warning format a timestamped entry, add it to the main
 * form's log and write it through that shared writer; CloseLogFile flushes and closes the writer,
 * so no logging should follow it. Logging also requires Program.MainForm to exist.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace DASY
{
    internal static class Global
    {
        /// <summary>
        /// Values whose magnitude is below this count as zero.
        /// </summary>
        public const double ZeroAccuracy = 1e-10;

        private const string LogFileName = "DASY.log";

        /// <summary>
        /// Block types offered as standard blocks; BlockTypes holds these plus Submodel and is the
        /// table GetBlockType looks up.
        /// </summary>
        public static readonly Dictionary<string, Type> StandartBlocks;
        private static readonly Dictionary<string, Type> BlockTypes;

        /// <summary>
        /// A single writer shared by every log call; WriteToLogFile serializes access to it with a
        /// lock.
        /// </summary>
        private static readonly TextWriter TextWriter;

        static Global()
        {
            StandartBlocks = new Dictionary<string, Type>();
            StandartBlocks.Add(Blocks.SplitterBlock.Type, typeof(Blocks.SplitterBlock));
            StandartBlocks.Add("Input Parameters", typeof(Blocks.InputParametersBlock));
            StandartBlocks.Add("Output Parameters", typeof(Blocks.OutputParametersBlock));
            StandartBlocks.Add("Component", typeof(Blocks.ComponentBlock));

            BlockTypes = new Dictionary<string, Type>();
            foreach (KeyValuePair<string, Type> standartBlock in StandartBlocks)
            {
                BlockTypes.Add(standartBlock.Key, standartBlock.Value);
            }
            BlockTypes.Add("Submodel", typeof(Blocks.SubmodelBlock));

            // Opening with append set to false overwrites any existing log file each time the type
            // is initialized.
            TextWriter = new StreamWriter(LogFileName, false);
        }

        public static bool CheckBlockName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                Error("Empty block name", "Block name can not be empty.", false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A valid name is non-blank, starts with a letter and contains only letters, digits and
        /// underscores. For example, "f_1" passes, "1f" fails the first-letter check and "f-1"
        /// fails the character check. When silent is set, a failure returns false without a message
        /// box.
        /// </summary>
        public static bool CheckFunctionName(string name, bool silent)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                if (!silent)
                {
                    Error("Empty function name", "Function name can not be empty.", false);
                }
                return false;
            }
            if (!(char.IsLetter(name[0])))
            {
                if (!silent)
                {
                    Error(
                          "Wrong function name",
                          "Function name must begin with a letter.",
                          false);
                }
                return false;
            }
            if (name.Any(c => !(char.IsLetterOrDigit(c) || c.Equals('_'))))
            {
                if (!silent)
                {
                    Error(
                          "Wrong function name",
                          "Function name must contain only letters, digits and underscore signs.",
                          false);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Applies the same rules as CheckFunctionName to parameter names, with messages worded for
        /// parameters.
        /// </summary>
        public static bool CheckParameterName(string name, bool silent)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                if (!silent)
                {
                    Error("Empty parameter name", "Parameter name can not be empty.", false);
                }
                return false;
            }
            if (!(char.IsLetter(name[0])))
            {
                if (!silent)
                {
                    Error(
                          "Wrong parameter name",
                          "Parameter name must begin with a letter.",
                          false);
                }
                return false;
            }
            if (name.Any(c => !(char.IsLetterOrDigit(c) || c.Equals('_'))))
            {
                if (!silent)
                {
                    Error(
                          "Wrong parameter name",
                          "Parameter name must contain only letters, digits and underscore signs.",
                          false);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike function and parameter names, a set name may start with any allowed character and
        /// may contain spaces, so "Set 2" and "2 set" both pass.
        /// </summary>
        public static bool CheckParametersSetName(string name, bool silent)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                if (!silent)
                {
                    Error(
                          "Empty parameters set name",
                          "Parameters set name can not be empty.",
                          false);
                }
                return false;
            }
            if (name.Any(c => !(char.IsLetterOrDigit(c) || c.Equals('_') || c.Equals(' '))))
            {
                if (!silent)
                {
                    Error(
                          "Wrong parameters set name",
                          "Parameters set name must contain only letters, digits, underscore signs and spaces.",
                          false);
                }
                return false;
            }
            return true;
        }

        public static void CloseLogFile()
        {
            TextWriter.Flush();
            TextWriter.Close();
        }

        /// <summary>
        /// Copies an object graph by serializing it into memory and deserializing it from the start
        /// of the stream. Every type reachable from source must be marked serializable, as blocks
        /// and expressions are.
        /// </summary>
        public static T DeepCopy<T>(this T source)
          {
              //A memory stream is used to hold the serialized element
            var memoryStream = new MemoryStream();
              var binaryFormatter = new BinaryFormatter();

              //Here is where the object is serialized into the memory stream
              binaryFormatter.Serialize(memoryStream, source);

              //We return back to the start of the stream
              memoryStream.Position = 0;

              //The deserialized stream is returned.
              return (T)binaryFormatter.Deserialize(memoryStream);
          }

        /// <summary>
        /// Test-serializes obj into a discarded memory stream; on any exception it shows the
        /// exception text in a message box and returns false.
        /// </summary>
        public static bool IsSerializable(object obj)
        {
            var memoryStream = new MemoryStream();
            var binaryFormatter = new BinaryFormatter();

            try
            {
                //Here is where the object is serialized into the memory stream
                binaryFormatter.Serialize(memoryStream, obj);
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("Your object cannot be serialized. The reason is: " + e);
                return false;
            }
        }

        /// <summary>
        /// The message box is always shown. writeToLog only decides whether the entry, prefixed
        /// with "ERROR: ", also goes to the main form log in red and to the log file.
        /// </summary>
        public static void Error(string title, string text, bool writeToLog = true)
        {
            string entry = PrepareEntry(string.Format("ERROR: {0}", text));
            if (writeToLog)
            {
                Program.MainForm.AddLogEntry(entry, Color.Red);
                WriteToLogFile(entry);
            }
            MessageBox.Show(text, title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Values within ZeroAccuracy of zero print as "0". Other values use five significant
        /// digits, so 3.14159265 gives "3.1416" and 123456.7 gives "1.2346E+05".
        /// </summary>
        public static string FormatNumber(double value)
        {
            return Math.Abs(value) < ZeroAccuracy ? "0" : value.ToString("G5");
        }

        /// <summary>
        /// Returns null for a name that is not in BlockTypes. The lookup is case-sensitive, so
        /// "splitter" does not find the Splitter block.
        /// </summary>
        public static Type GetBlockType(string type)
        {
            Type result;
            return BlockTypes.TryGetValue(type, out result) ? result : null;
        }

        /// <summary>
        /// Comparison ignores case. The prefix is returned when it is free; otherwise numbers from
        /// 1 are appended until a free name appears. For example, prefix "Block" with existing
        /// "block" and "BLOCK1" yields "Block2".
        /// </summary>
        public static string GetUniqueName(string prefix, IList<string> existingNames)
        {
            if (!existingNames.Select(n => n.ToUpper()).Contains(prefix.ToUpper()))
            {
                return prefix;
            }
            string name = null;
            int i = 1;
            // name starts as null so that the loop body runs at least once before the first
            // collision test.
            while ((name == null) || existingNames.Select(n => n.ToUpper()).Contains(name.ToUpper()))
            {
                name = string.Format("{0}{1}", prefix, i++);
            }
            return name;
        }

        public static void Information(string title, string text)
        {
            MessageBox.Show(text, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        public static void Log(string text)
        {
            string entry = PrepareEntry(text);
            Program.MainForm.AddLogEntry(entry, Color.Black);
            WriteToLogFile(entry);
        }

        /// <summary>
        /// Returns the chosen path, or null when the dialog is not confirmed, disposing the dialog
        /// on both paths. An empty initialDirectory leaves the dialog's default folder.
        /// </summary>
        public static string OpenFileDialog(string title, string filter, string initialDirectory)
        {
            var dialog = new OpenFileDialog { Title = title, Filter = filter };
            if (!(string.IsNullOrEmpty(initialDirectory)))
            {
                dialog.InitialDirectory = initialDirectory;
            }
            DialogResult result = dialog.ShowDialog();
            if (result != DialogResult.OK)
            {
                dialog.Dispose();
                return null;
            }
            string filePath = dialog.FileName;
            dialog.Dispose();
            return filePath;
        }

        /// <summary>
        /// Same contract as OpenFileDialog, for choosing a file to save.
        /// </summary>
        public static string SaveFileDialog(string title, string filter, string initialDirectory)
        {
            var dialog = new SaveFileDialog { Title = title, Filter = filter };
            if (!(string.IsNullOrEmpty(initialDirectory)))
            {
                dialog.InitialDirectory = initialDirectory;
            }
            DialogResult result = dialog.ShowDialog();
            if (result != DialogResult.OK)
            {
                dialog.Dispose();
                return null;
            }
            string filePath = dialog.FileName;
            dialog.Dispose();
            return filePath;
        }

        /// <summary>
        /// Mirrors Error, with a "WARNING: " prefix, an orange log colour and an exclamation icon.
        /// </summary>
        public static void Warning(string title, string text, bool writeToLog = true)
        {
            string entry = PrepareEntry(string.Format("WARNING: {0}", text));
            if (writeToLog)
            {
                Program.MainForm.AddLogEntry(entry, Color.Orange);
                WriteToLogFile(entry);
            }
            MessageBox.Show(text, title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        public static DialogResult YesNoCancelQuestion(string title, string text)
        {
            return MessageBox.Show(text, title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }

        public static bool YesNoQuestion(string title, string text)
        {
            return MessageBox.Show(text, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>
        /// Prefixes the local time and turns line breaks into spaces so that each entry stays on
        /// one line in both the form log and the file. For example, "a\nb" becomes "[...] a b".
        /// </summary>
        private static string PrepareEntry(string text)
        {
            DateTime dateTime = DateTime.Now;
            string entry = string.Format(
                                         "[{0:dd-MM-yyyy H:mm:ss}] {1}",
                                         dateTime,
                                         text.Replace("\r\n", " ").Replace('\n', ' '));
            return entry;
        }

        private static void WriteToLogFile(string text)
        {
            lock (LogFileName)
            {
                try
                {
                    TextWriter.WriteLine(text);
                    // Flushing after every line keeps the file current even if the process ends
                    // without CloseLogFile.
                    TextWriter.Flush();
                }
                catch (Exception exception)
                {
                    MessageBox.Show(string.Format("Can not write to log file: {0}\n{1}", LogFileName, exception.Message), "Log error",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

    }
}
