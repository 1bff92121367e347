/*
 * Base form for chart dock panels that passes the update service on and builds the designer-made
 * flyout and panels.
 */
#region Using Directives

using PriraTor.ServiceModel;

#endregion

namespace PriraTor.DockSuite
{
	public partial class XtraChartDockContentForm : PriraTorSubDockContentBase
	{
		#region Construction and destruction

		public XtraChartDockContentForm(IUpdateService updateService) : base(updateService)
		{
			InitializeComponent();
		}

		#endregion
	}
}
