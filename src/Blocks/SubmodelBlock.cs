/*
 * A block that wraps a nested model, whose ParentBlock points back to this block. The block's left
 * and right parameters are copies of the parameters in the model's input and output parameter
 * blocks. UpdateParameters keeps those copies in step with the model and builds one '-' expression
 * per copy, pairing the copy with its original. The model's block and connection expressions are
 * returned as this block's own, with the pairing expressions added to the connections. The block's
 * name is mirrored into the model.
 */
namespace DASY.Blocks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Linq;

    using DASY.Expressions;
    using DASY.Expressions.Operations;

    [Serializable]
    class SubmodelBlock : Block
    {
        public const int Padding = 50;

        const string DefaultText = "Sub";

        readonly List<Expression> connectionsExpressions = new List<Expression>();

        Model model;

        /// <summary>
        /// Model stays null until FromXml assigns it, so members that read Model need FromXml to
        /// run first.
        /// </summary>
        public SubmodelBlock()
            : this(null)
        {
        }

        public SubmodelBlock(Model model)
            : base("Submodel", string.Empty)
        {
            // With no model, the constructor stops here and the name is not copied.
            if (model == null)
            {
                return;
            }

            this.connectionsExpressions = new List<Expression>();
            this.Model = model;
            // The model takes the block's name here; from then on the Name setter keeps the two
            // matched.
            this.Model.Name = this.Name;
        }

        /// <summary>
        /// A new list is built from the model on each read, so editing the returned list does not
        /// change the model.
        /// </summary>
        public override List<Expression> BlocksExpressions => this.Model.GetBlocksExpressions().ToList();

        /// <summary>
        /// The model's own connection expressions, followed by the pairing expressions last built
        /// by UpdateParameters.
        /// </summary>
        public override IEnumerable<Expression> ConnectionsExpressions =>
            this.Model.GetConnectionsExpressions().Concat(this.connectionsExpressions).ToList();

        public Model Model
        {
            get => this.model;

            // Setting a model also points its ParentBlock back at this block.
            private set
            {
                this.model = value;
                if (this.model != null)
                {
                    this.model.ParentBlock = this;
                }
            }
        }

        public sealed override string Name
        {
            get => base.Name;

            // Renaming the block also renames the nested model, when there is one.
            set
            {
                base.Name = value;
                if (this.Model != null)
                {
                    this.Model.Name = value;
                }
            }
        }

        public override List<Parameter> Parameters
        {
            get
            {
                // The model's block parameters come first, then the left copies, then the right
                // copies.
                var result = new List<Parameter>(this.Model.GetBlocksParameters());
                result.AddRange(this.LeftParameters);
                result.AddRange(this.RightParameters);

                return result;
            }
        }

        public const string Type = "Submodel";

        protected override string BlockType => Type;

        /// <summary>
        /// The text is always "Sub"; assigned values are discarded.
        /// </summary>
        protected override string Text { get { return DefaultText; } set { } }

        public override void Edit()
        {
            Program.MainForm.ShowModel(this.Model);
        }

        public override XElement ToXml()
        {
            var xml = base.ToXml();
            // The model's XML is nested inside the block element; FromXml reads it back from the
            // child element named Model.
            xml.Add(this.Model.ToXml());
            return xml;
        }

        /// <summary>
        /// Copies are matched to originals by comparing each copy's CopiedFromParameter with an
        /// original's UID. Copies whose original is gone are removed, and originals without a copy
        /// get a new copy owned by this block. Existing copies are kept. For example, originals A
        /// and B with copies of A and C end up with copies of A and B.
        /// </summary>
        public void UpdateParameters()
        {
            // copy new input parameters
            var input = this.Model.Blocks.Where(b => b is InputParametersBlock).Cast<InputParametersBlock>().ToList();
            var leftParameters = new List<Parameter>();
            input.ForEach(b => leftParameters.AddRange(b.Parameters));

            // These queries are lazy: leftAdded is evaluated while the loop below adds copies, so
            // each check also sees copies added earlier in that loop.
            var oldOriginalLeftParameters = this.LeftParameters.Select(p => p.CopiedFromParameter);
            var newLeftParametersUIDs = leftParameters.Select(p => p.UID);
            var leftAdded = leftParameters.Where(p => !oldOriginalLeftParameters.Contains(p.UID));
            // Materialized with ToList so that removing from LeftParameters does not change the
            // sequence being looped over.
            var leftRemoved = this.LeftParameters.Where(p => !newLeftParametersUIDs.Contains(p.CopiedFromParameter)).ToList();

            foreach (var parameter in leftRemoved)
            {
                this.LeftParameters.Remove(parameter);
            }

            foreach (var parameter in leftAdded)
            {
                var newParameter = parameter.Copy();
                newParameter.Block = this;
                this.LeftParameters.Add(newParameter);
            }

            // copy new output parameters
            var output = this.Model.Blocks.Where(b => b is OutputParametersBlock).Cast<OutputParametersBlock>().ToList();
            var rightParameters = new List<Parameter>();
            output.ForEach(b => rightParameters.AddRange(b.Parameters));

            var oldRightOriginalParameters = this.RightParameters.Select(p => p.CopiedFromParameter);
            var newRightParametersUIDs = rightParameters.Select(p => p.UID);
            var rightAdded = rightParameters.Where(p => !oldRightOriginalParameters.Contains(p.UID));
            var rightRemoved = this.RightParameters.Where(p => !newRightParametersUIDs.Contains(p.CopiedFromParameter)).ToList();

            foreach (var parameter in rightRemoved)
            {
                this.RightParameters.Remove(parameter);
            }

            foreach (var parameter in rightAdded)
            {
                var newParameter = parameter.Copy();
                newParameter.Block = this;
                this.RightParameters.Add(newParameter);
            }

            // update expressions
            var originalParameters = leftParameters.Concat(rightParameters).ToDictionary(p => p.UID, p => p);
            // Rebuilt from scratch so that expressions for removed copies do not remain.
            this.connectionsExpressions.Clear();
            foreach (var parameter in this.LeftParameters.Concat(this.RightParameters))
            {
                this.connectionsExpressions.Add(
                    OperationsFactory.CreateOperation(
                        '-', new ParameterExpression(originalParameters[parameter.CopiedFromParameter]), new ParameterExpression(parameter)));
            }
        }

        protected override bool FromXml(XElement blockElement, IList<Parameter> parameters)
        {
            if (!base.FromXml(blockElement, parameters))
            {
                return false;
            }

            // The model is built from the "Model" child using the same parameter list passed to
            // this method; if that fails, loading the block fails.
            this.Model = Model.CreateFromXml(blockElement.Element("Model"), parameters);
            if (this.Model == null)
            {
                return false;
            }

            this.Model.Name = this.Name;
            // Clears the base class's own expression list; this block's BlocksExpressions are read
            // from the nested model instead.
            base.BlocksExpressions.Clear();
            this.UpdateParameters();
            return true;
        }

        /// <summary>
        /// Deserialization fills the field directly without running the Model setter, so the
        /// back-reference is set again here.
        /// </summary>
        [OnDeserialized]
        void AfterDeserialization(StreamingContext context)
        {
            if (this.model != null)
            {
                this.model.ParentBlock = this;
            }
        }
    }
}
