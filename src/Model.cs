using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;

using DASY.Blocks;
using DASY.Expressions;
using DASY.Expressions.Operations;

namespace DASY
{
	/// <summary>Simulation model.</summary>
	[Serializable]
	internal class Model
	{
		/// <summary>File name filter for model files.</summary>
		private const string FileNameFilter = "DASY Model (*.DASYModel)|*.DASYModel";


		/// <summary>File name.</summary>
		private string fileName;

		/// <summary>Flag that shows if the model has been modified since last save.</summary>
		private bool modified = true;

		/// <summary>Model name.</summary>
		private string name;

		/// <summary>Parent block if the model is a submodel, otherwise <C>null</C>.</summary>
		[NonSerialized]
		private SubmodelBlock parentBlock;

		/// <summary>Model constructor.</summary>
		public Model()
		{
			// every model gets a unique identifier
			this.UID = Guid.NewGuid().ToString();
		}

		/// <summary>Determine if a model has any blocks.</summary>
		public bool Empty
		{
			get
			{
				// A model that has a file name never counts as empty, even when it has no blocks.
				return this.blocks.Count == 0 && this.connections.Count == 0 && String.IsNullOrEmpty(this.fileName);
			}
		}

		/// <summary>Determine if the model has been modified since last save.</summary>
		public bool Modified
		{
			get
			{
				// A submodel always reads as unmodified; its changes are saved with the root
				// model.
				return !this.IsSubmodel && this.modified;
			}
			set
			{
				if (this.IsSubmodel)
				{
					// sub-models can not be modified separately, so they must be always saved
					this.modified = false;

					// update parameter list in sub-model block
					this.ParentBlock.UpdateParameters();
				}
				else if (this.modified != value)
				{
					// update form caption only if the flag value actually changed
					this.modified = value;
					// The caption is refreshed only when the flag value changes.
					Program.MainForm.RefreshActiveModel();
				}
			}
		}

		/// <summary>Model name with an asterisk sign at the end if it was modified.</summary>
		public string ModifiedName
		{
			get { return this.Modified ? this.Name + " *" : this.Name; }
		}

		/// <summary>Model name.</summary>
		public string Name
		{
			// A submodel's name is built from its chain of parents, for example "Main\Sub\Inner".
			get { return this.IsSubmodel ? String.Format(@"{0}\{1}", this.ParentModel.Name, this.name) : this.name; }
			set { this.name = value; }
		}

		/// <summary>Determine whether modified or new model needs to be saved.</summary>
		public bool NeedToSave
		{
			get
			{
				// A new, unsaved model that has no blocks does not ask to be saved.
				return this.Modified && (this.blocks.Count > 0 || !String.IsNullOrEmpty(this.fileName));
			}
		}

		/// <summary>Collection containing all parameters sets for simulation runs.</summary>
		public List<ParametersValuesSet> ParameterSets
		{
			get { return this.parameterSets; }
		}

		/// <summary>Parent block that contains this submodel. <C>null</C> if this model is not a submodel.</summary>
		public SubmodelBlock ParentBlock
		{
			get { return this.parentBlock; }
			set { this.parentBlock = value; }
		}

		/// <summary>Collection of all submodels.</summary>
		public IEnumerable<Model> Submodels
		{
			get { return this.blocks.Where(b => b is SubmodelBlock).Cast<SubmodelBlock>().Select(b => b.Model); }
		}

		/// <summary>Model's universally unique identifier (string representation of a GUID).</summary>
		public string UID { get; private set; }

		/// <summary>Determine if this model is a submodel contained in some block.</summary>
		private bool IsSubmodel
		{
			get { return this.ParentBlock != null; }
		}

		/// <summary>Specified parent model (recursively through parent blocks).</summary>
		private Model ParentModel
		{
			get { return this.ParentBlock != null ? this.ParentBlock.ParentModel : null; }
		}

		#region Static methods

