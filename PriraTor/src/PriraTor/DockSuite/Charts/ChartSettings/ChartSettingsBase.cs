using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// Base of the chart settings: raises PropertyChanged for the bound chart and settings editors,
    /// and serializes the settings to the XML string kept in the panel state.
    /// </summary>
    [Serializable]
    public class ChartSettingsBase : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void ChangeAndNotify<TValue>(ref TValue field, TValue value, string propertyName)
        {
            if (EqualityComparer<TValue>.Default.Equals(field, value))
                return;
            field = value;
            OnPropertyChanged(propertyName);
        }

        public static string Serialize<T>(T settings) where T : ChartSettingsBase
        {
            if (settings == null)
                return null;
            using (var writer = new StringWriter())
            {
                new XmlSerializer(settings.GetType()).Serialize(writer, settings);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Returns null when the text is not a serialized T.
        /// </summary>
        public static T Deserialize<T>(string text) where T : ChartSettingsBase
        {
            try
            {
                using (var reader = new StringReader(text))
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
