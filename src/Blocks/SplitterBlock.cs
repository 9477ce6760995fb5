/*
 * Models a block that fans one input parameter out to a configurable number of output parameters,
 * each created as a copy of the input. OnConnect and OnDisconnect track the connection attached to
 * the input, and the displayed text is the name of the parameter at that connection's far end.
 * Edit resizes the output list through a dialog and detaches the connections of removed outputs.
 * ToXml and FromXml persist the input and the outputs as name and UID pairs, which are resolved
 * against a supplied parameter list on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DASY.Blocks
{
    [Serializable]
    internal sealed class SplitterBlock : Block
    {
        public const string Type = "Splitter";
        /// <summary>
        /// The connection whose begin or end is the input parameter, matched by reference; it is
        /// null while the input is unconnected.
        /// </summary>
        private Connection inputConnection;

        /// <summary>
        /// Builds one unnamed input with limits turned off and two outputs copied from it, so a new
        /// splitter starts with two outputs. Block is reassigned on each copy so that every
        /// parameter points at this splitter.
        /// </summary>
        public SplitterBlock() : base(Type, string.Empty)
        {
            LeftParameters.Add(new Parameter(string.Empty) { Block = this });
            LeftParameters[0].HasLimits = false;
            Parameter tmpParameter = LeftParameters[0].Copy();
            tmpParameter.Block = this;
            RightParameters.Add(tmpParameter);
            tmpParameter = LeftParameters[0].Copy();
            tmpParameter.Block = this;
            RightParameters.Add(tmpParameter);            
        }

        protected override string BlockType
        {
            get { return Type; }
        }

        /// <summary>
        /// With no input connection the text is empty; otherwise it is the name of the parameter at
        /// the other end of that connection. The setter discards assignments, so the text follows
        /// the connection only.
        /// </summary>
        protected override string Text
        {
            get
            {
                if (Parameter == null)
                {
                    return string.Empty;
                }
                return Parameter.Name;
            }
            set {}
        }

        private int NumberOfOutputs
        {
            get { return RightParameters.Count; }
        }

        /// <summary>
        /// If this block's input is the connection's begin parameter, the end parameter is
        /// returned; otherwise the begin parameter is returned. The comparison is by reference.
        /// </summary>
        private Parameter Parameter
        {
            get
            {
                if (inputConnection == null)
                {
                    return null;
                }
                return ReferenceEquals(inputConnection.BeginParameter, LeftParameters[0])
                    ? inputConnection.EndParameter : inputConnection.BeginParameter;
            }
        }

        /// <summary>
        /// A new count is applied only when the dialog is confirmed with a value different from the
        /// current count; otherwise the block and model stay untouched.
        /// </summary>
        public override void Edit()
        {
            UI.Blocks.SplitterBlockDialog dialog = new UI.Blocks.SplitterBlockDialog
                                                   {
                                                       NumberOfOutputs = NumberOfOutputs
                                                   };
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK
                && dialog.NumberOfOutputs != NumberOfOutputs)
            {                
                // Outputs are removed from the end of the list. For example, shrinking from 4 to 2
                // removes indexes 3 and then 2, so the first outputs keep their connections.
                while (RightParameters.Count > dialog.NumberOfOutputs)
                {
                    Parameter parameter = RightParameters.Last();
                    Connection connection
                        = Program.MainForm.GetActiveModel().GetConnection(parameter);
                    if (connection != null)
                    {
                        // The removed output's own end of the connection is cleared; the connection
                        // is dropped from the model only when its other end is also empty.
                        if (connection.BeginParameter == parameter)
                            connection.SetBegin(null, null);
                        else
                            connection.SetEnd(null, null);
                        if (connection.BeginParameter == null && connection.EndParameter == null)
                        {
                            Program.MainForm.GetActiveModel().Connections.Remove(connection);
                        }
                    }
                    RightParameters.Remove(parameter);
                }
                while (RightParameters.Count < dialog.NumberOfOutputs)
                {
                    // Added outputs are set up like the constructor's: copied from the input,
                    // owned here, with limits off.
                    Parameter parameter = LeftParameters[0].Copy();
                    parameter.Block = this;
                    parameter.HasLimits = false;
                    RightParameters.Add(parameter);
                }
                Program.MainForm.GetActiveModel().Modified = true;
                Program.MainForm.Refresh();
            }
            // Reached on every path, so the dialog is disposed whether it was confirmed or
            // cancelled.
            dialog.Dispose();
        }

        /// <summary>
        /// Only a connection that touches the input parameter at either end, compared by reference,
        /// is recorded. Output connections are ignored, and a later input connection replaces the
        /// earlier one.
        /// </summary>
        public override void OnConnect(Connection connection)
        {
            if (ReferenceEquals(connection.BeginParameter, LeftParameters[0])
                || ReferenceEquals(connection.EndParameter, LeftParameters[0]))
            {
                inputConnection = connection;
            }
        }

        /// <summary>
        /// The record is cleared only for the tracked input connection, so disconnecting an output
        /// leaves the text unchanged.
        /// </summary>
        public override void OnDisconnect(Connection connection)
        {
            if (ReferenceEquals(connection, inputConnection))
            {
                inputConnection = null;
            }
        }

        /// <summary>
        /// Adds an InputParameter element and an OutputParameters element to the base element; the
        /// Parameter children follow the order of RightParameters, which is how FromXml reads them
        /// back.
        /// </summary>
        public override XElement ToXml()
        {
            XElement parent = base.ToXml();
            XElement xmlOutput = new XElement("OutputParameters");
            RightParameters.ForEach(
                                    p =>
                                    xmlOutput.Add(
                                                  new XElement(
                                                               "Parameter",
                                                               new XAttribute("Name", p.Name),
                                                               new XAttribute("UID", p.UID))));
            parent.Add(new XElement(
                                    "InputParameter",
                                    new XAttribute("Name", LeftParameters[0].Name),
                                    new XAttribute("UID", LeftParameters[0].UID)));
            parent.Add(xmlOutput);
            return parent;
        }

        /// <summary>
        /// Returns false after reporting to the log and a message box as soon as base loading
        /// fails, or any parameter lacks a UID or has no match in parameters. At that point
        /// RightParameters may already hold the outputs read earlier.
        /// </summary>
        protected override bool FromXml(XElement blockElement, IList<Parameter> parameters)
        {
            if (!base.FromXml(blockElement, parameters))
            {
                return false;
            }
            XElement inputElement = blockElement.Element("InputParameter");
            // Without an InputParameter element, the input created by the constructor is kept.
            if (inputElement != null)
            {
                string name = Xml.GetString(inputElement.Attribute("Name"), string.Empty);
                string uid = Xml.GetString(inputElement.Attribute("UID"), string.Empty);
                if (string.IsNullOrEmpty(uid))
                {
                    Global.Error("XML error", string.Format("Input parameter \"{0}\" in SplitterBlock does not have UID.", name), true);
                    return false;
                }
                // UIDs match case-insensitively by upper-casing both sides, so a stored "ab12"
                // finds UID "AB12"; the first match wins.
                Parameter parameter = parameters.FirstOrDefault(p => p.UID.ToUpper().Equals(uid.ToUpper()));
                if (parameter == null)
                {
                    Global.Error("XML error", string.Format("Can not find following input parameter:\nName: {0}\nUID: {1}.", name, uid), true);
                    return false;
                }
                LeftParameters.Clear();
                LeftParameters.Add(parameter);
            }
            // Outputs are rebuilt in document order, and a missing OutputParameters element leaves
            // the block with no outputs.
            RightParameters.Clear();
            XElement outputs = blockElement.Element("OutputParameters");
            if (outputs != null)
            {
                foreach (XElement element in outputs.Elements("Parameter"))
                {
                    string name = Xml.GetString(element.Attribute("Name"), string.Empty);
                    string uid = Xml.GetString(element.Attribute("UID"), string.Empty);
                    if (string.IsNullOrEmpty(uid))
                    {
                        Global.Error("XML error", string.Format("Output parameter \"{0}\" in SplitterBlock does not have UID.", name), true);
                        return false;
                    }
                    Parameter parameter
                        = parameters.FirstOrDefault(p => p.UID.ToUpper().Equals(uid.ToUpper()));
                    if (parameter == null)
                    {
                        string message = string.Format(
                                                       "Can not find following output parameter:\nName: {0}\nUID: {1}.",
                                                       name,
                                                       uid);
                        Global.Error("XML error", message, true);
                        return false;
                    }
                    RightParameters.Add(parameter);
                }
            }
            BlocksExpressions.Clear();
            return true;
        }
    }
}
