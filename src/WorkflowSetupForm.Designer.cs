namespace Librarian
{
    partial class WorkflowSetupForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Librarian.WorkflowSetupForm));
            this.topSplitContainer = new System.Windows.Forms.SplitContainer();
            this.fileStatesTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.fileStatesToolStrip = new System.Windows.Forms.ToolStrip();
            this.fileStatesToolStrip_Add = new System.Windows.Forms.ToolStripButton();
            this.fileStatesToolStrip_Delete = new System.Windows.Forms.ToolStripButton();
            this.fileStatesToolStrip_Rename = new System.Windows.Forms.ToolStripButton();
            this.fileStatesToolStrip_MoveUp = new System.Windows.Forms.ToolStripButton();
            this.fileStatesToolStrip_MoveDown = new System.Windows.Forms.ToolStripButton();
            this.fileStatesListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.labelFileStates = new System.Windows.Forms.Label();
            this.selectedStatesGroupBox = new System.Windows.Forms.GroupBox();
            this.selectedStateTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.allowOnAddOrCheckInCheckBox = new System.Windows.Forms.CheckBox();
            this.defaultOnAddAndCheckInCheckBox = new System.Windows.Forms.CheckBox();
            this.publishedCheckBox = new System.Windows.Forms.CheckBox();
            this.allowablePreviousStatesLabel = new System.Windows.Forms.Label();
            this.allowablePreviousStatesListView = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.allowableSubsequentStatesLabel = new System.Windows.Forms.Label();
            this.allowableSubsequentStatesListView = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.bottomTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.importButton = new System.Windows.Forms.Button();
            this.exportButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.helpButton = new System.Windows.Forms.Button();
            this.topSplitContainer.Panel1.SuspendLayout();
            this.topSplitContainer.Panel2.SuspendLayout();
            this.topSplitContainer.SuspendLayout();
            this.fileStatesTableLayoutPanel.SuspendLayout();
            this.fileStatesToolStrip.SuspendLayout();
            this.selectedStatesGroupBox.SuspendLayout();
            this.selectedStateTableLayoutPanel.SuspendLayout();
            this.mainTableLayoutPanel.SuspendLayout();
            this.bottomTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // topSplitContainer
            // 
            resources.ApplyResources(this.topSplitContainer, "topSplitContainer");
            this.topSplitContainer.Name = "topSplitContainer";
            // 
            // topSplitContainer.Panel1
            // 
            this.topSplitContainer.Panel1.Controls.Add(this.fileStatesTableLayoutPanel);
            resources.ApplyResources(this.topSplitContainer.Panel1, "topSplitContainer.Panel1");
            // 
            // topSplitContainer.Panel2
            // 
            this.topSplitContainer.Panel2.Controls.Add(this.selectedStatesGroupBox);
            resources.ApplyResources(this.topSplitContainer.Panel2, "topSplitContainer.Panel2");
            // 
            // fileStatesTableLayoutPanel
            // 
            resources.ApplyResources(this.fileStatesTableLayoutPanel, "fileStatesTableLayoutPanel");
            this.fileStatesTableLayoutPanel.Controls.Add(this.fileStatesToolStrip, 0, 2);
            this.fileStatesTableLayoutPanel.Controls.Add(this.fileStatesListView, 0, 1);
            this.fileStatesTableLayoutPanel.Controls.Add(this.labelFileStates, 0, 0);
            this.fileStatesTableLayoutPanel.Name = "fileStatesTableLayoutPanel";
            // 
            // fileStatesToolStrip
            // 
            resources.ApplyResources(this.fileStatesToolStrip, "fileStatesToolStrip");
            this.fileStatesToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.fileStatesToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileStatesToolStrip_Add,
            this.fileStatesToolStrip_Delete,
            this.fileStatesToolStrip_Rename,
            this.fileStatesToolStrip_MoveUp,
            this.fileStatesToolStrip_MoveDown});
            this.fileStatesToolStrip.Name = "fileStatesToolStrip";
            // 
            // fileStatesToolStrip_Add
            // 
            this.fileStatesToolStrip_Add.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.fileStatesToolStrip_Add.Image = global::Librarian.Properties.Resources.Plus;
            resources.ApplyResources(this.fileStatesToolStrip_Add, "fileStatesToolStrip_Add");
            this.fileStatesToolStrip_Add.Name = "fileStatesToolStrip_Add";
            this.fileStatesToolStrip_Add.Click += new System.EventHandler(this.fileStatesToolStrip_Add_Click);
            // 
            // fileStatesToolStrip_Delete
            // 
            this.fileStatesToolStrip_Delete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.fileStatesToolStrip_Delete.Image = global::Librarian.Properties.Resources.Delete;
            resources.ApplyResources(this.fileStatesToolStrip_Delete, "fileStatesToolStrip_Delete");
            this.fileStatesToolStrip_Delete.Name = "fileStatesToolStrip_Delete";
            this.fileStatesToolStrip_Delete.Click += new System.EventHandler(this.fileStatesToolStrip_Delete_Click);
            // 
            // fileStatesToolStrip_Rename
            // 
            this.fileStatesToolStrip_Rename.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.fileStatesToolStrip_Rename.Image = global::Librarian.Properties.Resources.Rename;
            this.fileStatesToolStrip_Rename.Name = "fileStatesToolStrip_Rename";
            resources.ApplyResources(this.fileStatesToolStrip_Rename, "fileStatesToolStrip_Rename");
            this.fileStatesToolStrip_Rename.Click += new System.EventHandler(this.fileStatesToolStrip_Rename_Click);
            // 
            // fileStatesToolStrip_MoveUp
            // 
            this.fileStatesToolStrip_MoveUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.fileStatesToolStrip_MoveUp.Image = global::Librarian.Properties.Resources.MoveUp;
            resources.ApplyResources(this.fileStatesToolStrip_MoveUp, "fileStatesToolStrip_MoveUp");
            this.fileStatesToolStrip_MoveUp.Name = "fileStatesToolStrip_MoveUp";
            this.fileStatesToolStrip_MoveUp.Click += new System.EventHandler(this.fileStatesToolStrip_MoveUp_Click);
            // 
            // fileStatesToolStrip_MoveDown
            // 
            this.fileStatesToolStrip_MoveDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.fileStatesToolStrip_MoveDown.Image = global::Librarian.Properties.Resources.MoveDown;
            resources.ApplyResources(this.fileStatesToolStrip_MoveDown, "fileStatesToolStrip_MoveDown");
            this.fileStatesToolStrip_MoveDown.Name = "fileStatesToolStrip_MoveDown";
            this.fileStatesToolStrip_MoveDown.Click += new System.EventHandler(this.fileStatesToolStrip_MoveDown_Click);
            // 
            // fileStatesListView
            // 
            this.fileStatesListView.AllowDrop = true;
            this.fileStatesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            resources.ApplyResources(this.fileStatesListView, "fileStatesListView");
            this.fileStatesListView.FullRowSelect = true;
            this.fileStatesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.fileStatesListView.HideSelection = false;
            this.fileStatesListView.LabelEdit = true;
            this.fileStatesListView.MultiSelect = false;
            this.fileStatesListView.Name = "fileStatesListView";
            this.fileStatesListView.UseCompatibleStateImageBehavior = false;
            this.fileStatesListView.View = System.Windows.Forms.View.Details;
            this.fileStatesListView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.fileStatesListView_AfterLabelEdit);
            this.fileStatesListView.SelectedIndexChanged += new System.EventHandler(this.fileStatesListView_SelectedIndexChanged);
            this.fileStatesListView.SizeChanged += new System.EventHandler(this.fileStatesListView_SizeChanged);
            this.fileStatesListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.fileStatesListView_DragDrop);
            this.fileStatesListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.fileStatesToolStrip_KeyEventHandler);
            this.fileStatesListView.DoubleClick += new System.EventHandler(this.fileStatesToolStrip_Rename_Click);
            this.fileStatesListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.fileStatesListView_DragEnter);
            this.fileStatesListView.DragLeave += new System.EventHandler(this.fileStatesListView_DragLeave);
            this.fileStatesListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.fileStatesListView_ItemDrag);
            this.fileStatesListView.DragOver += new System.Windows.Forms.DragEventHandler(this.fileStatesListView_DragOver);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // labelFileStates
            // 
            resources.ApplyResources(this.labelFileStates, "labelFileStates");
            this.labelFileStates.Name = "labelFileStates";
            // 
            // selectedStatesGroupBox
            // 
            this.selectedStatesGroupBox.Controls.Add(this.selectedStateTableLayoutPanel);
            resources.ApplyResources(this.selectedStatesGroupBox, "selectedStatesGroupBox");
            this.selectedStatesGroupBox.Name = "selectedStatesGroupBox";
            this.selectedStatesGroupBox.TabStop = false;
            // 
            // selectedStateTableLayoutPanel
            // 
            resources.ApplyResources(this.selectedStateTableLayoutPanel, "selectedStateTableLayoutPanel");
            this.selectedStateTableLayoutPanel.Controls.Add(this.allowOnAddOrCheckInCheckBox, 0, 0);
            this.selectedStateTableLayoutPanel.Controls.Add(this.defaultOnAddAndCheckInCheckBox, 0, 1);
            this.selectedStateTableLayoutPanel.Controls.Add(this.publishedCheckBox, 0, 2);
            this.selectedStateTableLayoutPanel.Controls.Add(this.allowablePreviousStatesLabel, 0, 3);
            this.selectedStateTableLayoutPanel.Controls.Add(this.allowablePreviousStatesListView, 0, 4);
            this.selectedStateTableLayoutPanel.Controls.Add(this.allowableSubsequentStatesLabel, 0, 5);
            this.selectedStateTableLayoutPanel.Controls.Add(this.allowableSubsequentStatesListView, 0, 6);
            this.selectedStateTableLayoutPanel.Name = "selectedStateTableLayoutPanel";
            // 
            // allowOnAddOrCheckInCheckBox
            // 
            resources.ApplyResources(this.allowOnAddOrCheckInCheckBox, "allowOnAddOrCheckInCheckBox");
            this.allowOnAddOrCheckInCheckBox.Name = "allowOnAddOrCheckInCheckBox";
            this.allowOnAddOrCheckInCheckBox.UseVisualStyleBackColor = true;
            this.allowOnAddOrCheckInCheckBox.CheckedChanged += new System.EventHandler(this.allowOnAddOrCheckInCheckBox_CheckedChanged);
            // 
            // defaultOnAddAndCheckInCheckBox
            // 
            resources.ApplyResources(this.defaultOnAddAndCheckInCheckBox, "defaultOnAddAndCheckInCheckBox");
            this.defaultOnAddAndCheckInCheckBox.Name = "defaultOnAddAndCheckInCheckBox";
            this.defaultOnAddAndCheckInCheckBox.UseVisualStyleBackColor = true;
            this.defaultOnAddAndCheckInCheckBox.CheckedChanged += new System.EventHandler(this.defaultOnAddAndCheckInCheckBox_CheckedChanged);
            // 
            // publishedCheckBox
            // 
            resources.ApplyResources(this.publishedCheckBox, "publishedCheckBox");
            this.publishedCheckBox.Name = "publishedCheckBox";
            this.publishedCheckBox.UseVisualStyleBackColor = true;
            this.publishedCheckBox.CheckedChanged += new System.EventHandler(this.publishedCheckBox_CheckedChanged);
            // 
            // allowablePreviousStatesLabel
            // 
            resources.ApplyResources(this.allowablePreviousStatesLabel, "allowablePreviousStatesLabel");
            this.allowablePreviousStatesLabel.Name = "allowablePreviousStatesLabel";
            // 
            // allowablePreviousStatesListView
            // 
            this.allowablePreviousStatesListView.CheckBoxes = true;
            this.allowablePreviousStatesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
            resources.ApplyResources(this.allowablePreviousStatesListView, "allowablePreviousStatesListView");
            this.allowablePreviousStatesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.allowablePreviousStatesListView.Name = "allowablePreviousStatesListView";
            this.allowablePreviousStatesListView.UseCompatibleStateImageBehavior = false;
            this.allowablePreviousStatesListView.View = System.Windows.Forms.View.Details;
            this.allowablePreviousStatesListView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.allowablePreviousStatesListView_ItemChecked);
            this.allowablePreviousStatesListView.SizeChanged += new System.EventHandler(this.allowablePreviousStatesListView_SizeChanged);
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // allowableSubsequentStatesLabel
            // 
            resources.ApplyResources(this.allowableSubsequentStatesLabel, "allowableSubsequentStatesLabel");
            this.allowableSubsequentStatesLabel.Name = "allowableSubsequentStatesLabel";
            // 
            // allowableSubsequentStatesListView
            // 
            this.allowableSubsequentStatesListView.CheckBoxes = true;
            this.allowableSubsequentStatesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3});
            resources.ApplyResources(this.allowableSubsequentStatesListView, "allowableSubsequentStatesListView");
            this.allowableSubsequentStatesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.allowableSubsequentStatesListView.Name = "allowableSubsequentStatesListView";
            this.allowableSubsequentStatesListView.UseCompatibleStateImageBehavior = false;
            this.allowableSubsequentStatesListView.View = System.Windows.Forms.View.Details;
            this.allowableSubsequentStatesListView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.allowableSubsequentStatesListView_ItemChecked);
            this.allowableSubsequentStatesListView.SizeChanged += new System.EventHandler(this.allowableSubsequentStatesListView_SizeChanged);
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // mainTableLayoutPanel
            // 
            resources.ApplyResources(this.mainTableLayoutPanel, "mainTableLayoutPanel");
            this.mainTableLayoutPanel.Controls.Add(this.topSplitContainer, 0, 0);
            this.mainTableLayoutPanel.Controls.Add(this.bottomTableLayoutPanel, 0, 1);
            this.mainTableLayoutPanel.Name = "mainTableLayoutPanel";
            // 
            // bottomTableLayoutPanel
            // 
            resources.ApplyResources(this.bottomTableLayoutPanel, "bottomTableLayoutPanel");
            this.bottomTableLayoutPanel.Controls.Add(this.importButton, 0, 0);
            this.bottomTableLayoutPanel.Controls.Add(this.exportButton, 1, 0);
            this.bottomTableLayoutPanel.Controls.Add(this.okButton, 3, 0);
            this.bottomTableLayoutPanel.Controls.Add(this.cancelButton, 4, 0);
            this.bottomTableLayoutPanel.Controls.Add(this.helpButton, 5, 0);
            this.bottomTableLayoutPanel.Name = "bottomTableLayoutPanel";
            // 
            // importButton
            // 
            resources.ApplyResources(this.importButton, "importButton");
            this.importButton.Name = "importButton";
            this.importButton.UseVisualStyleBackColor = true;
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            // 
            // exportButton
            // 
            resources.ApplyResources(this.exportButton, "exportButton");
            this.exportButton.Name = "exportButton";
            this.exportButton.UseVisualStyleBackColor = true;
            this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // helpButton
            // 
            resources.ApplyResources(this.helpButton, "helpButton");
            this.helpButton.Name = "helpButton";
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // WorkflowSetupForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.mainTableLayoutPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WorkflowSetupForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WorkflowSetupForm_FormClosing);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.WorkflowSetupForm_HelpRequested);
            this.topSplitContainer.Panel1.ResumeLayout(false);
            this.topSplitContainer.Panel2.ResumeLayout(false);
            this.topSplitContainer.ResumeLayout(false);
            this.fileStatesTableLayoutPanel.ResumeLayout(false);
            this.fileStatesTableLayoutPanel.PerformLayout();
            this.fileStatesToolStrip.ResumeLayout(false);
            this.fileStatesToolStrip.PerformLayout();
            this.selectedStatesGroupBox.ResumeLayout(false);
            this.selectedStateTableLayoutPanel.ResumeLayout(false);
            this.selectedStateTableLayoutPanel.PerformLayout();
            this.mainTableLayoutPanel.ResumeLayout(false);
            this.mainTableLayoutPanel.PerformLayout();
            this.bottomTableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel mainTableLayoutPanel;
        private System.Windows.Forms.SplitContainer topSplitContainer;
        private System.Windows.Forms.TableLayoutPanel bottomTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel fileStatesTableLayoutPanel;
        private System.Windows.Forms.GroupBox selectedStatesGroupBox;
        private System.Windows.Forms.TableLayoutPanel selectedStateTableLayoutPanel;
        private System.Windows.Forms.ListView fileStatesListView;
        private System.Windows.Forms.ToolStrip fileStatesToolStrip;
        private System.Windows.Forms.ToolStripButton fileStatesToolStrip_Add;
        private System.Windows.Forms.ToolStripButton fileStatesToolStrip_Delete;
        private System.Windows.Forms.ToolStripButton fileStatesToolStrip_Rename;
        private System.Windows.Forms.ToolStripButton fileStatesToolStrip_MoveUp;
        private System.Windows.Forms.ToolStripButton fileStatesToolStrip_MoveDown;
        private System.Windows.Forms.Button importButton;
        private System.Windows.Forms.Button exportButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button helpButton;
        private System.Windows.Forms.CheckBox allowOnAddOrCheckInCheckBox;
        private System.Windows.Forms.CheckBox defaultOnAddAndCheckInCheckBox;
        private System.Windows.Forms.CheckBox publishedCheckBox;
        private System.Windows.Forms.Label allowablePreviousStatesLabel;
        private System.Windows.Forms.ListView allowablePreviousStatesListView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Label allowableSubsequentStatesLabel;
        private System.Windows.Forms.ListView allowableSubsequentStatesListView;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.Label labelFileStates;
    }
}
