using System;
using System.Linq;
using System.Windows.Forms;

using DASY.Blocks;
using DASY.Optimization;
using DASY.UI;
using DASY.UI.Controls;
using DASY.UI.Optimization;
using Xunit;

namespace DASY.Tests
{
    public class OptimizationTests
    {
        [Fact]
        public void AnObjectiveSetToMinInItsCellIsMinimizedAndMaxIsMaximized()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                Ui.Component(Ui.ActiveView(form), 100, 100, "y = 2*x + 1", "y");
                Ui.Dialog<OptimizationForm>(Ui.Get<ToolStripMenuItem>(form, "optimizeToolStripMenuItem").PerformClick, dialog =>
                {
                    ListViewItem y = Ui.Get<ListView>(dialog, "parametersListView").Items.Cast<ListViewItem>().Single(i => i.Text == "y");
                    var drop = new DragEventArgs(new DataObject(y), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move);
                    Ui.Dialog<OptimizationObjectiveDialog>(
                        () => Ui.Call(dialog, "optimizationObjectivesListView_DragDrop", null, drop),
                        objective => objective.DialogResult = DialogResult.No);
                    ListViewItem item = Ui.Get<ListView>(dialog, "optimizationObjectivesListView").Items[0];
                    var objective = (OptimizationObjective)item.Tag;
                    Assert.Equal(-1, objective.MinMax);

                    Ui.Call(dialog, "optimizationObjectivesListView_AfterFieldEdit", null, new AfterFieldEditEventArgs(item, 1, MyListView.FieldType.ComboBox, null, "Max", "Min"));
                    Assert.Equal(1, objective.MinMax);
                    Ui.Call(dialog, "optimizationObjectivesListView_AfterFieldEdit", null, new AfterFieldEditEventArgs(item, 1, MyListView.FieldType.ComboBox, null, "Min", "Max"));
                    Assert.Equal(-1, objective.MinMax);
                    dialog.DialogResult = DialogResult.Cancel;
                });
            }
        }
    }
}
