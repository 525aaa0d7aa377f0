namespace zenlezo
{
    partial class QuoteForm
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージドリソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.QuoteCloseHandler(this, this.mstRefcd);
                Log4e.dbg("開放した", "相場表");
                if (lstDrawInfo != null)
                {
                    lstDrawInfo.Clear();
                    Log4e.dbg("全データ項目を削除", "相場表");
                }
                if (dbuff != null)
                {
                    dbuff.Dispose();
                    Log4e.dbg("表示用ダブルバッファ破棄", "相場表");
                }
                if (hbuff != null)
                {
                    hbuff.Dispose();
                    Log4e.dbg("ヘッダ用ダブルバッファ破棄", "相場表");
                }
                if (commonFont != null)
                {
                    commonFont.Dispose();
                    Log4e.dbg("通常用フォン破棄", "相場表");
                }
                if (ctrlFont != null)
                {
                    ctrlFont.Dispose();
                    Log4e.dbg("表示用フォン破棄", "相場表");
                }
                if (refnamFont != null)
                {
                    refnamFont.Dispose();
                    Log4e.dbg("ヘッダ用フォン破棄", "相場表");
                }
                if (cmsQuote != null)
                {
                    cmsQuote.Dispose();
                    Log4e.dbg("表示用メニュー破棄", "相場表");
                }
                if (components != null)
                {
                    components.Dispose();
                    Log4e.dbg("残りのコンポーネントを開放した", "相場表");
                }
                Log4e.dbg("QuoteForm.Dispose", "相場表");
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(zenlezo.QuoteForm));
            this.pnlHeader = new EpForm.DoubleBufferingPanel();
            this.chkExchange = new System.Windows.Forms.CheckBox();
            this.lblTargetDate = new System.Windows.Forms.Label();
            this.lblRefname = new System.Windows.Forms.Label();
            this.pnlQuote = new EpForm.DoubleBufferingPanel();
            this.cmsQuote = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.pnlQuote.SuspendLayout();
            this.SuspendLayout();
            // 
            // baseTimer
            // 
            this.baseTimer.Tick += new System.EventHandler(this.baseTimer_Tick);
            // 
            // pnlHeader
            // 
            this.pnlHeader.Location = new System.Drawing.Point(0, 24);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(0, 0);
            this.pnlHeader.TabIndex = 4;
            this.pnlHeader.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlHeader_Paint);
            // 
            // chkExchange
            // 
            this.chkExchange.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkExchange.AutoCheck = false;
            this.chkExchange.AutoSize = true;
            this.chkExchange.BackColor = System.Drawing.Color.DimGray;
            this.chkExchange.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.chkExchange.FlatAppearance.BorderSize = 2;
            this.chkExchange.FlatAppearance.CheckedBackColor = System.Drawing.Color.Gold;
            this.chkExchange.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.chkExchange.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkExchange.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.chkExchange.Location = new System.Drawing.Point(450, 15);
            this.chkExchange.Margin = new System.Windows.Forms.Padding(2);
            this.chkExchange.Name = "chkExchange";
            this.chkExchange.Padding = new System.Windows.Forms.Padding(2);
            this.chkExchange.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkExchange.Size = new System.Drawing.Size(151, 24);
            this.chkExchange.TabIndex = 8;
            this.chkExchange.Text = "1日前為替使用";
            this.chkExchange.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkExchange.UseVisualStyleBackColor = false;
            // 
            // lblTargetDate
            // 
            this.lblTargetDate.BackColor = System.Drawing.Color.DimGray;
            this.lblTargetDate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblTargetDate.ForeColor = System.Drawing.Color.Yellow;
            this.lblTargetDate.Location = new System.Drawing.Point(164, 16);
            this.lblTargetDate.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblTargetDate.Name = "lblTargetDate";
            this.lblTargetDate.Padding = new System.Windows.Forms.Padding(2);
            this.lblTargetDate.Size = new System.Drawing.Size(115, 23);
            this.lblTargetDate.TabIndex = 10;
            this.lblTargetDate.Click += new System.EventHandler(this.lblTargetDate_Click);
            // 
            // lblRefname
            // 
            this.lblRefname.ForeColor = System.Drawing.SystemColors.Control;
            this.lblRefname.Location = new System.Drawing.Point(13, 16);
            this.lblRefname.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblRefname.Name = "lblRefname";
            this.lblRefname.Size = new System.Drawing.Size(147, 23);
            this.lblRefname.TabIndex = 9;
            this.lblRefname.Click += new System.EventHandler(this.lblTargetDate_Click);
            // 
            // pnlQuote
            // 
            this.pnlQuote.ContextMenuStrip = this.cmsQuote;
            this.pnlQuote.Controls.Add(this.chkExchange);
            this.pnlQuote.Controls.Add(this.lblTargetDate);
            this.pnlQuote.Controls.Add(this.lblRefname);
            this.pnlQuote.Location = new System.Drawing.Point(0, 49);
            this.pnlQuote.Name = "pnlQuote";
            this.pnlQuote.Size = new System.Drawing.Size(605, 288);
            this.pnlQuote.TabIndex = 11;
            this.pnlQuote.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlQuote_Paint);
            // 
            // cmsQuote
            // 
            this.cmsQuote.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.cmsQuote.Name = "cmsQuote";
            this.cmsQuote.Size = new System.Drawing.Size(61, 4);
            // 
            // QuoteForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(605, 318);
            this.Controls.Add(this.pnlQuote);
            this.Controls.Add(this.pnlHeader);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "QuoteForm";
            this.ResizeRedraw = true;
            this.Text = "QuoteForm";
            this.ResizeBegin += new System.EventHandler(this.QuoteForm_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.QuoteForm_ResizeEnd);
            this.Move += new System.EventHandler(this.QuoteForm_Move);
            this.Shown += new System.EventHandler(this.QuoteForm_Shown);
            this.pnlQuote.ResumeLayout(false);
            this.pnlQuote.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.CheckBox chkExchange;
        private System.Windows.Forms.Label lblTargetDate;
        private System.Windows.Forms.Label lblRefname;
        private System.Windows.Forms.ContextMenuStrip cmsQuote;
        private EpForm.DoubleBufferingPanel pnlQuote;
        private EpForm.DoubleBufferingPanel pnlHeader;
    }
}
