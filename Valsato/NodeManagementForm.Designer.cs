namespace Valsato
{
    partial class NodeManagementForm
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NodeManagementForm));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.queryToolStripComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.orderByToolStripComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.sortOrderButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.groupByToolStripComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.nodeTreeView = new System.Windows.Forms.TreeView();
            this.treeViewImageList = new System.Windows.Forms.ImageList(this.components);
            this.listView = new System.Windows.Forms.ListView();
            this.toolStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.queryToolStripComboBox,
            this.toolStripSeparator2,
            this.toolStripLabel3,
            this.orderByToolStripComboBox,
            this.sortOrderButton,
            this.toolStripSeparator1,
            this.toolStripLabel2,
            this.groupByToolStripComboBox});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(664, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(45, 22);
            this.toolStripLabel1.Text = "Query :";
            // 
            // queryToolStripComboBox
            // 
            this.queryToolStripComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.queryToolStripComboBox.DropDownWidth = 200;
            this.queryToolStripComboBox.MaxDropDownItems = 15;
            this.queryToolStripComboBox.Name = "queryToolStripComboBox";
            this.queryToolStripComboBox.Size = new System.Drawing.Size(121, 25);
            this.queryToolStripComboBox.SelectedIndexChanged += new System.EventHandler(this.QueryToolStripComboBox_SelectedIndexChanged);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Name = "toolStripLabel3";
            this.toolStripLabel3.Size = new System.Drawing.Size(59, 22);
            this.toolStripLabel3.Text = "Order By :";
            // 
            // orderByToolStripComboBox
            // 
            this.orderByToolStripComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.orderByToolStripComboBox.Name = "orderByToolStripComboBox";
            this.orderByToolStripComboBox.Size = new System.Drawing.Size(121, 25);
            this.orderByToolStripComboBox.SelectedIndexChanged += new System.EventHandler(this.OrderByToolStripComboBox_SelectedIndexChanged);
            // 
            // sortOrderButton
            // 
            this.sortOrderButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sortOrderButton.Image = GlobalRessources.SortHS;
            this.sortOrderButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sortOrderButton.Name = "sortOrderButton";
            this.sortOrderButton.Size = new System.Drawing.Size(23, 22);
            this.sortOrderButton.Click += new System.EventHandler(this.SortOrderButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(62, 22);
            this.toolStripLabel2.Text = "Group By :";
            // 
            // groupByToolStripComboBox
            // 
            this.groupByToolStripComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.groupByToolStripComboBox.Name = "groupByToolStripComboBox";
            this.groupByToolStripComboBox.Size = new System.Drawing.Size(121, 25);
            this.groupByToolStripComboBox.SelectedIndexChanged += new System.EventHandler(this.GroupByToolStripComboBox_TextChanged);
            this.groupByToolStripComboBox.TextChanged += new System.EventHandler(this.GroupByToolStripComboBox_TextChanged);
            // 
            // statusStrip
            // 
            this.statusStrip.Location = new System.Drawing.Point(0, 309);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(664, 22);
            this.statusStrip.TabIndex = 1;
            this.statusStrip.Text = "statusStrip";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 25);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.nodeTreeView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.listView);
            this.splitContainer1.Size = new System.Drawing.Size(664, 284);
            this.splitContainer1.SplitterDistance = 209;
            this.splitContainer1.TabIndex = 2;
            // 
            // nodeTreeView
            // 
            this.nodeTreeView.AllowDrop = true;
            this.nodeTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nodeTreeView.ImageIndex = 0;
            this.nodeTreeView.ImageList = this.treeViewImageList;
            this.nodeTreeView.Location = new System.Drawing.Point(0, 0);
            this.nodeTreeView.Name = "nodeTreeView";
            this.nodeTreeView.SelectedImageIndex = 0;
            this.nodeTreeView.ShowPlusMinus = false;
            this.nodeTreeView.ShowRootLines = false;
            this.nodeTreeView.Size = new System.Drawing.Size(209, 284);
            this.nodeTreeView.TabIndex = 0;
            this.nodeTreeView.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.NodeTreeView_AfterCollapse);
            this.nodeTreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.NodeTreeView_DragDrop);
            this.nodeTreeView.DragOver += new System.Windows.Forms.DragEventHandler(this.NodeTreeView_DragOver);
            this.nodeTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.NodeTreeView_AfterSelect);
            this.nodeTreeView.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.NodeTreeView_AfterCollapse);
            // 
            // treeViewImageList
            // 
            this.treeViewImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeViewImageList.ImageStream")));
            this.treeViewImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.treeViewImageList.Images.SetKeyName(0, "bullet_toggle_minus.png");
            this.treeViewImageList.Images.SetKeyName(1, "bullet_toggle_plus.png");
            this.treeViewImageList.Images.SetKeyName(2, "bullet_white.png");
            // 
            // listView
            // 
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(451, 284);
            this.listView.TabIndex = 1;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.DoubleClick += new System.EventHandler(this.ListView_DoubleClick);
            this.listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.ListView_ColumnClick);
            this.listView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.ListView_ItemDrag);
            // 
            // NodeManagementForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(664, 331);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.toolStrip1);
            this.Name = "NodeManagementForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "NodeManagementForm";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView nodeTreeView;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripComboBox queryToolStripComboBox;
        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.ImageList treeViewImageList;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripComboBox groupByToolStripComboBox;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel3;
        private System.Windows.Forms.ToolStripComboBox orderByToolStripComboBox;
        private System.Windows.Forms.ToolStripButton sortOrderButton;
    }
}