		/// <summary>Create a model from XML.</summary>
		/// <param name="modelElement">Xml Element containing the model data</param>
		/// <param name="parameters">List of parameters (can be <C>null</C>)</param>
		/// <returns>Model</returns>
		public static Model CreateFromXml(XElement modelElement, IList<Parameter> parameters)
		{
			if (modelElement == null)
				return null;

			var model = new Model();
			// An existing UID is kept so a loaded model keeps its identity; otherwise the
			// constructor's new GUID stays.
			var uid = Xml.GetString(modelElement.Attribute("UID"), null);
			if (uid == null)
			{
				Global.Warning("XML error", "Model has no unique identifier. New UID will be generated and saved on next model save.", true);
			}
			else
			{
				model.UID = uid;
			}

			if (parameters == null)
			{
				// A shared list lets a submodel's blocks use the parameters loaded at the outer
				// level.
				parameters = new List<Parameter>();
			}

			// load parameters in blocks (not connected)
			var xmlParameters = modelElement.Element("Parameters");
			if (xmlParameters != null)
			{
				foreach (var pe in xmlParameters.Elements("Parameter"))
				{
					var parameter = Parameter.CreateFromXml(pe);
					// Any element that fails to load aborts the whole load with null instead of
					// returning a partial model.
					if (parameter == null)
						return null;

					// check UID duplicities
					if (!parameters.Any(par => par.UID.ToUpper().Equals(parameter.UID.ToUpper())))
						parameters.Add(parameter);
				}
			}

			// load blocks
			var blocks = modelElement.Element("Blocks");
			if (blocks != null)
			{
				foreach (var be in blocks.Elements("Block"))
				{
					// Blocks must load before connections, because connections look up their ends
					// among these blocks.
					var block = Block.CreateFromXml(be, parameters);
					if (block == null)
						return null;

					block.ParentModel = model;
					model.blocks.Add(block);
				}
			}

			// load connections
			var connections = modelElement.Element("Connections");
			if (connections != null)
			{
				foreach (var ce in connections.Elements("Connection"))
				{
					var connection = Connection.CreateFromXml(ce, model.blocks, parameters);
					if (connection == null)
						return null;

					model.connections.Add(connection);
				}
			}

			// load parameters values sets
			var sets = modelElement.Element("ParametersValuesSets");
			if (sets != null)
			{
				foreach (XElement se in sets.Elements("Set"))
				{
					var set = ParametersValuesSet.CreateFromXml(se, parameters);
					if (set == null)
						return null;

					model.parameterSets.Add(set);
				}
			}

			return model;
		}

		/// <summary>Load model from file.</summary>
		public static void LoadFromFile()
		{
			string fileName = Global.OpenFileDialog("Open Model", Model.FileNameFilter, null);
			if (String.IsNullOrEmpty(fileName))
			{
				return;
			}

			var model = Model.CreateFromFile(fileName);
			if (model == null)
			{
				return;
			}

			Program.MainForm.ShowModel(model);

			Global.Log("Model loaded from file: " + fileName);
		}

		/// <summary>Create a new model from file.</summary>
		/// <param name="fileName">File name</param>
		/// <returns>Model</returns>
		private static Model CreateFromFile(string fileName)
		{
			var xDoc = Xml.LoadXml(fileName);
			if (xDoc == null)
				return null;

			var model = Model.CreateFromXml(xDoc.Element("Model"), null);
			if (model == null)
				return null;

			model.fileName = fileName;
			model.Name = System.IO.Path.GetFileNameWithoutExtension(fileName);
			// Set after the name and file name, because setting it changes the caption shown.
			model.Modified = false;

			return model;
		}

		#endregion

		[OnDeserialized]
		private void RestoreAfterDeserialization(StreamingContext context)
		{
			// Connections link their ends to blocks again, using the blocks already restored.
			this.connections.ForEach(c => c.RestoreAfterDeserialization(this.blocks));
		}

		/// <summary>Check model for structural errors.</summary>
		/// <returns><C>True</C> if model contains no structural errors, otherwise <C>false</C>.</returns>
		public bool Check()
		{
			ModelHelper mh = new ModelHelper(this);

			return mh.CheckModel();
		}

