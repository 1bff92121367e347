namespace PriraTor.DockSuite.Charts.Controls
{
    partial class RiskMetricsGridBaseControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // RiskMetricsGridBaseControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "RiskMetricsGridBaseControl";
            this.Size = new System.Drawing.Size(577, 319);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
