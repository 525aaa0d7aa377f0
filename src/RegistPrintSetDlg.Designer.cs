namespace zenlezo
{
    partial class RegistPrintSetDlg
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegistPrintSetDlg));
            this.label1 = new System.Windows.Forms.Label();
            this.registName = new System.Windows.Forms.TextBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.soubaPanel = new System.Windows.Forms.TabPage();
            this.soubaListBox = new System.Windows.Forms.ListBox();
            this.soubaCombo = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.chartPanel = new System.Windows.Forms.TabPage();
            this.label7 = new System.Windows.Forms.Label();
            this.dlvmTypeCombo = new System.Windows.Forms.ComboBox();
            this.stockListBox = new System.Windows.Forms.ListBox();
            this.label6 = new System.Windows.Forms.Label();
            this.ashiTypeCombo = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.stockTypeCombo = new System.Windows.Forms.ComboBox();
            this.textPanel = new System.Windows.Forms.TabPage();
            this.literalListView = new System.Windows.Forms.ListView();
            this.refcd = new System.Windows.Forms.ColumnHeader();
            this.sum = new System.Windows.Forms.ColumnHeader();
            this.textCombo = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.save_btn = new System.Windows.Forms.Button();
            this.cancel_btn = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btm_btn = new System.Windows.Forms.Button();
            this.up_btn = new System.Windows.Forms.Button();
            this.pageItemListView = new System.Windows.Forms.ListView();
            this.printType = new System.Windows.Forms.ColumnHeader();
            this.label = new System.Windows.Forms.ColumnHeader();
            this.content = new System.Windows.Forms.ColumnHeader();
            this.remove_btn = new System.Windows.Forms.Button();
            this.add_btn = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.soubaPanel.SuspendLayout();
            this.chartPanel.SuspendLayout();
            this.textPanel.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "登録名称";
            // 
            // registName
            // 
            this.registName.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.registName.Location = new System.Drawing.Point(81, 10);
            this.registName.Name = "registName";
            this.registName.Size = new System.Drawing.Size(186, 19);
            this.registName.TabIndex = 1;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.soubaPanel);
            this.tabControl1.Controls.Add(this.chartPanel);
            this.tabControl1.Controls.Add(this.textPanel);
            this.tabControl1.Location = new System.Drawing.Point(16, 37);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(390, 300);
            this.tabControl1.TabIndex = 2;
            // 
            // soubaPanel
            // 
            this.soubaPanel.Controls.Add(this.soubaListBox);
            this.soubaPanel.Controls.Add(this.soubaCombo);
            this.soubaPanel.Controls.Add(this.label5);
            this.soubaPanel.Location = new System.Drawing.Point(4, 22);
            this.soubaPanel.Name = "soubaPanel";
            this.soubaPanel.Padding = new System.Windows.Forms.Padding(3);
            this.soubaPanel.Size = new System.Drawing.Size(382, 274);
            this.soubaPanel.TabIndex = 0;
            this.soubaPanel.Text = "相場表";
            this.soubaPanel.UseVisualStyleBackColor = true;
            // 
            // soubaListBox
            // 
            this.soubaListBox.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.soubaListBox.FormattingEnabled = true;
            this.soubaListBox.ItemHeight = 12;
            this.soubaListBox.Location = new System.Drawing.Point(12, 37);
            this.soubaListBox.Name = "soubaListBox";
            this.soubaListBox.Size = new System.Drawing.Size(355, 208);
            this.soubaListBox.TabIndex = 4;
            this.soubaListBox.DoubleClick += new System.EventHandler(this.Add_btn_Click);
            // 
            // soubaCombo
            // 
            this.soubaCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.soubaCombo.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.soubaCombo.FormattingEnabled = true;
            this.soubaCombo.Items.AddRange(new object[] {
            "国内先物",
            "海外先物",
            "現物"});
            this.soubaCombo.Location = new System.Drawing.Point(92, 11);
            this.soubaCombo.Name = "soubaCombo";
            this.soubaCombo.Size = new System.Drawing.Size(275, 20);
            this.soubaCombo.TabIndex = 3;
            this.soubaCombo.SelectionChangeCommitted += new System.EventHandler(this.SoubaCombo_SelectionChangeCommitted);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 15);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(63, 12);
            this.label5.TabIndex = 2;
            this.label5.Text = "相場カテゴリ";
            // 
            // chartPanel
            // 
            this.chartPanel.Controls.Add(this.label7);
            this.chartPanel.Controls.Add(this.dlvmTypeCombo);
            this.chartPanel.Controls.Add(this.stockListBox);
            this.chartPanel.Controls.Add(this.label6);
            this.chartPanel.Controls.Add(this.ashiTypeCombo);
            this.chartPanel.Controls.Add(this.label2);
            this.chartPanel.Controls.Add(this.stockTypeCombo);
            this.chartPanel.Location = new System.Drawing.Point(4, 22);
            this.chartPanel.Name = "chartPanel";
            this.chartPanel.Padding = new System.Windows.Forms.Padding(3);
            this.chartPanel.Size = new System.Drawing.Size(382, 274);
            this.chartPanel.TabIndex = 1;
            this.chartPanel.Text = "チャート";
            this.chartPanel.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(20, 232);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(29, 12);
            this.label7.TabIndex = 12;
            this.label7.Text = "限月";
            // 
            // dlvmTypeCombo
            // 
            this.dlvmTypeCombo.FormattingEnabled = true;
            this.dlvmTypeCombo.Items.AddRange(new object[] {
            "つなぎ足"});
            this.dlvmTypeCombo.Location = new System.Drawing.Point(52, 229);
            this.dlvmTypeCombo.Name = "dlvmTypeCombo";
            this.dlvmTypeCombo.Size = new System.Drawing.Size(107, 20);
            this.dlvmTypeCombo.TabIndex = 11;
            this.dlvmTypeCombo.SelectedIndexChanged += new System.EventHandler(this.DlvmTypeCombo_SelectedIndexChanged);
            // 
            // stockListBox
            // 
            this.stockListBox.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.stockListBox.FormattingEnabled = true;
            this.stockListBox.ItemHeight = 12;
            this.stockListBox.Location = new System.Drawing.Point(12, 37);
            this.stockListBox.Name = "stockListBox";
            this.stockListBox.Size = new System.Drawing.Size(355, 184);
            this.stockListBox.TabIndex = 10;
            this.stockListBox.SelectedIndexChanged += new System.EventHandler(this.StockListBox_SelectedIndexChanged);
            this.stockListBox.DoubleClick += new System.EventHandler(this.Add_btn_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(173, 232);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(52, 12);
            this.label6.TabIndex = 9;
            this.label6.Text = "チャート足";
            // 
            // ashiTypeCombo
            // 
            this.ashiTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ashiTypeCombo.FormattingEnabled = true;
            this.ashiTypeCombo.Items.AddRange(new object[] {
            "日足",
            "週足",
            "月足"});
            this.ashiTypeCombo.Location = new System.Drawing.Point(229, 229);
            this.ashiTypeCombo.Name = "ashiTypeCombo";
            this.ashiTypeCombo.Size = new System.Drawing.Size(87, 20);
            this.ashiTypeCombo.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 7;
            this.label2.Text = "銘柄分類";
            // 
            // stockTypeCombo
            // 
            this.stockTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stockTypeCombo.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.stockTypeCombo.FormattingEnabled = true;
            this.stockTypeCombo.Location = new System.Drawing.Point(92, 11);
            this.stockTypeCombo.Name = "stockTypeCombo";
            this.stockTypeCombo.Size = new System.Drawing.Size(275, 20);
            this.stockTypeCombo.TabIndex = 6;
            this.stockTypeCombo.SelectedIndexChanged += new System.EventHandler(this.StockTypeCombo_SelectedIndexChanged);
            // 
            // textPanel
            // 
            this.textPanel.Controls.Add(this.literalListView);
            this.textPanel.Controls.Add(this.textCombo);
            this.textPanel.Controls.Add(this.label3);
            this.textPanel.Location = new System.Drawing.Point(4, 22);
            this.textPanel.Name = "textPanel";
            this.textPanel.Padding = new System.Windows.Forms.Padding(3);
            this.textPanel.Size = new System.Drawing.Size(382, 274);
            this.textPanel.TabIndex = 3;
            this.textPanel.Text = "市況";
            this.textPanel.UseVisualStyleBackColor = true;
            // 
            // literalListView
            // 
            this.literalListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.refcd,
            this.sum});
            this.literalListView.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.literalListView.FullRowSelect = true;
            this.literalListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.literalListView.HideSelection = false;
            this.literalListView.LabelWrap = false;
            this.literalListView.Location = new System.Drawing.Point(12, 37);
            this.literalListView.MultiSelect = false;
            this.literalListView.Name = "literalListView";
            this.literalListView.Size = new System.Drawing.Size(355, 208);
            this.literalListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.literalListView.TabIndex = 3;
            this.literalListView.UseCompatibleStateImageBehavior = false;
            this.literalListView.View = System.Windows.Forms.View.Details;
            this.literalListView.DoubleClick += new System.EventHandler(this.Add_btn_Click);
            // 
            // refcd
            // 
            this.refcd.Text = "コード";
            // 
            // sum
            // 
            this.sum.Text = "要約";
            this.sum.Width = 200;
            // 
            // textCombo
            // 
            this.textCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.textCombo.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.textCombo.FormattingEnabled = true;
            this.textCombo.Location = new System.Drawing.Point(92, 11);
            this.textCombo.Name = "textCombo";
            this.textCombo.Size = new System.Drawing.Size(275, 20);
            this.textCombo.TabIndex = 1;
            this.textCombo.SelectedIndexChanged += new System.EventHandler(this.TextCombo_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 15);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(63, 12);
            this.label3.TabIndex = 0;
            this.label3.Text = "市況カテゴリ";
            // 
            // save_btn
            // 
            this.save_btn.Location = new System.Drawing.Point(545, 351);
            this.save_btn.Name = "save_btn";
            this.save_btn.Size = new System.Drawing.Size(90, 23);
            this.save_btn.TabIndex = 9;
            this.save_btn.Text = "保存(&S)";
            this.save_btn.UseVisualStyleBackColor = true;
            this.save_btn.Click += new System.EventHandler(this.Save_btn_Click);
            // 
            // cancel_btn
            // 
            this.cancel_btn.Location = new System.Drawing.Point(640, 351);
            this.cancel_btn.Name = "cancel_btn";
            this.cancel_btn.Size = new System.Drawing.Size(90, 23);
            this.cancel_btn.TabIndex = 10;
            this.cancel_btn.Text = "キャンセル(&C)";
            this.cancel_btn.UseVisualStyleBackColor = true;
            this.cancel_btn.Click += new System.EventHandler(this.Cancel_btn_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btm_btn);
            this.groupBox1.Controls.Add(this.up_btn);
            this.groupBox1.Controls.Add(this.pageItemListView);
            this.groupBox1.ForeColor = System.Drawing.SystemColors.ActiveBorder;
            this.groupBox1.Location = new System.Drawing.Point(437, 46);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(351, 290);
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "登録内容（登録件数X件）";
            // 
            // btm_btn
            // 
            this.btm_btn.Image = ((System.Drawing.Image)(resources.GetObject("btm_btn.Image")));
            this.btm_btn.Location = new System.Drawing.Point(317, 134);
            this.btm_btn.Name = "btm_btn";
            this.btm_btn.Size = new System.Drawing.Size(25, 28);
            this.btm_btn.TabIndex = 2;
            this.btm_btn.UseVisualStyleBackColor = true;
            this.btm_btn.Click += new System.EventHandler(this.Btm_btn_Click);
            // 
            // up_btn
            // 
            this.up_btn.Image = ((System.Drawing.Image)(resources.GetObject("up_btn.Image")));
            this.up_btn.Location = new System.Drawing.Point(317, 100);
            this.up_btn.Name = "up_btn";
            this.up_btn.Size = new System.Drawing.Size(25, 28);
            this.up_btn.TabIndex = 1;
            this.up_btn.UseVisualStyleBackColor = true;
            this.up_btn.Click += new System.EventHandler(this.Up_btn_Click);
            // 
            // pageItemListView
            // 
            this.pageItemListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.printType,
            this.label,
            this.content});
            this.pageItemListView.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.pageItemListView.FullRowSelect = true;
            this.pageItemListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.pageItemListView.HideSelection = false;
            this.pageItemListView.LabelWrap = false;
            this.pageItemListView.Location = new System.Drawing.Point(12, 18);
            this.pageItemListView.Name = "pageItemListView";
            this.pageItemListView.Size = new System.Drawing.Size(299, 260);
            this.pageItemListView.TabIndex = 0;
            this.pageItemListView.UseCompatibleStateImageBehavior = false;
            this.pageItemListView.View = System.Windows.Forms.View.Details;
            this.pageItemListView.DoubleClick += new System.EventHandler(this.Del_btn_Click);
            // 
            // printType
            // 
            this.printType.Width = 50;
            // 
            // label
            // 
            this.label.Width = 250;
            // 
            // remove_btn
            // 
            this.remove_btn.BackColor = System.Drawing.SystemColors.Control;
            this.remove_btn.Image = ((System.Drawing.Image)(resources.GetObject("remove_btn.Image")));
            this.remove_btn.Location = new System.Drawing.Point(410, 180);
            this.remove_btn.Margin = new System.Windows.Forms.Padding(0);
            this.remove_btn.Name = "remove_btn";
            this.remove_btn.Size = new System.Drawing.Size(22, 28);
            this.remove_btn.TabIndex = 13;
            this.remove_btn.UseVisualStyleBackColor = false;
            this.remove_btn.Click += new System.EventHandler(this.Del_btn_Click);
            // 
            // add_btn
            // 
            this.add_btn.BackColor = System.Drawing.SystemColors.Control;
            this.add_btn.FlatAppearance.BorderSize = 0;
            this.add_btn.Image = ((System.Drawing.Image)(resources.GetObject("add_btn.Image")));
            this.add_btn.Location = new System.Drawing.Point(410, 146);
            this.add_btn.Margin = new System.Windows.Forms.Padding(0);
            this.add_btn.Name = "add_btn";
            this.add_btn.Size = new System.Drawing.Size(22, 28);
            this.add_btn.TabIndex = 12;
            this.add_btn.UseVisualStyleBackColor = false;
            this.add_btn.Click += new System.EventHandler(this.Add_btn_Click);
            // 
            // RegistPrintSetDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 384);
            this.Controls.Add(this.remove_btn);
            this.Controls.Add(this.add_btn);
            this.Controls.Add(this.cancel_btn);
            this.Controls.Add(this.save_btn);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.registName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegistPrintSetDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "登録設定";
            this.Load += new System.EventHandler(this.RegistPrintSetDlg_Load);
            this.tabControl1.ResumeLayout(false);
            this.soubaPanel.ResumeLayout(false);
            this.soubaPanel.PerformLayout();
            this.chartPanel.ResumeLayout(false);
            this.chartPanel.PerformLayout();
            this.textPanel.ResumeLayout(false);
            this.textPanel.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox registName;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage soubaPanel;
        private System.Windows.Forms.TabPage chartPanel;
        private System.Windows.Forms.TabPage textPanel;
        private System.Windows.Forms.ComboBox textCombo;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button save_btn;
        private System.Windows.Forms.Button cancel_btn;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox stockTypeCombo;
        private System.Windows.Forms.ComboBox soubaCombo;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox ashiTypeCombo;
        private System.Windows.Forms.ListBox soubaListBox;
        private System.Windows.Forms.ListBox stockListBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox dlvmTypeCombo;
        private System.Windows.Forms.ListView pageItemListView;
        private System.Windows.Forms.ColumnHeader printType;
        private System.Windows.Forms.ColumnHeader label;
        private System.Windows.Forms.Button add_btn;
        private System.Windows.Forms.ColumnHeader content;
        private System.Windows.Forms.Button remove_btn;
        private System.Windows.Forms.Button btm_btn;
        private System.Windows.Forms.Button up_btn;
        private System.Windows.Forms.ListView literalListView;
        private System.Windows.Forms.ColumnHeader refcd;
        private System.Windows.Forms.ColumnHeader sum;
    }
}
