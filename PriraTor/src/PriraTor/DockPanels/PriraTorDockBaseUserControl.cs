/*
 * Serves as the base class for every view hosted in a dock panel. It keeps a reference back to the
 * hosting panel and turns the view's state into a single string and back. SerializeState asks the
 * subclass's SaveState to fill a key/value dictionary, then joins the entries as key:base64 pairs
 * separated by commas. DeserializeState splits such a string and passes the dictionary to
 * InitState. Both directions swallow their failures, so a broken state leaves the view unrestored
 * instead of stopping layout loading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using DevExpress.XtraBars.Docking;

namespace PriraTor.DockPanels
{
    public abstract class PriraTorDockBaseUserControl : DevExpress.XtraEditors.XtraUserControl
    {
        private IDockPanelHost _DockPanel;
        private IContainer components;

        public abstract string PanelText { get; }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }

        public virtual void UIShown()
        {
        }

        public virtual void CleanTemporaryValues()
        {
        }

        public virtual void CleanUp()
        {
        }

        public IDockPanelHost GetDockPanel()
        {
            return _DockPanel;
        }

        public void SetDockPanel(IDockPanelHost panel)
        {
            _DockPanel = panel;
        }

        #region Serialize UIController state

        /// <summary>
        /// If SaveState throws, the exception goes to AppServices.ctm and whatever entries were
        /// added before the failure are still joined and returned.
        /// </summary>
        public string SerializeState()
        {
            IDictionary<string, string> values = new Dictionary<string, string>();

            try
            {
                SaveState(values);
            }
            catch (Exception ex)
            {
                AppServices.ctm(ex);
            }

            return ConcatDictString(values);
        }

        /// <summary>
        /// All errors are swallowed, so InitState may see a partial dictionary or not run at all.
        /// </summary>
        public void DeserializeState(string states)
        {
            try
            {
                IDictionary<string, string> values = SplitDictString(states);
                InitState(values);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Values are Base64-encoded UTF-8, so they may safely contain ':' or ','. Keys are written
        /// as-is and must not contain either character. Null or whitespace values are dropped. For
        /// example, {"Zoom":"1.5", "Col":""} becomes "Zoom:MS41", and the trailing comma is
        /// trimmed.
        /// </summary>
        private static string ConcatDictString(IDictionary<string, string> data)
        {

            StringBuilder result = new StringBuilder();

            foreach (KeyValuePair<string, string> pair in data)
            {
                if (string.IsNullOrWhiteSpace(pair.Value))
                {
                    continue;
                }

                string base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(pair.Value));

                result.Append(pair.Key).Append(':').Append(base64).Append(',');
            }

            return result.ToString().TrimEnd(',');
        }

        private static IDictionary<string, string> SplitDictString(string values)
        {

            Dictionary<string, string> result = new Dictionary<string, string>();

            try
            {
                // Null, empty or whitespace input gives an empty dictionary.
                if (string.IsNullOrWhiteSpace(values))
                {
                    return result;
                }

                // Splitting on both separators gives alternating key and value tokens. An odd
                // count makes the last i + 1 index throw, and bad Base64 throws too. Either way
                // the catch returns the pairs decoded so far. A repeated key keeps its last value.
                string[] splitted = values.Split(new[] {':', ','}, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < splitted.Length; i += 2)
                {
                    string key = splitted[i];
                    string val = splitted[i + 1];
                    result[key] = Encoding.UTF8.GetString(Convert.FromBase64String(val));
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        internal virtual void InitState(IDictionary<string, string> values)
        {
        }

        internal virtual void SaveState(IDictionary<string, string> values)
        {
        }

        protected static string GetStateValue(IDictionary<string, string> values, string name)
        {
            values.TryGetValue(name, out string ret);
            return ret;
        }

        /// <summary>
        /// The action runs only when the key is present. Keys dropped for having blank values are
        /// therefore never restored, and the control keeps its current value.
        /// </summary>
        protected static void ApplyStateValue(IDictionary<string, string> values, string key,
            Action<string> restoreValueAction)
        {
            string value = GetStateValue(values, key);
            if (value != null)
            {
                restoreValueAction(value);
            }
        }

        /// <summary>
        /// Writes the full exception text to Trace. The rethrow keeps the original stack when
        /// throwException is set; otherwise the failure is ignored.
        /// </summary>
        protected static void TryApplyStateValue(IDictionary<string, string> values, string key, Action<string> restoreValueAction,
            bool throwException)
        {
            try
            {
                ApplyStateValue(values, key, restoreValueAction);
            }
            catch (Exception ex)
            {
                string msg = ex.ToString();
                Trace.WriteLine(msg);
                if (throwException)
                {
                    throw;
                }
            }
        }

        #endregion

        #region Implementation

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "PriraTorDockBaseUserControl";
            this.Size = new System.Drawing.Size(1043, 593);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