		/// <summary>Get all expressions from connections and blocks in the model.</summary>
		/// <returns>Collection of all expressions</returns>
		public IEnumerable<Expression> GetAllExpressions()
		{
			var expressions = new List<Expression>();
			expressions.AddRange(GetConnectionsExpressions());
			expressions.AddRange(GetBlocksExpressions());

			return expressions;
		}

		/// <summary>Get all parameters from model.</summary>
		/// <returns>Collection of all parameters in this model.</returns>
		public IEnumerable<Parameter> GetAllParameters()
		{
			var parameters = new List<Parameter>();

			foreach (var expression in this.GetAllExpressions())
			{
				parameters.AddRange(expression.GetParameters());
			}

			// distinct parameters only (a single parameter could be listed multiple times due to references)
			return parameters.Distinct();
		}

		/// <summary>Construct collection of all blocks expressions.</summary>
		/// <returns>Collection of all blocks expressions</returns>
		public IEnumerable<Expression> GetBlocksExpressions()
		{
			// create a copy of blocks expressions (clones), because we will work with their graph representation
			// the original expressions are needed by all connections
			var exps = new List<Expression>();
			foreach (var block in this.blocks.Where(b => !(b is SplitterBlock)))
			{
				// Clones are returned so later changes to them leave the block's own expressions
				// alone.
				exps.AddRange(block.BlocksExpressions.Select(e => e.Clone()));
			}

			return exps;
		}

		/// <summary>Get all parameters from model.</summary>
		/// <returns>Collection of all parameters in this model.</returns>
		public IEnumerable<Parameter> GetBlocksParameters()
		{
			var parameters = new List<Parameter>();

			foreach (var block in this.blocks.Where(b => !(b is SplitterBlock)))
			{
				parameters.AddRange(block.Parameters);
			}

			return parameters;
		}

		/// <summary>Find a connection with a specified parameter.</summary>
		/// <param name="parameter">Parameter</param>
		/// <returns>Connection</returns>
		public Connection GetConnection(Parameter parameter)
		{
			return this.connections.FirstOrDefault(connection => connection.EndParameter == parameter || connection.BeginParameter == parameter);
		}

		/// <summary>Construct collection of connections expressions, including splitter blocks expressions.</summary>
		/// <returns>Collection of connections expressions</returns>
		public List<Expression> GetConnectionsExpressions()
		{
			var expressions = new List<Expression>();

			// only complete connections
			var connections = this.connections.Where(c => c.BeginParameter != null && c.EndParameter != null).ToList();

			// connections from splitters
			foreach (var s in this.blocks.Where(b => b is SplitterBlock))
			{
				// Each splitter is taken to have a single left parameter; a splitter with nothing
				// connected there is skipped.
				var leftConnection = this.GetConnection(s.LeftParameters[0]);
				if (leftConnection == null)
				{
					continue;
				}

				// determine parameter in left connection that is connected to the splitter
				var left = leftConnection.BeginParameter == s.LeftParameters[0] ? leftConnection.EndParameter : leftConnection.BeginParameter;

				// remove left connection from list, because it will be internally handled with all right connections
				connections.Remove(leftConnection);

				foreach (var rp in s.RightParameters)
				{
					var rightConnection = this.GetConnection(rp);
					if (rightConnection == null)
					{
						continue;
					}

					connections.Remove(rightConnection);

					// determine parameter in right connection that is connected to the splitter
					var right = rightConnection.BeginParameter == rp ? rightConnection.EndParameter : rightConnection.BeginParameter;

					// Each right branch gives the equation left - right = 0, so every branch
					// equals the input.
					expressions.Add(OperationsFactory.CreateOperation('-', new ParameterExpression(left), new ParameterExpression(right)));
				}
			}

			// equations of other connections
			connections.ForEach(delegate(Connection c) { expressions.Add(OperationsFactory.CreateOperation('-', new ParameterExpression(c.BeginParameter), new ParameterExpression(c.EndParameter))); });

			// internal block connections
			this.blocks.ForEach(delegate(Block b) { expressions.AddRange(b.ConnectionsExpressions); });

			return expressions;
		}

