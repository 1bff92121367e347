using System;

namespace PriraTor.Plugin.Model.RealTime
{
	/// <summary>
	/// Live quote connection obtained from IRealTimePlugin.GetConnection. Dispose ends it, and
	/// events arrive only for instruments passed to Subscribe.
	/// </summary>
	public interface IRealTimeConnection : IDisposable
	{
		/// <summary>
		/// Event is raised when a new end of minute quotes is posted for an instrument
		/// </summary>
		event EventHandler<RealTimeEventArgs> RealTimeEvent;

		/// <summary>
		/// Start receiving RealTimeEvent for the instrument.
		/// </summary>
		void Subscribe(Instrument instrument);

		/// <summary>
		/// Remove RealTimeEvent subscription for the instrument
		/// </summary>
		void Unsubscribe(Instrument instrument);
	}
}
