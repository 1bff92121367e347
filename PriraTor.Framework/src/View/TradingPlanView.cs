/*
 * Wraps one trading plan for data binding. Name and description edits go straight to the plan, and
 * the line list is built through the view factory.
 */
using System.ComponentModel;

using PriraTor.Common;
using PriraTor.Framework.DbServices;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.View
{
	public class TradingPlanView : ViewBase<ITradingPlan>, IEditableObject
	{
		readonly IViewFactory						dbs;
		public TradingPlanView( ITradingPlan plan, IViewFactory viewFactory)
								:	base( plan )
		{
			dbs							=	viewFactory;
		}

		public string Name
		{
			get { return _Entity.Name; }
			set { _Entity.Name	= value; }
		}

		public string Description
		{
			get { return _Entity.Description; }
			set { _Entity.Description = value; }
		}

		public ITradingPlan						TradingPlan				=> _Entity;

		/// <summary>
		/// Each read asks the factory again for a list built from the plan's lines and ID.
		/// </summary>
		public BindingList<TradingPlanLineDefinitionView> Lines
							=>	dbs.CreateTradingPlanLineDefinitionViewBindingList( _Entity.Lines, _Entity.ID );


		public override string ToString()
		{
			return Name;
		}


		/// <summary>
		/// Edits write straight to the plan, so these methods do nothing and cancelling cannot undo
		/// them.
		/// </summary>
		void IEditableObject.BeginEdit()
		{}

		void IEditableObject.CancelEdit()
		{}

		void IEditableObject.EndEdit()
		{}
	}
}
