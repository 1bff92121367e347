/*
 * Shows a trading plan filter as a clickable text label and lets the user edit it in a selector
 * dialog. The exclude-mode switch decides whether each operation reads and writes the Include or
 * the Exclude side of the plan settings. A click replaces that side's plan list with the dialog's
 * choice and rebuilds the links, and BuildSegments turns the stored IDs into text and links by
 * resolving each ID to a plan name. SetFilterSettings must be called before clicks or flag access,
 * because both dereference the settings.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PriraTor.Database.Extensibility.Model;
using PriraTor.DomainModel;
using PriraTor.Framework.DbServices;
using PriraTor.ObjectModel;

internal sealed class TradingPlanLinkLabel : CompositeLinkLabel, IFlaggable
{
	private FilterSettings filterSettings;

	private bool excludeMode;

	public void SetFilterSettings(FilterSettings a)
	{
		filterSettings = a;
	}

	public bool IsExcludeMode()
	{
		return excludeMode;
	}

	public void SetExcludeMode(bool a)
	{
		excludeMode = a;
	}

	public override void OnLinkClicked(object a)
	{
		FilterSettings.TradingPlanFilterSettings tradingPlanFilterSettings = (excludeMode ? filterSettings.TradingPlanSettings.Exclude : filterSettings.TradingPlanSettings.Include);
		// The position is captured before the dialog opens so the dialog appears where the user
		// clicked.
		Point mousePosition = Control.MousePosition;
		using (TradingPlanSelectorForm selectorForm = new TradingPlanSelectorForm(AppState.Resolve<ITradingPlanDatabaseService>(), tradingPlanFilterSettings, excludeMode))
		{
			selectorForm.Location = mousePosition;
			if (selectorForm.ShowDialog(this) == DialogResult.OK)
			{
				if (!excludeMode)
				{
					// Only the include side records the dialog's all-selected state; both branches
					// replace the stored IDs rather than merging them.
					tradingPlanFilterSettings.SetAll(selectorForm.IsAllSelected());
					tradingPlanFilterSettings.GetItems().Clear();
					tradingPlanFilterSettings.GetItems().AddRange(selectorForm.GetSelectedPlanIds());
				}
				else
				{
					tradingPlanFilterSettings.GetItems().Clear();
					tradingPlanFilterSettings.GetItems().AddRange(selectorForm.GetSelectedPlanIds());
				}
				try
				{
					// InLayout stays true while the links are rebuilt, and finally resets it even
					// if rebuilding throws.
					InLayout = true;
					UpdateLinks();
				}
				finally
				{
					InLayout = false;
				}
			}
		}
	}

	protected override void BuildSegments()
	{
		PlanNameResolver resolver = new PlanNameResolver();
		if (filterSettings == null)
		{
			base.BuildSegments();
			return;
		}
		List<LinkLabel.Link> list = new List<LinkLabel.Link>();
		// All plans are loaded once per rebuild, so each ID lookup scans this array instead of
		// querying again.
		resolver.plans = AppState.Resolve<ITradingPlanDatabaseService>().GetAll();
		PlainText = CompositeLinkLabel.BuildText<long>(list, EnumerateSegments(), (excludeMode ? filterSettings.TradingPlanSettings.Exclude : filterSettings.TradingPlanSettings.Include), GetAllString(), GetNoneString(), GetAddWholeString(), resolver.ResolvePlanName);
		LinkList.Clear();
		foreach (LinkLabel.Link item in list)
		{
			LinkList.Add(item);
		}
	}

	bool IFlaggable.GetFlag()
	{
		if (excludeMode)
		{
			return filterSettings.TradingPlanSettings.Exclude.IsEnabled();
		}
		return filterSettings.TradingPlanSettings.Include.IsEnabled();
	}

	void IFlaggable.SetFlag(bool a)
	{
		if (excludeMode)
		{
			filterSettings.TradingPlanSettings.Exclude.SetEnabled(a);
			return;
		}
		filterSettings.TradingPlanSettings.Include.SetEnabled(a);
	}

	private void InitializeComponent()
	{
		SuspendLayout();
		AllString = StringResources.GetFsAllTradingPlans();
		ResumeLayout(false);
	}

	private sealed class PlanNameResolver
	{
		public ITradingPlan[] plans;

		internal object ResolvePlanName(object a)
		{
			// Linear search by ID. The argument must be a boxed long, and an ID with no matching
			// plan resolves to an empty string.
			foreach (ITradingPlan plan in plans)
			{
				if (plan.ID == (long)a)
				{
					return plan.Name;
				}
			}
			return string.Empty;
		}
	}
}
