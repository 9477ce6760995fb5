using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

using DASY.Blocks;
using DASY.UI;
using DASY.UI.Blocks;
using DASY.UI.Controls;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DASY.Tests
{
    /// <summary>Drives the program's windows from a test: the main window, private members and modal windows.</summary>
    internal static class Ui
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        private static int modalLevel;

        /// <summary>A new main window, set as Program.MainForm and shown as Program.Main does.</summary>
        public static MainForm NewMainForm()
        {
            var form = new MainForm();
            typeof(Program).GetProperty("MainForm").SetValue(null, form);
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static ModelView ActiveView(MainForm form)
        {
            return Get<ModelView>(form, "ActiveModelView");
        }

        /// <summary>Drops a library block on the model view with its centre at (x, y).</summary>
        public static Block Drop(ModelView view, string library, int x, int y)
        {
            var data = new DataObject(new BlockDragDropData(DragDropType.BlockFromLibrary, Global.StandartBlocks[library]));
            Point point = view.PointToScreen(new Point(x, y));
            var args = new DragEventArgs(data, 0, point.X, point.Y, DragDropEffects.Copy, DragDropEffects.None);
            Call(view, "OnDragOver", args);
            Assert.Equal(DragDropEffects.Copy, args.Effect);
            Call(view, "OnDragDrop", args);
            return view.Model.Blocks.Last();
        }

        /// <summary>Drops a component and edits its relations; the named parameters go to the right list.</summary>
        public static ComponentBlock Component(ModelView view, int x, int y, string relations, params string[] right)
        {
            var block = (ComponentBlock)Drop(view, "Component", x, y);
            Modal(block.Edit, form =>
            {
                Get<TextBox>(form, "relationsTextBox").Lines = relations.Split('\n');
                Call(form, "ParseRelations");
                ListView left = Get<ListView>(form, "leftParametersListView");
                foreach (ListViewItem item in left.Items.Cast<ListViewItem>().Where(i => right.Contains(i.Text)).ToList())
                {
                    left.Items.Remove(item);
                    Get<ListView>(form, "rightParametersListView").Items.Add(item);
                }
                Call(form, "okButton_Click", null, EventArgs.Empty);
            });
            return block;
        }

        public static void Mouse(ModelView view, string handler, int x, int y, MouseButtons button = MouseButtons.Left, int clicks = 1)
        {
            Call(view, handler, new MouseEventArgs(button, clicks, x, y, 0));
        }

        /// <summary>Presses the left button at one point, moves to another and releases it there.</summary>
        public static void Drag(ModelView view, Point from, Point to)
        {
            Mouse(view, "OnMouseDown", from.X, from.Y);
            Mouse(view, "OnMouseMove", to.X, to.Y);
            Mouse(view, "OnMouseUp", to.X, to.Y);
        }

        /// <summary>Clicks the drawn point of a plot's data set with the given index, found by hit testing the chart.</summary>
        public static void ClickPoint(XYPlotForm plot, string dataSet, int index)
        {
            Chart chart = plot.Chart;
            for (int x = 0; x < chart.ClientSize.Width; x++)
            {
                for (int y = 0; y < chart.ClientSize.Height; y++)
                {
                    if (chart.HitTest(x, y, ChartElementType.DataPoint).Object is DataPoint point &&
                        Get<int>(point.Tag, "Index") == index && Get<XYPlotForm.DataSet>(point.Tag, "DataSet").Name == dataSet)
                    {
                        Call(plot, "chart_MouseClick", chart, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
                        return;
                    }
                }
            }
            throw new InvalidOperationException("The point is not drawn.");
        }

        public static T Get<T>(object target, string name)
        {
            MemberInfo member = Find(target, name);
            return (T)(member is FieldInfo field ? field.GetValue(target) : ((PropertyInfo)member).GetValue(target));
        }

        public static object Call(object target, string name, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            MethodInfo method = null;
            for (Type t = type; method == null && t != null; t = t.BaseType)
            {
                method = t.GetMethods(Members | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
            }
            try
            {
                return method.Invoke(target is Type ? null : target, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>Runs an action; every modal window it opens is handed to the handler, which closes it.</summary>
        public static void Modal(Action action, Action<Form> handler)
        {
            // Only the innermost running call handles the windows, so nested calls do not compete.
            int level = ++modalLevel;
            var handled = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            System.Runtime.ExceptionServices.ExceptionDispatchInfo failure = null;
            Action<Form> guarded = form =>
            {
                try
                {
                    handler(form);
                }
                catch (Exception e)
                {
                    failure = failure ?? System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e);
                    form.DialogResult = DialogResult.Cancel;
                }
            };
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, args) =>
            {
                if (level != modalLevel)
                {
                    return;
                }
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !handled.Contains(f)).ToList())
                {
                    handled.Add(form);
                    // Posted, so that a window the handler opens is handled in turn.
                    form.BeginInvoke(guarded, form);
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
                modalLevel--;
            }
            failure?.Throw();
        }

        /// <summary>
        /// Runs an action whose dialog of type T goes to the handler; message boxes are answered OK
        /// and their titles returned.
        /// </summary>
        public static List<string> Dialog<T>(Action action, Action<T> handler) where T : Form
        {
            var boxes = new List<string>();
            Modal(action, form =>
            {
                if (form is T dialog)
                {
                    handler(dialog);
                    return;
                }
                boxes.Add(form.Text);
                form.DialogResult = DialogResult.OK;
            });
            return boxes;
        }

        /// <summary>Runs an action, answers every message box it shows, and returns their titles and texts.</summary>
        public static List<string> Answer(DialogResult answer, Action action)
        {
            var boxes = new List<string>();
            Modal(action, form =>
            {
                boxes.Add(form.Text + ": " + Get<string>(form, "msgbox_text"));
                form.DialogResult = answer;
            });
            return boxes;
        }

        /// <summary>Handler that types a file name into a file dialog and accepts it.</summary>
        public static Action<Form> FileDialog(string fileName)
        {
            return form =>
            {
                IEnumerable<Control> controls = Descendants(form).ToList();
                controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                controls.OfType<Button>().First(b => b.Text.Contains("Save") || b.Text.Contains("Open")).PerformClick();
            };
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        private static MemberInfo Find(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MemberInfo member = (MemberInfo)t.GetField(name, Members | BindingFlags.DeclaredOnly) ?? t.GetProperty(name, Members | BindingFlags.DeclaredOnly);
                if (member != null)
                {
                    return member;
                }
            }
            throw new MissingMemberException(target.GetType().Name, name);
        }
    }
}
