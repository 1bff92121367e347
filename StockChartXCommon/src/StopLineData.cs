/*
 * Bindable data for a stop line: price, restriction direction and stroke brush. Each setter raises
 * PropertyChanged through ChangeAndNotify only on a real change, with this instance as sender.
 */
#nullable enable
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;


namespace StockChartXCommon {
	/// <summary>
	/// Modelクラスのひな形
	/// </summary>
	public class StopLineData : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler? PropertyChanged;

		private double mPrice;
		public double Price {
			get => this.mPrice;
			set {
								PropertyChanged.ChangeAndNotify(ref this.mPrice, value,
							   () => this.Price);
			}
		}

		private Restriction mRestriction;
		public Restriction Restriction {
			get => this.mRestriction;
			set {
								PropertyChanged.ChangeAndNotify(ref this.mRestriction, value,
							   () => this.Restriction);
			}
		}

		private Brush mStroke;
		public Brush Stroke {
			get => this.mStroke;
			set {
				PropertyChanged.ChangeAndNotify(ref this.mStroke, value,
							   () => this.Stroke);
			}
		}

	
		public StopLineData()
		{ }
	}

	public enum Restriction
	{ Up, Down, UP = Up, DOWN = Down }
}
