namespace zenlezo
{
    partial class QuoteForm
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public System.Windows.Forms.CheckBox chkExchange;
        private System.Windows.Forms.Label lblTargetDate;
        private System.Windows.Forms.Label lblRefname;
        private System.Windows.Forms.ContextMenuStrip cmsQuote;
        private EpForm.DoubleBufferingPanel pnlQuote;
        private EpForm.DoubleBufferingPanel pnlHeader;
    }
}
