namespace zenlezo
{
    partial class RegistPrintListDlg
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegistPrintListDlg));
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.registListBox = new System.Windows.Forms.ListBox();
            this.del_btn = new System.Windows.Forms.Button();
            this.edit_btn = new System.Windows.Forms.Button();
            this.new_btn = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.printDefListView = new System.Windows.Forms.ListView();
            this.printType = new System.Windows.Forms.ColumnHeader();
            this.label = new System.Windows.Forms.ColumnHeader();
            this.content = new System.Windows.Forms.ColumnHeader();
            this.print_btn = new System.Windows.Forms.Button();
            this.preview_btn = new System.Windows.Forms.Button();
            this.apply_btn = new System.Windows.Forms.Button();
            this.ok_btn = new System.Windows.Forms.Button();
            this.targetDate = new System.Windows.Forms.DateTimePicker();
            this.cancel_btn = new System.Windows.Forms.Button();
            this.page_btn = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(33, 15);
            this.label1.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(125, 18);
            this.label1.TabIndex = 0;
            this.label1.Text = "印刷対象日付：";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.registListBox);
            this.groupBox1.Controls.Add(this.del_btn);
            this.groupBox1.Controls.Add(this.edit_btn);
            this.groupBox1.Controls.Add(this.new_btn);
            this.groupBox1.Location = new System.Drawing.Point(20, 80);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.groupBox1.Size = new System.Drawing.Size(390, 314);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "登録一覧";
            // 
            // registListBox
            // 
            this.registListBox.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.registListBox.FormattingEnabled = true;
            this.registListBox.ItemHeight = 18;
            this.registListBox.Location = new System.Drawing.Point(22, 27);
            this.registListBox.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.registListBox.Name = "registListBox";
            this.registListBox.Size = new System.Drawing.Size(342, 220);
            this.registListBox.TabIndex = 7;
            this.registListBox.Click += new System.EventHandler(this.RegistList_Click);
            this.registListBox.DoubleClick += new System.EventHandler(this.Edit_btn_Click);
            // 
            // del_btn
            // 
            this.del_btn.Location = new System.Drawing.Point(262, 262);
            this.del_btn.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.del_btn.Name = "del_btn";
            this.del_btn.Size = new System.Drawing.Size(108, 34);
            this.del_btn.TabIndex = 6;
            this.del_btn.Text = "削除";
            this.del_btn.UseVisualStyleBackColor = true;
            this.del_btn.Click += new System.EventHandler(this.Del_btn_Click);
            // 
            // edit_btn
            // 
            this.edit_btn.Location = new System.Drawing.Point(143, 262);
            this.edit_btn.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.edit_btn.Name = "edit_btn";
            this.edit_btn.Size = new System.Drawing.Size(108, 34);
            this.edit_btn.TabIndex = 5;
            this.edit_btn.Text = "変更";
            this.edit_btn.UseVisualStyleBackColor = true;
            this.edit_btn.Click += new System.EventHandler(this.Edit_btn_Click);
            // 
            // new_btn
            // 
            this.new_btn.Location = new System.Drawing.Point(25, 262);
            this.new_btn.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.new_btn.Name = "new_btn";
            this.new_btn.Size = new System.Drawing.Size(108, 34);
            this.new_btn.TabIndex = 4;
            this.new_btn.Text = "新規";
            this.new_btn.UseVisualStyleBackColor = true;
            this.new_btn.Click += new System.EventHandler(this.New_btn_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.printDefListView);
            this.groupBox2.Location = new System.Drawing.Point(440, 80);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.groupBox2.Size = new System.Drawing.Size(497, 314);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "登録内容（登録件数３件）";
            // 
            // printDefListView
            // 
            this.printDefListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.printType,
            this.label,
            this.content});
            this.printDefListView.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.printDefListView.FullRowSelect = true;
            this.printDefListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.printDefListView.HideSelection = false;
            this.printDefListView.Location = new System.Drawing.Point(25, 27);
            this.printDefListView.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.printDefListView.MultiSelect = false;
            this.printDefListView.Name = "printDefListView";
            this.printDefListView.Size = new System.Drawing.Size(444, 220);
            this.printDefListView.TabIndex = 0;
            this.printDefListView.UseCompatibleStateImageBehavior = false;
            this.printDefListView.View = System.Windows.Forms.View.Details;
            this.printDefListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.printDefListView_ItemSelectionChanged);
            this.printDefListView.DoubleClick += new System.EventHandler(this.Edit_btn_Click);
            // 
            // printType
            // 
            this.printType.Text = "printType";
            // 
            // label
            // 
            this.label.Width = 178;
            // 
            // content
            // 
            this.content.Width = 183;
            // 
            // print_btn
            // 
            this.print_btn.Location = new System.Drawing.Point(50, 402);
            this.print_btn.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.print_btn.Name = "print_btn";
            this.print_btn.Size = new System.Drawing.Size(125, 34);
            this.print_btn.TabIndex = 6;
            this.print_btn.Text = "印刷(&P)";
            this.print_btn.UseVisualStyleBackColor = true;
            this.print_btn.Click += new System.EventHandler(this.Print_btn_Click);
            // 
            // preview_btn
            // 
            this.preview_btn.Location = new System.Drawing.Point(180, 402);
            this.preview_btn.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.preview_btn.Name = "preview_btn";
            this.preview_btn.Size = new System.Drawing.Size(125, 34);
            this.preview_btn.TabIndex = 7;
            this.preview_btn.Text = "プレビュー(&V)";
            this.preview_btn.UseVisualStyleBackColor = true;
            this.preview_btn.Click += new System.EventHandler(this.Preview_btn_Click);
            // 
            // apply_btn
            // 
            this.apply_btn.Enabled = false;
            this.apply_btn.Location = new System.Drawing.Point(538, 402);
            this.apply_btn.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.apply_btn.Name = "apply_btn";
            this.apply_btn.Size = new System.Drawing.Size(125, 34);
            this.apply_btn.TabIndex = 8;
            this.apply_btn.Text = "適用(&S)";
            this.apply_btn.UseVisualStyleBackColor = true;
            this.apply_btn.Click += new System.EventHandler(this.Apply_btn_Click);
            // 
            // ok_btn
            // 
            this.ok_btn.Enabled = false;
            this.ok_btn.Location = new System.Drawing.Point(667, 402);
            this.ok_btn.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.ok_btn.Name = "ok_btn";
            this.ok_btn.Size = new System.Drawing.Size(125, 34);
            this.ok_btn.TabIndex = 9;
            this.ok_btn.Text = "OK(&O)";
            this.ok_btn.UseVisualStyleBackColor = true;
            this.ok_btn.Click += new System.EventHandler(this.Ok_btn_Click);
            // 
            // targetDate
            // 
            this.targetDate.Location = new System.Drawing.Point(42, 39);
            this.targetDate.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.targetDate.Name = "targetDate";
            this.targetDate.Size = new System.Drawing.Size(331, 25);
            this.targetDate.TabIndex = 13;
            // 
            // cancel_btn
            // 
            this.cancel_btn.Location = new System.Drawing.Point(803, 402);
            this.cancel_btn.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.cancel_btn.Name = "cancel_btn";
            this.cancel_btn.Size = new System.Drawing.Size(133, 34);
            this.cancel_btn.TabIndex = 14;
            this.cancel_btn.Text = "キャンセル(&C)";
            this.cancel_btn.UseVisualStyleBackColor = true;
            this.cancel_btn.Click += new System.EventHandler(this.Cancel_btn_Click);
            // 
            // page_btn
            // 
            this.page_btn.Location = new System.Drawing.Point(310, 402);
            this.page_btn.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.page_btn.Name = "page_btn";
            this.page_btn.Size = new System.Drawing.Size(125, 34);
            this.page_btn.TabIndex = 15;
            this.page_btn.Text = "ページ設定";
            this.page_btn.UseVisualStyleBackColor = true;
            this.page_btn.Click += new System.EventHandler(this.Page_btn_Click);
            // 
            // RegistPrintListDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(963, 456);
            this.Controls.Add(this.page_btn);
            this.Controls.Add(this.cancel_btn);
            this.Controls.Add(this.targetDate);
            this.Controls.Add(this.ok_btn);
            this.Controls.Add(this.apply_btn);
            this.Controls.Add(this.preview_btn);
            this.Controls.Add(this.print_btn);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegistPrintListDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "登録印刷";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button del_btn;
        private System.Windows.Forms.Button edit_btn;
        private System.Windows.Forms.Button new_btn;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button print_btn;
        private System.Windows.Forms.Button preview_btn;
        private System.Windows.Forms.Button apply_btn;
        private System.Windows.Forms.Button ok_btn;
        private System.Windows.Forms.ListView printDefListView;
        private System.Windows.Forms.DateTimePicker targetDate;
        private System.Windows.Forms.ColumnHeader printType;
        private System.Windows.Forms.ColumnHeader label;
        private System.Windows.Forms.ColumnHeader content;
        private System.Windows.Forms.ListBox registListBox;
        private System.Windows.Forms.Button cancel_btn;
        private System.Windows.Forms.Button page_btn;
    }
}
