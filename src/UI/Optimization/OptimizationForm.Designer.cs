namespace DASY.UI.Optimization
{
  partial class OptimizationForm
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose( bool disposing )
    {
      if( disposing && ( components != null ) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.Windows.Forms.ListViewGroup independentGroup = new System.Windows.Forms.ListViewGroup( "Independent", System.Windows.Forms.HorizontalAlignment.Left );
      System.Windows.Forms.ListViewGroup dependentGroup = new System.Windows.Forms.ListViewGroup( "Dependent", System.Windows.Forms.HorizontalAlignment.Left );
      this.optimizationObjectivesLabel = new System.Windows.Forms.Label();
      this.variablesLabel = new System.Windows.Forms.Label();
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.optimizationObjectivesListView = new DASY.UI.Controls.MyListView();
      this.nameColumnHeader = new System.Windows.Forms.ColumnHeader();
      this.minMaxColumnHeader = new System.Windows.Forms.ColumnHeader();
      this.goalsContextMenuStrip = new System.Windows.Forms.ContextMenuStrip( this.components );
      this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.parametersListView = new DASY.UI.Controls.MyListView();
      this.parameterColumnHeader = new System.Windows.Forms.ColumnHeader();
      this.blockColumnHeader = new System.Windows.Forms.ColumnHeader();
      this.cancelButton = new System.Windows.Forms.Button();
      this.startButton = new System.Windows.Forms.Button();
      this.optionsLabel = new System.Windows.Forms.Label();
      this.splitContainer2 = new System.Windows.Forms.SplitContainer();
      this.optionsListView = new DASY.UI.Controls.MyListView();
      this.optionColumnHeader = new System.Windows.Forms.ColumnHeader();
      this.valueColumnHeader = new System.Windows.Forms.ColumnHeader();
      this.noteLabel = new System.Windows.Forms.Label();
      ( (System.ComponentModel.ISupportInitialize)( this.splitContainer1 ) ).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.goalsContextMenuStrip.SuspendLayout();
      ( (System.ComponentModel.ISupportInitialize)( this.splitContainer2 ) ).BeginInit();
      this.splitContainer2.Panel1.SuspendLayout();
      this.splitContainer2.Panel2.SuspendLayout();
      this.splitContainer2.SuspendLayout();
      this.SuspendLayout();
      // 
      // optimizationObjectivesLabel
      // 
      this.optimizationObjectivesLabel.AutoSize = true;
      this.optimizationObjectivesLabel.Location = new System.Drawing.Point( 3, 0 );
      this.optimizationObjectivesLabel.Name = "optimizationObjectivesLabel";
      this.optimizationObjectivesLabel.Size = new System.Drawing.Size( 118, 13 );
      this.optimizationObjectivesLabel.TabIndex = 1;
      this.optimizationObjectivesLabel.Text = "Optimization objectives:";
      // 
      // variablesLabel
      // 
      this.variablesLabel.AutoSize = true;
      this.variablesLabel.Location = new System.Drawing.Point( 3, 0 );
      this.variablesLabel.Name = "variablesLabel";
      this.variablesLabel.Size = new System.Drawing.Size( 53, 13 );
      this.variablesLabel.TabIndex = 2;
      this.variablesLabel.Text = "Variables:";
      // 
      // splitContainer1
      // 
      this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
      this.splitContainer1.Location = new System.Drawing.Point( 0, 0 );
      this.splitContainer1.Margin = new System.Windows.Forms.Padding( 0, 0, 0, 5 );
      this.splitContainer1.Name = "splitContainer1";
      // 
      // splitContainer1.Panel1
      // 
      this.splitContainer1.Panel1.Controls.Add( this.optimizationObjectivesLabel );
      this.splitContainer1.Panel1.Controls.Add( this.optimizationObjectivesListView );
      // 
      // splitContainer1.Panel2
      // 
      this.splitContainer1.Panel2.Controls.Add( this.variablesLabel );
      this.splitContainer1.Panel2.Controls.Add( this.parametersListView );
      this.splitContainer1.Size = new System.Drawing.Size( 618, 268 );
      this.splitContainer1.SplitterDistance = 205;
      this.splitContainer1.TabIndex = 4;
      // 
      // optimizationObjectivesListView
      // 
      this.optimizationObjectivesListView.AllowDrop = true;
      this.optimizationObjectivesListView.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                  | System.Windows.Forms.AnchorStyles.Left )
                  | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.optimizationObjectivesListView.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.nameColumnHeader,
            this.minMaxColumnHeader} );
      this.optimizationObjectivesListView.ContextMenuStrip = this.goalsContextMenuStrip;
      this.optimizationObjectivesListView.EditInPlace = false;
      this.optimizationObjectivesListView.FullRowSelect = true;
      this.optimizationObjectivesListView.Location = new System.Drawing.Point( 0, 16 );
      this.optimizationObjectivesListView.Margin = new System.Windows.Forms.Padding( 3, 3, 0, 3 );
      this.optimizationObjectivesListView.MultiSelect = false;
      this.optimizationObjectivesListView.Name = "optimizationObjectivesListView";
      this.optimizationObjectivesListView.Size = new System.Drawing.Size( 205, 252 );
      this.optimizationObjectivesListView.SortByColumn = 0;
      this.optimizationObjectivesListView.Sorted = true;
      this.optimizationObjectivesListView.TabIndex = 0;
      this.optimizationObjectivesListView.UseCompatibleStateImageBehavior = false;
      this.optimizationObjectivesListView.View = System.Windows.Forms.View.Details;
      this.optimizationObjectivesListView.AfterFieldEdit += new DASY.UI.Controls.MyListView.AfterFieldEditEventHandler( this.optimizationObjectivesListView_AfterFieldEdit );
      this.optimizationObjectivesListView.BeforeFieldEdit += new DASY.UI.Controls.MyListView.BeforeFieldEditEventHandler( this.optimizationObjectivesListView_BeforeFieldEdit );
      this.optimizationObjectivesListView.DragDrop += new System.Windows.Forms.DragEventHandler( this.optimizationObjectivesListView_DragDrop );
      this.optimizationObjectivesListView.DragOver += new System.Windows.Forms.DragEventHandler( this.optimizationObjectivesListView_DragOver );
      this.optimizationObjectivesListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler( this.optimizationObjectivesListView_MouseDoubleClick );
      // 
      // nameColumnHeader
      // 
      this.nameColumnHeader.Text = "Name";
      this.nameColumnHeader.Width = 120;
      // 
      // minMaxColumnHeader
      // 
      this.minMaxColumnHeader.Text = "Min/Max";
      // 
      // goalsContextMenuStrip
      // 
      this.goalsContextMenuStrip.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.editToolStripMenuItem,
            this.deleteToolStripMenuItem} );
      this.goalsContextMenuStrip.Name = "goalsContextMenuStrip";
      this.goalsContextMenuStrip.Size = new System.Drawing.Size( 108, 48 );
      // 
      // editToolStripMenuItem
      // 
      this.editToolStripMenuItem.Name = "editToolStripMenuItem";
      this.editToolStripMenuItem.Size = new System.Drawing.Size( 107, 22 );
      this.editToolStripMenuItem.Text = "Edit";
      this.editToolStripMenuItem.Click += new System.EventHandler( this.editToolStripMenuItem_Click );
      // 
      // deleteToolStripMenuItem
      // 
      this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
      this.deleteToolStripMenuItem.Size = new System.Drawing.Size( 107, 22 );
      this.deleteToolStripMenuItem.Text = "Delete";
      this.deleteToolStripMenuItem.Click += new System.EventHandler( this.deleteToolStripMenuItem_Click );
      // 
      // parametersListView
      // 
      this.parametersListView.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                  | System.Windows.Forms.AnchorStyles.Left )
                  | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.parametersListView.CheckBoxes = true;
      this.parametersListView.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.parameterColumnHeader,
            this.blockColumnHeader} );
      this.parametersListView.EditInPlace = false;
      this.parametersListView.FullRowSelect = true;
      independentGroup.Header = "Independent";
      independentGroup.Name = "independentListViewGroup";
      dependentGroup.Header = "Dependent";
      dependentGroup.Name = "dependentListViewGroup";
      this.parametersListView.Groups.AddRange( new System.Windows.Forms.ListViewGroup[] {
            independentGroup,
            dependentGroup} );
      this.parametersListView.Location = new System.Drawing.Point( 0, 16 );
      this.parametersListView.Margin = new System.Windows.Forms.Padding( 0, 3, 3, 3 );
      this.parametersListView.MultiSelect = false;
      this.parametersListView.Name = "parametersListView";
      this.parametersListView.Size = new System.Drawing.Size( 409, 252 );
      this.parametersListView.SortByColumn = 0;
      this.parametersListView.Sorted = true;
      this.parametersListView.TabIndex = 3;
      this.parametersListView.UseCompatibleStateImageBehavior = false;
      this.parametersListView.View = System.Windows.Forms.View.Details;
      this.parametersListView.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler( this.parametersListView_ColumnWidthChanged );
      this.parametersListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler( this.parametersListView_ItemCheck );
      this.parametersListView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler( this.parametersListView_ItemChecked );
      this.parametersListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler( this.parametersListView_ItemDrag );
      this.parametersListView.Resize += new System.EventHandler( this.parametersListView_Resize );
      // 
      // parameterColumnHeader
      // 
      this.parameterColumnHeader.Text = "Parameter";
      this.parameterColumnHeader.Width = 120;
      // 
      // blockColumnHeader
      // 
      this.blockColumnHeader.Text = "Block";
      this.blockColumnHeader.Width = 264;
      // 
      // cancelButton
      // 
      this.cancelButton.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Location = new System.Drawing.Point( 543, 473 );
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size( 75, 23 );
      this.cancelButton.TabIndex = 15;
      this.cancelButton.Text = "Cancel";
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // startButton
      // 
      this.startButton.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.startButton.Location = new System.Drawing.Point( 462, 473 );
      this.startButton.Name = "startButton";
      this.startButton.Size = new System.Drawing.Size( 75, 23 );
      this.startButton.TabIndex = 16;
      this.startButton.Text = "Start";
      this.startButton.UseVisualStyleBackColor = true;
      this.startButton.Click += new System.EventHandler( this.startButton_Click );
      // 
      // optionsLabel
      // 
      this.optionsLabel.AutoSize = true;
      this.optionsLabel.Location = new System.Drawing.Point( 3, 1 );
      this.optionsLabel.Name = "optionsLabel";
      this.optionsLabel.Size = new System.Drawing.Size( 46, 13 );
      this.optionsLabel.TabIndex = 20;
      this.optionsLabel.Text = "Options:";
      // 
      // splitContainer2
      // 
      this.splitContainer2.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                  | System.Windows.Forms.AnchorStyles.Left )
                  | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
      this.splitContainer2.Location = new System.Drawing.Point( 3, 3 );
      this.splitContainer2.Margin = new System.Windows.Forms.Padding( 0, 0, 0, 3 );
      this.splitContainer2.Name = "splitContainer2";
      this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
      // 
      // splitContainer2.Panel1
      // 
      this.splitContainer2.Panel1.Controls.Add( this.splitContainer1 );
      // 
      // splitContainer2.Panel2
      // 
      this.splitContainer2.Panel2.Controls.Add( this.optionsLabel );
      this.splitContainer2.Panel2.Controls.Add( this.optionsListView );
      this.splitContainer2.Size = new System.Drawing.Size( 618, 464 );
      this.splitContainer2.SplitterDistance = 268;
      this.splitContainer2.TabIndex = 21;
      // 
      // optionsListView
      // 
      this.optionsListView.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                  | System.Windows.Forms.AnchorStyles.Left )
                  | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.optionsListView.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.optionColumnHeader,
            this.valueColumnHeader} );
      this.optionsListView.EditInPlace = true;
      this.optionsListView.FullRowSelect = true;
      this.optionsListView.Location = new System.Drawing.Point( 0, 17 );
      this.optionsListView.MultiSelect = false;
      this.optionsListView.Name = "optionsListView";
      this.optionsListView.Size = new System.Drawing.Size( 618, 172 );
      this.optionsListView.SortByColumn = 0;
      this.optionsListView.Sorted = false;
      this.optionsListView.TabIndex = 19;
      this.optionsListView.UseCompatibleStateImageBehavior = false;
      this.optionsListView.View = System.Windows.Forms.View.Details;
      this.optionsListView.AfterFieldEdit += new DASY.UI.Controls.MyListView.AfterFieldEditEventHandler( this.optionsListView_AfterFieldEdit );
      this.optionsListView.BeforeFieldEdit += new DASY.UI.Controls.MyListView.BeforeFieldEditEventHandler( this.optionsListView_BeforeFieldEdit );
      // 
      // optionColumnHeader
      // 
      this.optionColumnHeader.Text = "Option";
      this.optionColumnHeader.Width = 511;
      // 
      // valueColumnHeader
      // 
      this.valueColumnHeader.Text = "Value";
      this.valueColumnHeader.Width = 80;
      // 
      // noteLabel
      // 
      this.noteLabel.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) ) );
      this.noteLabel.AutoSize = true;
      this.noteLabel.Location = new System.Drawing.Point( 6, 478 );
      this.noteLabel.Name = "noteLabel";
      this.noteLabel.Size = new System.Drawing.Size( 208, 13 );
      this.noteLabel.TabIndex = 22;
      this.noteLabel.Text = "Note: Use checkboxes to define variables.";
      // 
      // OptimizationForm
      // 
      this.AcceptButton = this.startButton;
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size( 624, 502 );
      this.Controls.Add( this.noteLabel );
      this.Controls.Add( this.splitContainer2 );
      this.Controls.Add( this.startButton );
      this.Controls.Add( this.cancelButton );
      this.Name = "OptimizationForm";
      this.Padding = new System.Windows.Forms.Padding( 3 );
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Optimization";
      this.splitContainer1.Panel1.ResumeLayout( false );
      this.splitContainer1.Panel1.PerformLayout();
      this.splitContainer1.Panel2.ResumeLayout( false );
      this.splitContainer1.Panel2.PerformLayout();
      ( (System.ComponentModel.ISupportInitialize)( this.splitContainer1 ) ).EndInit();
      this.splitContainer1.ResumeLayout( false );
      this.goalsContextMenuStrip.ResumeLayout( false );
      this.splitContainer2.Panel1.ResumeLayout( false );
      this.splitContainer2.Panel2.ResumeLayout( false );
      this.splitContainer2.Panel2.PerformLayout();
      ( (System.ComponentModel.ISupportInitialize)( this.splitContainer2 ) ).EndInit();
      this.splitContainer2.ResumeLayout( false );
      this.ResumeLayout( false );
      this.PerformLayout();
    }

    private DASY.UI.Controls.MyListView optimizationObjectivesListView;
    private System.Windows.Forms.Label optimizationObjectivesLabel;
    private System.Windows.Forms.Label variablesLabel;
    private DASY.UI.Controls.MyListView parametersListView;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Button startButton;
    private System.Windows.Forms.ColumnHeader nameColumnHeader;
    private System.Windows.Forms.ColumnHeader minMaxColumnHeader;
    private DASY.UI.Controls.MyListView optionsListView;
    private System.Windows.Forms.ColumnHeader optionColumnHeader;
    private System.Windows.Forms.ColumnHeader valueColumnHeader;
    private System.Windows.Forms.Label optionsLabel;
    private System.Windows.Forms.SplitContainer splitContainer2;
    private System.Windows.Forms.ColumnHeader parameterColumnHeader;
    private System.Windows.Forms.ColumnHeader blockColumnHeader;
    private System.Windows.Forms.ContextMenuStrip goalsContextMenuStrip;
    private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
    private System.Windows.Forms.Label noteLabel;
  }
}
