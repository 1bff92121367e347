/*
 * Settings for the number-of-positions chart. Unlike most sibling settings, both setters are
 * written out by hand. Each compares before storing and raises OnPropertyChanged with a string
 * literal, and that literal must match the property name for listeners to react.
 */
using System;
using System.Xml.Serialization;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    [Serializable]
    public class NumberOfPositionsChartSettings : ChartSettingsBase
    {
        private bool _AreaLine;
        private int _Transparency = 135;

        #region Properties

        public bool AreaLine
        {
            get { return _AreaLine; }
            set
            {
                if (_AreaLine != value)
                {
                    _AreaLine = value;
                    OnPropertyChanged("AreaLine");
                }
            }
        }

        public int Transparency
        {
            get { return _Transparency; }
            set
            {
                if (_Transparency == value)
                {
                    return;
                }

                // Transparency is held to 0..255. For example, 300 is stored as 255 and -5 as 0,
                // and the notification is raised only if the stored value changes.
                if (value > 255)
                {
                    value = 255;
                }
                else if (value < 0)
                {
                    value = 0;
                }
                if (_Transparency == value)
                {
                    return;
                }
                _Transparency = value;
                OnPropertyChanged("Transparency");
            }
        }

        #endregion
    }
}
