using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.DockPanels;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Base of the dock contents opened from the navigator and the menus; the panel title is the
    /// content's Text. progressPanel1 is shown over the content while it loads its data.
    /// </summary>
    public class PriraTorBaseDockContent : PriraTorDockBaseUserControl, ILayoutSourceProvider
    {
        protected readonly IUpdateService _UpdateService;
        protected PanelControl progressPanel1;
        private readonly Label _ProgressLabel = new Label { Dock = DockStyle.Top, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };

        public PriraTorBaseDockContent()
        {
            progressPanel1 = new PanelControl { Name = "progressPanel1", Visible = false, Size = new System.Drawing.Size(246, 66), Anchor = AnchorStyles.None };
            progressPanel1.Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Bottom });
            progressPanel1.Controls.Add(_ProgressLabel);
            Controls.Add(progressPanel1);
        }

        public PriraTorBaseDockContent(IUpdateService updateService) : this()
        {
            _UpdateService = updateService;
        }

        public override string PanelText
        {
            get { return Text; }
        }

        /// <summary>
        /// The selection shown in the properties panel when this content is activated; it is
        /// computed when the panel reads it.
        /// </summary>
        public AccountValueHolder GetLayoutSource()
        {
            var holder = new AccountValueHolder();
            holder.SetValueFactory(GetSelection);
            return holder;
        }

        protected virtual Dictionary<AccountExt, Dictionary<string, object>> GetSelection()
        {
            return null;
        }

        protected void StartProgress(string text)
        {
            _ProgressLabel.Text = string.IsNullOrEmpty(text) ? StringResources.GetChReportGenerationInProgress() : text;
            progressPanel1.Location = new System.Drawing.Point((Width - progressPanel1.Width) / 2, (Height - progressPanel1.Height) / 2);
            progressPanel1.Visible = true;
            progressPanel1.BringToFront();
        }

        protected void EndProgress()
        {
            progressPanel1.Visible = false;
        }
    }
}
