namespace zenlezo
{
    partial class ChartFrm
    {
        /// <summary>
        /// 必要なデザイナー変数です。（Dispose は ChartFrm.FontSaveAndPrint.cs）
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelTop = new System.Windows.Forms.Panel();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.colDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colOpen = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colHigh = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colLow = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colClose = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnChartCnf = new System.Windows.Forms.Button();
            this.panelCtrl = new System.Windows.Forms.Panel();
            this.cbChartDist = new System.Windows.Forms.ComboBox();
            this.cbChartType = new System.Windows.Forms.ComboBox();
            this.cbDispCount = new System.Windows.Forms.ComboBox();
            this.lblDispCount = new System.Windows.Forms.Label();
            this.btnStockChg = new System.Windows.Forms.Button();
            this.btnChartPlus = new System.Windows.Forms.Button();
            this.btnIndicator = new System.Windows.Forms.Button();
            this.btnScale = new System.Windows.Forms.Button();
            this.btnDataList = new System.Windows.Forms.Button();
            this.btnAlert = new System.Windows.Forms.Button();
            this.btnReload = new System.Windows.Forms.Button();
            this.cbDatePriceDisp = new System.Windows.Forms.CheckBox();
            this.cbDispTips = new System.Windows.Forms.CheckBox();
            this.cbLine = new System.Windows.Forms.CheckBox();
            this.cbExplan = new System.Windows.Forms.CheckBox();
            this.cbComment = new System.Windows.Forms.CheckBox();
            this.cbArticle = new System.Windows.Forms.CheckBox();
            this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
            this.panelChart = new System.Windows.Forms.Panel();
            this.chartPnl = new Steema.TeeChart.TChart();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.commentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.drawLine1 = new Steema.TeeChart.Tools.DrawLine(this.chartPnl.Chart);
            this.cursorTool1 = new Steema.TeeChart.Tools.CursorTool(this.chartPnl.Chart);
            this.panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panelCtrl.SuspendLayout();
            this.panelChart.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.dataGridView1);
            this.panelTop.Controls.Add(this.btnChartCnf);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(784, 24);
            this.panelTop.TabIndex = 0;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridView1.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridView1.ColumnHeadersVisible = false;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colDate,
            this.colTime,
            this.colOpen,
            this.colHigh,
            this.colLow,
            this.colClose});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(48, 0);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dataGridView1.Size = new System.Drawing.Size(736, 24);
            this.dataGridView1.TabIndex = 1;
            this.dataGridView1.TabStop = false;
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // colDate
            // 
            this.colDate.Name = "colDate";
            this.colDate.ReadOnly = true;
            // 
            // colTime
            // 
            this.colTime.Name = "colTime";
            this.colTime.ReadOnly = true;
            // 
            // colOpen
            // 
            this.colOpen.Name = "colOpen";
            this.colOpen.ReadOnly = true;
            // 
            // colHigh
            // 
            this.colHigh.Name = "colHigh";
            this.colHigh.ReadOnly = true;
            // 
            // colLow
            // 
            this.colLow.Name = "colLow";
            this.colLow.ReadOnly = true;
            // 
            // colClose
            // 
            this.colClose.Name = "colClose";
            this.colClose.ReadOnly = true;
            // 
            // btnChartCnf
            // 
            this.btnChartCnf.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnChartCnf.Location = new System.Drawing.Point(0, 0);
            this.btnChartCnf.Name = "btnChartCnf";
            this.btnChartCnf.Size = new System.Drawing.Size(48, 24);
            this.btnChartCnf.TabIndex = 0;
            this.btnChartCnf.Text = "設定";
            this.btnChartCnf.UseVisualStyleBackColor = true;
            this.btnChartCnf.Click += new System.EventHandler(this.BtnChartCnf_Click);
            // 
            // panelCtrl
            // 
            this.panelCtrl.Controls.Add(this.cbChartDist);
            this.panelCtrl.Controls.Add(this.cbChartType);
            this.panelCtrl.Controls.Add(this.lblDispCount);
            this.panelCtrl.Controls.Add(this.cbDispCount);
            this.panelCtrl.Controls.Add(this.btnStockChg);
            this.panelCtrl.Controls.Add(this.btnChartPlus);
            this.panelCtrl.Controls.Add(this.btnIndicator);
            this.panelCtrl.Controls.Add(this.btnScale);
            this.panelCtrl.Controls.Add(this.btnDataList);
            this.panelCtrl.Controls.Add(this.btnAlert);
            this.panelCtrl.Controls.Add(this.btnReload);
            this.panelCtrl.Controls.Add(this.cbDatePriceDisp);
            this.panelCtrl.Controls.Add(this.cbDispTips);
            this.panelCtrl.Controls.Add(this.cbLine);
            this.panelCtrl.Controls.Add(this.cbExplan);
            this.panelCtrl.Controls.Add(this.cbComment);
            this.panelCtrl.Controls.Add(this.cbArticle);
            this.panelCtrl.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelCtrl.Location = new System.Drawing.Point(0, 24);
            this.panelCtrl.Name = "panelCtrl";
            this.panelCtrl.Size = new System.Drawing.Size(784, 52);
            this.panelCtrl.TabIndex = 1;
            // 
            // cbChartDist
            // 
            this.cbChartDist.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbChartDist.Location = new System.Drawing.Point(4, 3);
            this.cbChartDist.Name = "cbChartDist";
            this.cbChartDist.Size = new System.Drawing.Size(80, 20);
            this.cbChartDist.TabIndex = 0;
            this.cbChartDist.SelectionChangeCommitted += new System.EventHandler(this.CbChartDist_SelectionChangeCommitted);
            // 
            // cbChartType
            // 
            this.cbChartType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbChartType.Location = new System.Drawing.Point(88, 3);
            this.cbChartType.Name = "cbChartType";
            this.cbChartType.Size = new System.Drawing.Size(88, 20);
            this.cbChartType.TabIndex = 1;
            this.cbChartType.SelectionChangeCommitted += new System.EventHandler(this.CbChartType_SelectionChangeCommitted);
            // 
            // lblDispCount
            // 
            this.lblDispCount.AutoSize = true;
            this.lblDispCount.Location = new System.Drawing.Point(182, 7);
            this.lblDispCount.Name = "lblDispCount";
            this.lblDispCount.Size = new System.Drawing.Size(29, 12);
            this.lblDispCount.TabIndex = 2;
            this.lblDispCount.Text = "本数";
            // 
            // cbDispCount
            // 
            this.cbDispCount.Items.AddRange(new object[] {
            "10",
            "30",
            "50",
            "100",
            "150",
            "200",
            "300",
            "500"});
            this.cbDispCount.Location = new System.Drawing.Point(214, 3);
            this.cbDispCount.MaxLength = 3;
            this.cbDispCount.Name = "cbDispCount";
            this.cbDispCount.Size = new System.Drawing.Size(52, 20);
            this.cbDispCount.TabIndex = 3;
            this.cbDispCount.DropDown += new System.EventHandler(this.CbDispCount_DropDown);
            this.cbDispCount.SelectionChangeCommitted += new System.EventHandler(this.CbDispCount_SelectionChangeCommitted);
            this.cbDispCount.DropDownClosed += new System.EventHandler(this.CbDispCount_DropDownClosed);
            this.cbDispCount.Enter += new System.EventHandler(this.CbDispCount_Enter);
            this.cbDispCount.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CbDispCount_KeyPress);
            this.cbDispCount.Leave += new System.EventHandler(this.CbDispCount_Leave);
            // 
            // btnStockChg
            // 
            this.btnStockChg.Location = new System.Drawing.Point(272, 2);
            this.btnStockChg.Name = "btnStockChg";
            this.btnStockChg.Size = new System.Drawing.Size(68, 22);
            this.btnStockChg.TabIndex = 4;
            this.btnStockChg.Text = "銘柄変更";
            this.btnStockChg.UseVisualStyleBackColor = true;
            this.btnStockChg.Click += new System.EventHandler(this.BtnStockChg_Click);
            // 
            // btnChartPlus
            // 
            this.btnChartPlus.Location = new System.Drawing.Point(342, 2);
            this.btnChartPlus.Name = "btnChartPlus";
            this.btnChartPlus.Size = new System.Drawing.Size(80, 22);
            this.btnChartPlus.TabIndex = 5;
            this.btnChartPlus.Text = "チャートプラス";
            this.btnChartPlus.UseVisualStyleBackColor = true;
            this.btnChartPlus.Click += new System.EventHandler(this.BtnChartPlus_Click);
            // 
            // btnIndicator
            // 
            this.btnIndicator.Location = new System.Drawing.Point(424, 2);
            this.btnIndicator.Name = "btnIndicator";
            this.btnIndicator.Size = new System.Drawing.Size(76, 22);
            this.btnIndicator.TabIndex = 6;
            this.btnIndicator.Text = "指標";
            this.btnIndicator.UseVisualStyleBackColor = true;
            this.btnIndicator.Click += new System.EventHandler(this.BtnIndicator_Click);
            // 
            // btnScale
            // 
            this.btnScale.Location = new System.Drawing.Point(502, 2);
            this.btnScale.Name = "btnScale";
            this.btnScale.Size = new System.Drawing.Size(64, 22);
            this.btnScale.TabIndex = 7;
            this.btnScale.Text = "目盛設定";
            this.btnScale.UseVisualStyleBackColor = true;
            this.btnScale.Click += new System.EventHandler(this.BtnScale_Click);
            // 
            // btnDataList
            // 
            this.btnDataList.Location = new System.Drawing.Point(568, 2);
            this.btnDataList.Name = "btnDataList";
            this.btnDataList.Size = new System.Drawing.Size(68, 22);
            this.btnDataList.TabIndex = 8;
            this.btnDataList.Text = "データ一覧";
            this.btnDataList.UseVisualStyleBackColor = true;
            this.btnDataList.Click += new System.EventHandler(this.BtnDataList_Click);
            // 
            // btnAlert
            // 
            this.btnAlert.Location = new System.Drawing.Point(638, 2);
            this.btnAlert.Name = "btnAlert";
            this.btnAlert.Size = new System.Drawing.Size(64, 22);
            this.btnAlert.TabIndex = 9;
            this.btnAlert.Text = "アラート";
            this.btnAlert.UseVisualStyleBackColor = true;
            this.btnAlert.Click += new System.EventHandler(this.BtnAlert_Click);
            // 
            // btnReload
            // 
            this.btnReload.Location = new System.Drawing.Point(704, 2);
            this.btnReload.Name = "btnReload";
            this.btnReload.Size = new System.Drawing.Size(60, 22);
            this.btnReload.TabIndex = 10;
            this.btnReload.Text = "再読込";
            this.btnReload.UseVisualStyleBackColor = true;
            this.btnReload.Click += new System.EventHandler(this.BtnReload_Click);
            // 
            // cbDatePriceDisp
            // 
            this.cbDatePriceDisp.AutoSize = true;
            this.cbDatePriceDisp.Location = new System.Drawing.Point(6, 30);
            this.cbDatePriceDisp.Name = "cbDatePriceDisp";
            this.cbDatePriceDisp.Size = new System.Drawing.Size(84, 16);
            this.cbDatePriceDisp.TabIndex = 11;
            this.cbDatePriceDisp.Text = "高値・安値";
            this.cbDatePriceDisp.UseVisualStyleBackColor = true;
            this.cbDatePriceDisp.CheckedChanged += new System.EventHandler(this.CbDatePriceDisp_CheckedChanged);
            // 
            // cbDispTips
            // 
            this.cbDispTips.AutoSize = true;
            this.cbDispTips.Location = new System.Drawing.Point(98, 30);
            this.cbDispTips.Name = "cbDispTips";
            this.cbDispTips.Size = new System.Drawing.Size(54, 16);
            this.cbDispTips.TabIndex = 12;
            this.cbDispTips.Text = "ヒント";
            this.cbDispTips.UseVisualStyleBackColor = true;
            this.cbDispTips.CheckedChanged += new System.EventHandler(this.CbDispTips_CheckedChanged);
            // 
            // cbLine
            // 
            this.cbLine.AutoSize = true;
            this.cbLine.Location = new System.Drawing.Point(160, 30);
            this.cbLine.Name = "cbLine";
            this.cbLine.Size = new System.Drawing.Size(48, 16);
            this.cbLine.TabIndex = 13;
            this.cbLine.Text = "ライン";
            this.cbLine.UseVisualStyleBackColor = true;
            this.cbLine.CheckedChanged += new System.EventHandler(this.CbLine_CheckedChanged);
            // 
            // cbExplan
            // 
            this.cbExplan.AutoSize = true;
            this.cbExplan.Location = new System.Drawing.Point(216, 30);
            this.cbExplan.Name = "cbExplan";
            this.cbExplan.Size = new System.Drawing.Size(48, 16);
            this.cbExplan.TabIndex = 14;
            this.cbExplan.Text = "説明";
            this.cbExplan.UseVisualStyleBackColor = true;
            this.cbExplan.CheckedChanged += new System.EventHandler(this.CbExplan_CheckedChanged);
            // 
            // cbComment
            // 
            this.cbComment.AutoSize = true;
            this.cbComment.Location = new System.Drawing.Point(272, 30);
            this.cbComment.Name = "cbComment";
            this.cbComment.Size = new System.Drawing.Size(60, 16);
            this.cbComment.TabIndex = 15;
            this.cbComment.Text = "コメント";
            this.cbComment.UseVisualStyleBackColor = true;
            this.cbComment.CheckedChanged += new System.EventHandler(this.CbComment_CheckedChanged);
            // 
            // cbArticle
            // 
            this.cbArticle.AutoSize = true;
            this.cbArticle.Location = new System.Drawing.Point(340, 30);
            this.cbArticle.Name = "cbArticle";
            this.cbArticle.Size = new System.Drawing.Size(48, 16);
            this.cbArticle.TabIndex = 16;
            this.cbArticle.Text = "解説";
            this.cbArticle.UseVisualStyleBackColor = true;
            this.cbArticle.CheckedChanged += new System.EventHandler(this.CbArticle_CheckedChanged);
            // 
            // hScrollBar1
            // 
            this.hScrollBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hScrollBar1.Location = new System.Drawing.Point(0, 444);
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Size = new System.Drawing.Size(784, 17);
            this.hScrollBar1.TabIndex = 3;
            this.hScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.HScrollBar1_Scroll);
            // 
            // panelChart（chartPnlの上端を0にする）
            // 
            this.panelChart.Controls.Add(this.chartPnl);
            this.panelChart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelChart.Location = new System.Drawing.Point(0, 76);
            this.panelChart.Name = "panelChart";
            this.panelChart.Size = new System.Drawing.Size(784, 368);
            this.panelChart.TabIndex = 2;
            // 
            // chartPnl
            // 
            this.chartPnl.ContextMenuStrip = null;
            this.chartPnl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartPnl.Location = new System.Drawing.Point(0, 0);
            this.chartPnl.Name = "chartPnl";
            this.chartPnl.Size = new System.Drawing.Size(784, 368);
            this.chartPnl.TabIndex = 0;
            this.chartPnl.BeforeDraw += this.ChartPnl_BeforeDraw;
            this.chartPnl.BeforeDrawAxes += this.ChartPnl_BeforeDrawAxes;
            this.chartPnl.BeforeDrawSeries += this.ChartPnl_BeforeDrawSeries;
            this.chartPnl.AfterDraw += this.ChartPnl_AfterDraw;
            this.chartPnl.VisibleChanged += new System.EventHandler(this.ChartPnl_VisibleChanged);
            this.chartPnl.SizeChanged += new System.EventHandler(this.ChartPnl_SizeChanged);
            this.chartPnl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Chart_Click);
            this.chartPnl.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Chart_ClickOff);
            this.chartPnl.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Mouse_Move);
            this.chartPnl.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.Chart_MouseWheel);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.commentToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(137, 92);
            this.contextMenuStrip1.Opened += new System.EventHandler(this.ContextMenuStrip1_Opened);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.deleteToolStripMenuItem.Text = "削除";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.DeleteToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.pasteToolStripMenuItem.Text = "貼り付け";
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.PasteToolStripMenuItem_Click);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.copyToolStripMenuItem.Text = "コピー";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.CopyToolStripMenuItem_Click);
            // 
            // commentToolStripMenuItem
            // 
            this.commentToolStripMenuItem.Name = "commentToolStripMenuItem";
            this.commentToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.commentToolStripMenuItem.Text = "コメント";
            this.commentToolStripMenuItem.Click += new System.EventHandler(this.CommentToolStripMenuItem_Click);
            // 
            // cursorTool1
            // 
            this.cursorTool1.FollowMouse = true;
            // 
            // drawLine1
            // 
            this.drawLine1.Select += this.DrawLine1_Select;
            this.drawLine1.DraggedLine += this.drawLine1_DraggedLine;
            // 
            // ChartFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 461);
            this.Controls.Add(this.panelChart);
            this.Controls.Add(this.hScrollBar1);
            this.Controls.Add(this.panelCtrl);
            this.Controls.Add(this.panelTop);
            this.Name = "ChartFrm";
            this.Text = "チャート";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ChartFrm_FormClosed);
            this.Load += new System.EventHandler(this.ChartFrm_Load);
            this.Shown += new System.EventHandler(this.ChartFrm_Shown);
            this.ResizeBegin += new System.EventHandler(this.ChartFrm_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.ChartFrm_ResizeEnd);
            this.Move += new System.EventHandler(this.ChartFrm_Move);
            this.Resize += new System.EventHandler(this.ChartFrm_Resize);
            this.SizeChanged += new System.EventHandler(this.ChartFrm_SizeChanged);
            this.panelTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panelCtrl.ResumeLayout(false);
            this.panelCtrl.PerformLayout();
            this.panelChart.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDate;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn colOpen;
        private System.Windows.Forms.DataGridViewTextBoxColumn colHigh;
        private System.Windows.Forms.DataGridViewTextBoxColumn colLow;
        private System.Windows.Forms.DataGridViewTextBoxColumn colClose;
        private System.Windows.Forms.Button btnChartCnf;
        private System.Windows.Forms.Panel panelCtrl;
        private System.Windows.Forms.ComboBox cbChartDist;
        private System.Windows.Forms.ComboBox cbChartType;
        private System.Windows.Forms.ComboBox cbDispCount;
        private System.Windows.Forms.Label lblDispCount;
        private System.Windows.Forms.Button btnStockChg;
        private System.Windows.Forms.Button btnChartPlus;
        private System.Windows.Forms.Button btnIndicator;
        private System.Windows.Forms.Button btnScale;
        private System.Windows.Forms.Button btnDataList;
        private System.Windows.Forms.Button btnAlert;
        private System.Windows.Forms.Button btnReload;
        private System.Windows.Forms.CheckBox cbDatePriceDisp;
        private System.Windows.Forms.CheckBox cbDispTips;
        private System.Windows.Forms.CheckBox cbLine;
        private System.Windows.Forms.CheckBox cbExplan;
        private System.Windows.Forms.CheckBox cbComment;
        private System.Windows.Forms.CheckBox cbArticle;
        private System.Windows.Forms.HScrollBar hScrollBar1;
        private System.Windows.Forms.Panel panelChart;
        private Steema.TeeChart.TChart chartPnl;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem commentToolStripMenuItem;
        private Steema.TeeChart.Tools.DrawLine drawLine1;
        private Steema.TeeChart.Tools.CursorTool cursorTool1;
    }
}
