using System;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// Stores dividends chart settings.
    /// </summary>
    [Serializable]
    public class DividendsChartSettings : ChartSettingsBase
    {
        private bool _IncludeTax;
        private bool _Interest;
        private bool _Other;
        /// <summary>
        /// Payment in lieu and withholding tax default to true, unlike the other three flags, so a
        /// new settings object already includes those adjustments.
        /// </summary>
        private bool _AddPaymentInLieu = true;
        private bool _WithholdingTax = true;

        /// <summary>
        /// Field initialisers supply all defaults; the constructor adds nothing, and a
        /// parameterless one is kept for serialisation.
        /// </summary>
        public DividendsChartSettings()
        {
        }

        /// <summary>
        /// Gets or sets whether to include taxes.
        /// </summary>
        public bool IncludeTax
        {
            get => _IncludeTax;
            // Each setter passes its own nameof so the notification names the exact property that
            // changed.
            set => ChangeAndNotify(ref _IncludeTax, value, nameof(IncludeTax));
        }

        /// <summary>
        /// Gets or sets whether to add payment in lieu to the dividend amount.
        /// </summary>
        public bool AddPaymentInLieu
        {
            get => _AddPaymentInLieu;
            set => this.ChangeAndNotify(ref _AddPaymentInLieu, value, nameof(AddPaymentInLieu));
        }

        /// <summary>
        /// Gets or sets whether to subtract the withholding tax from the dividend total amount.
        /// </summary>
        public bool WithholdingTax
        {
            get => _WithholdingTax;
            set => this.ChangeAndNotify(ref _WithholdingTax, value, nameof(WithholdingTax));
        }

        /// <summary>
        /// Gets or sets whether to include interest cashflows.
        /// </summary>
        public bool Interest
        {
            get => _Interest;
            set => this.ChangeAndNotify(ref _Interest, value, nameof(Interest));
        }

        /// <summary>
        /// Gets or sets whether to include other cashflows.
        /// </summary>
        public bool Other
        {
            get => _Other;
            set => this.ChangeAndNotify(ref _Other, value, nameof(Other));
        }
    }
}
