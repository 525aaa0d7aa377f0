namespace zenlezo
{
    partial class TickerForm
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
            this.components = new System.ComponentModel.Container();
            this.pnlBrand = new System.Windows.Forms.Panel();
            this.tmrBrand1 = new System.Windows.Forms.Timer(this.components);
            this.tmrBrand2 = new System.Windows.Forms.Timer(this.components);
            this.btnBrand = new System.Windows.Forms.Button();
            this.pnlPrice = new System.Windows.Forms.Panel();
            this.lblPrice3 = new zenlezo.ItemLabel();
            this.lblPrice2 = new zenlezo.ItemLabel();
            this.lblPrice1 = new zenlezo.ItemLabel();
            this.pnlNews = new System.Windows.Forms.Panel();
            this.btnNews = new System.Windows.Forms.Button();
            this.tmrNews1 = new System.Windows.Forms.Timer(this.components);
            this.tmrNews2 = new System.Windows.Forms.Timer(this.components);
            this.cmsMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.設定ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.終了ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlPrice.SuspendLayout();
            this.cmsMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBrand
            // 
            this.pnlBrand.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlBrand.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlBrand.Location = new System.Drawing.Point(52, 20);
            this.pnlBrand.Name = "pnlBrand";
            this.pnlBrand.Size = new System.Drawing.Size(970, 22);
            this.pnlBrand.TabIndex = 1;
            this.pnlBrand.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseDown);
            this.pnlBrand.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseMove);
            this.pnlBrand.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseUp);
            // 
            // tmrBrand1
            // 
            this.tmrBrand1.Interval = 60;
            this.tmrBrand1.Tick += new System.EventHandler(this.tmrBrand_Tick);
            // 
            // tmrBrand2
            // 
            this.tmrBrand2.Tick += new System.EventHandler(this.tmrBrand_Tick);
            // 
            // btnBrand
            // 
            this.btnBrand.Location = new System.Drawing.Point(7, 20);
            this.btnBrand.Name = "btnBrand";
            this.btnBrand.Size = new System.Drawing.Size(39, 22);
            this.btnBrand.TabIndex = 5;
            this.btnBrand.TabStop = false;
            this.btnBrand.Text = "<";
            this.btnBrand.UseVisualStyleBackColor = true;
            this.btnBrand.Click += new System.EventHandler(this.btnBrand_Click);
            // 
            // pnlPrice
            // 
            this.pnlPrice.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlPrice.Controls.Add(this.lblPrice3);
            this.pnlPrice.Controls.Add(this.lblPrice2);
            this.pnlPrice.Controls.Add(this.lblPrice1);
            this.pnlPrice.Location = new System.Drawing.Point(52, 0);
            this.pnlPrice.Name = "pnlPrice";
            this.pnlPrice.Size = new System.Drawing.Size(970, 20);
            this.pnlPrice.TabIndex = 10;
            this.pnlPrice.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseDown);
            this.pnlPrice.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseMove);
            this.pnlPrice.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseUp);
            // 
            // lblPrice3
            // 
            this.lblPrice3.AutoSize = true;
            this.lblPrice3.Font = new System.Drawing.Font("メイリオ", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblPrice3.Item = null;
            this.lblPrice3.Location = new System.Drawing.Point(523, 1);
            this.lblPrice3.Name = "lblPrice3";
            this.lblPrice3.Size = new System.Drawing.Size(302, 17);
            this.lblPrice3.TabIndex = 3;
            this.lblPrice3.Text = "ドル建て(ロコ・ロンドン)※ 1,272.35 -1.35 (14:46:23)";
            this.lblPrice3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblPrice3.UseMnemonic = false;
            this.lblPrice3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseDown);
            this.lblPrice3.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseMove);
            this.lblPrice3.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseUp);
            // 
            // lblPrice2
            // 
            this.lblPrice2.AutoSize = true;
            this.lblPrice2.Font = new System.Drawing.Font("メイリオ", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblPrice2.Item = null;
            this.lblPrice2.Location = new System.Drawing.Point(238, 1);
            this.lblPrice2.Name = "lblPrice2";
            this.lblPrice2.Size = new System.Drawing.Size(247, 17);
            this.lblPrice2.TabIndex = 2;
            this.lblPrice2.Text = "日経平均株価 22,086.08 -191.37 (14:45:45)";
            this.lblPrice2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblPrice2.UseMnemonic = false;
            this.lblPrice2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseDown);
            this.lblPrice2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseMove);
            this.lblPrice2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseUp);
            // 
            // lblPrice1
            // 
            this.lblPrice1.AutoSize = true;
            this.lblPrice1.Font = new System.Drawing.Font("メイリオ", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblPrice1.Item = null;
            this.lblPrice1.Location = new System.Drawing.Point(0, 1);
            this.lblPrice1.Name = "lblPrice1";
            this.lblPrice1.Size = new System.Drawing.Size(204, 17);
            this.lblPrice1.TabIndex = 1;
            this.lblPrice1.Text = "米ドル／円 111.85 -0.22 (14:43:05)";
            this.lblPrice1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblPrice1.UseMnemonic = false;
            this.lblPrice1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseDown);
            this.lblPrice1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseMove);
            this.lblPrice1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseUp);
            // 
            // pnlNews
            // 
            this.pnlNews.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlNews.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlNews.Location = new System.Drawing.Point(52, 43);
            this.pnlNews.Name = "pnlNews";
            this.pnlNews.Size = new System.Drawing.Size(970, 22);
            this.pnlNews.TabIndex = 11;
            this.pnlNews.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseDown);
            this.pnlNews.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseMove);
            this.pnlNews.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseUp);
            // 
            // btnNews
            // 
            this.btnNews.Location = new System.Drawing.Point(7, 43);
            this.btnNews.Name = "btnNews";
            this.btnNews.Size = new System.Drawing.Size(39, 22);
            this.btnNews.TabIndex = 12;
            this.btnNews.TabStop = false;
            this.btnNews.Text = "<";
            this.btnNews.UseVisualStyleBackColor = true;
            this.btnNews.Click += new System.EventHandler(this.btnNews_Click);
            // 
            // tmrNews1
            // 
            this.tmrNews1.Interval = 60;
            this.tmrNews1.Tick += new System.EventHandler(this.tmrNews_Tick);
            // 
            // tmrNews2
            // 
            this.tmrNews2.Tick += new System.EventHandler(this.tmrNews_Tick);
            // 
            // cmsMenu
            // 
            this.cmsMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.設定ToolStripMenuItem,
            this.終了ToolStripMenuItem});
            this.cmsMenu.Name = "cmsMenu";
            this.cmsMenu.Size = new System.Drawing.Size(99, 48);
            // 
            // 設定ToolStripMenuItem
            // 
            this.設定ToolStripMenuItem.Name = "設定ToolStripMenuItem";
            this.設定ToolStripMenuItem.Size = new System.Drawing.Size(98, 22);
            this.設定ToolStripMenuItem.Text = "設定";
            this.設定ToolStripMenuItem.Click += new System.EventHandler(this.settingToolStripMenuItem_Click);
            // 
            // 終了ToolStripMenuItem
            // 
            this.終了ToolStripMenuItem.Name = "終了ToolStripMenuItem";
            this.終了ToolStripMenuItem.Size = new System.Drawing.Size(98, 22);
            this.終了ToolStripMenuItem.Text = "終了";
            this.終了ToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // TickerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1022, 74);
            this.ContextMenuStrip = this.cmsMenu;
            this.ControlBox = false;
            this.Controls.Add(this.btnNews);
            this.Controls.Add(this.pnlNews);
            this.Controls.Add(this.pnlPrice);
            this.Controls.Add(this.btnBrand);
            this.Controls.Add(this.pnlBrand);
            this.Name = "TickerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TickerForm_FormClosing);
            this.Load += new System.EventHandler(this.TickerForm_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TickerForm_MouseUp);
            this.pnlPrice.ResumeLayout(false);
            this.pnlPrice.PerformLayout();
            this.cmsMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel pnlBrand;
        private System.Windows.Forms.Timer tmrBrand1;
        private System.Windows.Forms.Timer tmrBrand2;
        private System.Windows.Forms.Button btnBrand;
        private System.Windows.Forms.Panel pnlPrice;
        private System.Windows.Forms.Panel pnlNews;
        private System.Windows.Forms.Button btnNews;
        private System.Windows.Forms.Timer tmrNews1;
        private System.Windows.Forms.Timer tmrNews2;
        private ItemLabel lblPrice3;
        private ItemLabel lblPrice2;
        private ItemLabel lblPrice1;
        private System.Windows.Forms.ContextMenuStrip cmsMenu;
        private System.Windows.Forms.ToolStripMenuItem 設定ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 終了ToolStripMenuItem;
    }
}
