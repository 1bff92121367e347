/*
 * Serializable holder for two opaque byte arrays, layout data and panel data, which are stored and
 * returned exactly as they are set.
 */
using System;

namespace PriraTor.ServiceModel
{
	#region SavedState

	[Serializable]
	public sealed class SavedState
	{
		private byte[] _LayoutData;
		private byte[] _PanelData;

		public byte[] LayoutData
		{
			get
			{
				return this._LayoutData;
			}

			set
			{
				this._LayoutData = value;
			}
		}

		public byte[] PanelData
		{
			get
			{
				return this._PanelData;
			}

			set
			{
				this._PanelData = value;
			}
		}

	}

	#endregion
}
