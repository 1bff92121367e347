/*
 * Binds trading plan views to a list whose changes reach the database. OnAddingNew creates and
 * stores a default plan, EndNew saves the committed row, and RemoveItem deletes the plan before
 * dropping its row.
 */
using System.Collections.Generic;
using System.ComponentModel;

using PriraTor.Framework.DbServices;

namespace PriraTor.View
{
	public class TradingPlanViewBindingList : BindingList<TradingPlanView>
	{
		readonly IViewFactory					dbt;
		readonly ITradingPlanDatabaseService	dbu;

		public TradingPlanViewBindingList( IList<TradingPlanView> t, IViewFactory viewFactory, ITradingPlanDatabaseService tradingPlanDatabaseService )
									:	base( t )
		{
			AllowNew								=	true;
			AllowRemove								=	true;
			AllowEdit								=	true;

			dbt										=	viewFactory;
			dbu										=	tradingPlanDatabaseService;
		}

		protected override object AddNewCore()
		{
			return base.AddNewCore();
		}
        
        protected override void InsertItem( int index, TradingPlanView item )
		{
			base.InsertItem( index, item );
		}

		protected override void RemoveItem( int index )
		{
			var list								= Items[index];

			// The database delete runs first, so if it throws, the row stays in the list.
			dbu.DeleteTradingPlan( list.Entity );

			base.RemoveItem( index );
		}


		protected override void OnAddingNew( AddingNewEventArgs e )
		{
			// The plan is stored before the row is committed. Cancelling the new row goes through
			// RemoveItem, which deletes it again.
			var newEntity							= dbu.Create( "Plan", "Plan" );

			e.NewObject								= dbt.CreateTradingPlanView( newEntity );
		}


		public override void EndNew( int itemIndex )
		{
			// A negative index names no row, so nothing is saved.
			if( itemIndex > -1 )
				dbu.Update( this[ itemIndex ].Entity );
		
			base.EndNew( itemIndex );
		}
	}
}
