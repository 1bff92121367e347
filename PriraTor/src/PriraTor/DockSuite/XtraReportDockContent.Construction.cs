/*
 * Report dock panel constructor that passes the update service to the base and builds the
 * designer-made settings flyout.
 */
#region Using Directives

using PriraTor.ServiceModel;

#endregion

namespace PriraTor.DockSuite
{
	public partial class XtraReportDockContent : PriraTorSubDockContentBase
	{
		#region Construction and destruction

		public XtraReportDockContent(IUpdateService updateService) : base(updateService)
		{
			InitializeComponent();
		}

		#endregion
	}
}
