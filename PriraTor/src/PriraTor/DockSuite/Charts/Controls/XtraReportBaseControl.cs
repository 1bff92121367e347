/*
 * Base for DevExpress user controls that draw from a settings object of type T and a data
 * provider. Assigning Settings subscribes to its PropertyChanged, so any settings change calls
 * Redraw, which forwards to the subclass's OnRedraw. Dispose removes that subscription before
 * disposing the components container.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using DevExpress.XtraEditors;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.Providers;

namespace PriraTor.DockSuite.Charts.Controls
{
	public abstract class XtraReportBaseControl<T> : XtraUserControl, ISupportInitialize where T : ChartSettingsBase
	{
		protected T _Settings;

		private ISubPanelDataProvider _DataProvider;

		private IContainer components;

		/// <summary>
		/// Captured at construction, so tasks scheduled here run on the synchronization context
		/// current then; constructing where no context exists makes
		/// FromCurrentSynchronizationContext throw.
		/// </summary>
		protected TaskScheduler _UIScheduler = TaskScheduler.FromCurrentSynchronizationContext();

		public T Settings
		{
			protected get
			{
				return _Settings;
			}
			set
			{
				if (_Settings != null)
				{
					_Settings.PropertyChanged -= SettingsPropertyChanged;
				}
				_Settings = value;
				if (_Settings != null)
				{
					// Removing before adding keeps one handler when the same settings object is
					// assigned twice. The previous settings object is unsubscribed before the
					// new one is stored.
					_Settings.PropertyChanged -= SettingsPropertyChanged;
					_Settings.PropertyChanged += SettingsPropertyChanged;
				}
			}
		}

		public ISubPanelDataProvider DataProvider
		{
			protected get
			{
				return _DataProvider;
			}
			set
			{
				_DataProvider = value;
			}
		}

		public XtraReportBaseControl()
		{
			InitializeComponent();
		}

		private void SettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Runs on whichever thread raised PropertyChanged, so OnRedraw must handle non-UI
			// threads.
			Redraw();
		}

		public virtual void UnsubscribeEvents()
		{
		}

		public void Redraw()
		{
			OnRedraw();
		}

		protected abstract void OnRedraw();

		/// <summary>
		/// Initialization is not deferred, so settings changes made during initialization redraw
		/// immediately.
		/// </summary>
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _Settings != null)
			{
				_Settings.PropertyChanged -= SettingsPropertyChanged;
			}
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
	}
}
