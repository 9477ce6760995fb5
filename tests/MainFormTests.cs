/*
 * Exercises the main window through xUnit facts, each building a fresh form inside a using block
 * so it is disposed after its checks. The facts cover the start-up state, creating models, the log
 * panel and log file, and the prompts raised when a model with unsaved changes is closed. Controls
 * and private handlers are reached by their designer names, so renaming one breaks these tests at
 * run time rather than at compile time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using DASY.UI;
using Xunit;

namespace DASY.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void StartOpensTheLibraryOneEmptyModelAndTheLogFile()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                // Nodes are expected sorted by key, each showing the key as text and holding the
                // block's Type in its Tag.
                TreeView library = Ui.Get<TreeView>(form, "blocksTreeView");
                Assert.Equal(
                    Global.StandartBlocks.OrderBy(b => b.Key).Select(b => b.Key + "=" + b.Value.Name),
                    library.Nodes.Cast<TreeNode>().Select(n => n.Text + "=" + ((Type)n.Tag).Name));
                Assert.Single(Ui.Get<TabControl>(form, "modelsTabControl").TabPages);
                Assert.True(form.GetActiveModel().Empty);
                // The log file is looked for by a relative path, so it is expected in the working
                // directory of the test run.
                Assert.True(File.Exists("DASY.log"));
            }
        }
    
        [Fact]
        public void NewOpensAModelWithAUniqueNameInItsOwnTab()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                Ui.Get<ToolStripMenuItem>(form, "newToolStripMenuItem").PerformClick();
                Ui.Get<ToolStripMenuItem>(form, "newToolStripMenuItem").PerformClick();
                TabControl tabs = Ui.Get<TabControl>(form, "modelsTabControl");
                // The start-up model is "Model", so two clicks yield "Model1" and "Model2"; the
                // trailing " *" marks each one as not yet saved.
                Assert.Equal(new[] { "Model *", "Model1 *", "Model2 *" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
                Assert.Equal("Model2", form.GetActiveModel().Name);
                Assert.Equal("DASY - Model2 *", form.Text);
            }
        }

        [Fact]
        public void LogEntriesAreShownInColourAndWrittenToTheLogFile()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                Assert.Equal(new[] { "Check: Value is odd." }, Ui.Answer(DialogResult.OK, () => Global.Warning("Check", "Value is odd.")));
                Global.Log("Plain entry");
                RichTextBox log = Ui.Get<RichTextBox>(form, "logRichTextBox");
                // The first seven characters cover "WARNING", whose colour is checked; the five
                // characters of "Plain" stand for the plain entry.
                log.Select(log.Text.IndexOf("WARNING: Value is odd."), 7);
                Assert.Equal(Color.Orange.ToArgb(), log.SelectionColor.ToArgb());
                log.Select(log.Text.IndexOf("Plain entry"), 5);
                Assert.Equal(Color.Black.ToArgb(), log.SelectionColor.ToArgb());
                // FileShare.ReadWrite lets the read succeed even if the log file is still held
                // open for writing while the form lives.
                using (var reader = new StreamReader(new FileStream("DASY.log", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    string text = reader.ReadToEnd();
                    Assert.Contains("] WARNING: Value is odd.", text);
                    Assert.Contains("] Plain entry", text);
                }
            }
        }

        [Fact]
        public void ClosingAModelWithUnsavedChangesAsksFirst()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                TabControl tabs = Ui.Get<TabControl>(form, "modelsTabControl");
                // Dropping a block marks the model as changed, which makes closing it ask first.
                Ui.Drop(Ui.ActiveView(form), "Splitter", 100, 100);
                ToolStripMenuItem close = Ui.Get<ToolStripMenuItem>(form, "closeToolStripMenuItem");

                Assert.Single(Ui.Answer(DialogResult.Cancel, close.PerformClick));
                Assert.Single(tabs.TabPages);

                // Yes with the save dialog cancelled keeps the model open.
                Ui.Modal(close.PerformClick, dialog => dialog.DialogResult = dialog.GetType().Name == "MessageBoxForm" ? DialogResult.Yes : DialogResult.Cancel);
                Assert.Single(tabs.TabPages);

                var closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
                // The closing handler is called directly, so the form stays open whatever the
                // answer; only the Cancel flag shows the outcome.
                Ui.Answer(DialogResult.Cancel, () => Ui.Call(form, "MainForm_FormClosing", form, closing));
                Assert.True(closing.Cancel);
                closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
                Ui.Answer(DialogResult.No, () => Ui.Call(form, "MainForm_FormClosing", form, closing));
                Assert.False(closing.Cancel);

                // No discards the changes, so the last tab goes, no model is active and the title
                // loses its model part.
                Ui.Answer(DialogResult.No, close.PerformClick);
                Assert.Empty(tabs.TabPages);
                Assert.Null(form.GetActiveModel());
                Assert.Equal("DASY", form.Text);

                // With no model open the model commands do nothing.
                Assert.Empty(Ui.Answer(DialogResult.OK, Ui.Get<ToolStripMenuItem>(form, "solveToolStripMenuItem").PerformClick));
            }
        }
    }
}