		/// <summary>Save model into a file.</summary>
		/// <returns><C>True</C> if model was saved, otherwise <C>false</C>.</returns>
		public bool Save()
		{
			if (!this.IsSubmodel)
			{
				// save only the root model, submodels can not be saved separately
				if (String.IsNullOrEmpty(this.fileName))
				{
					// ask for the first time the model is being saved
					this.fileName = Global.SaveFileDialog("Save Model", Model.FileNameFilter, null);
					if (String.IsNullOrEmpty(this.fileName))
					{
						// user cancelled saving
						return false;
					}
				}

				// write model into file
				Xml.SaveXml(this.ToXml(), "DASY Model", this.fileName);

				Global.Log("Model saved to file: " + this.fileName);
			}

			// Also runs for submodels, where setting Modified refreshes the parent block's
			// parameters.
			this.Modified = false;
			return true;
		}

		/// <summary>Save model (or submodel) to a specified file.</summary>
		public void SaveAs()
		{
			var sModel = "Model";
			if (this.IsSubmodel)
				sModel = "Sub-" + sModel;

			var uid = this.UID;

			// create a new UID for the saved file, a submodel keeps its own UID afterwards
			// this then forces application to import submodel when it's loaded again
			this.UID = Guid.NewGuid().ToString();

			// save Xml to a file
			var fileName = Global.SaveFileDialog(String.Format("Save {0} As", sModel), Model.FileNameFilter, null);
			if (String.IsNullOrEmpty(fileName))
			{
				this.UID = uid;
				return;
			}

			Xml.SaveXml(this.ToXml(), "DASY Model", fileName);

			Global.Log(String.Format("{0} saved to file: {1}", sModel, fileName));

			if (this.IsSubmodel)
			{
				this.UID = uid;
				// The saved submodel is reopened as its own model, with the new UID from the file.
				Program.MainForm.ShowModel(Model.CreateFromFile(fileName));
			}
			else
			{
				this.fileName = fileName;
				this.name = Path.GetFileNameWithoutExtension(fileName);
				this.Modified = false;
				Program.MainForm.RefreshActiveModel();
			}
		}

		/// <summary>Serialize model into an Xml Element.</summary>
		/// <returns>Xml Element containing the model data</returns>
		public XElement ToXml()
		{
			var element = new XElement("Model", new XAttribute("UID", this.UID));

			var parameters = new List<Parameter>();
			// Only parameters owned by blocks are written. Loading reads them before blocks so
			// that blocks can resolve them.
			this.blocks.ForEach(delegate(Block b) { parameters.AddRange(b.Parameters); });
			var xmlParameters = new XElement("Parameters");
			parameters.ForEach(p => xmlParameters.Add(p.ToXml()));
			element.Add(xmlParameters);

			var xmlBlocks = new XElement("Blocks");
			this.blocks.ForEach(b => xmlBlocks.Add(b.ToXml()));
			element.Add(xmlBlocks);

			var xmlConnections = new XElement("Connections");
			this.connections.ForEach(c => xmlConnections.Add(c.ToXml()));
			element.Add(xmlConnections);

			var xmlSets = new XElement("ParametersValuesSets");
			this.parameterSets.ForEach(s => xmlSets.Add(s.ToXml()));
			element.Add(xmlSets);

			return element;
		}

		/// <summary>Collection of blocks.</summary>
		public List<Block> Blocks
		{
			get { return this.blocks; }
		}

		/// <summary>Collection of connections.</summary>
		public List<Connection> Connections
		{
			get { return this.connections; }
		}

		private readonly List<Block> blocks = new List<Block>();
		private readonly List<Connection> connections = new List<Connection>();
		private readonly List<ParametersValuesSet> parameterSets = new List<ParametersValuesSet>();
	}
}
