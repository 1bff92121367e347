/*
 * Base for the content controls hosted in PriraTor dock panels, supplying the tab title, lifecycle
 * hooks and the saving of per-control state as a single string. SaveControlStates lets a subclass
 * fill a key/value dictionary through SaveState and then encodes it. RestoreState decodes such a
 * string and passes the dictionary to InitState. The protected helpers read single values from
 * that dictionary and run an action only when the key is present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace PriraTor.DockPanels
{
    public abstract class PriraTorDockBaseUserControl:XtraUserControl
    {
        private IDockablePanel _ParentDockPanel;
        private IContainer components;

        #region Window Title
        public abstract string PanelText
        {
            get;
        }
        #endregion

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

        #region public methods

        public IDockablePanel GetDockPanel()
        {
            return _ParentDockPanel;
        }

        public void SetDockPanel(IDockablePanel parent)
        {
            _ParentDockPanel = parent;
        }
        #endregion


        #region public methods

        /// <summary>
        /// restore the control from the state values
        /// </summary>
        /// <param name="state"></param>
        internal virtual void InitState(IDictionary<String, String> state)
        {
        }

        /// <summary>
        /// update the values of the state dictionary with values
        /// that are used to revert to the current state
        /// </summary>
        internal virtual void SaveState(IDictionary<String, String> state)
        {

        }

        /// <summary>
        /// convert the state set into a serializable string
        /// </summary>
        /// <returns></returns>
        public String SaveControlStates()
        {
            var state = new Dictionary<String, String>();
            try
            {
                // Whatever SaveState added before an exception is still encoded below, so a
                // failing subclass yields a partial state rather than none.
                this.SaveState(state);
            }
            catch (Exception e)
            {
                UiFeedbackHost.ShowExceptionReport(e);
            }
            return ToSerializedString(state);
        }

        /// <summary>
        /// read the state from a serialized string
        /// </summary>
        /// <param name="serializedState"></param>
        public void RestoreState(String serializedState)
        {
            try
            {
                var Parameter = FromSerializedString(serializedState);
                // Any exception from InitState is swallowed, so a bad or outdated state string
                // changes the control only as far as InitState got before it threw.
                InitState(Parameter);
            }
            catch (Exception)
            {
                // State not serializable, ignored.
            }
        }


        private static String ToSerializedString(IDictionary<String, String> state)
        {
            StringBuilder SB = new StringBuilder();

            foreach (KeyValuePair<String, String> Item in state)
            {
                // Blank values are dropped, so on restore their keys are absent and GetStateValue
                // returns null for them.
                if (String.IsNullOrWhiteSpace(Item.Value)) continue;

                String Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(Item.Value));

                // Each entry becomes key:Base64(UTF-8 value), with entries joined by commas; for
                // example, {Zoom=1.5} gives Zoom:MS41. Base64 text contains neither ':' nor ',',
                // so values cannot break the format.
                SB.Append(Item.Key).Append(':').Append(Value).Append(',');
            }

            return SB.ToString().TrimEnd(',');
        }

        private static IDictionary<String, String> FromSerializedString(String text)
        {
            var ret = new Dictionary<String, String>();

            try
            {
                if (String.IsNullOrWhiteSpace(text))
                {
                    return ret;
                }

                // Splitting on both separators yields alternating key and value tokens, which are
                // read in pairs below. An odd token count makes Tokens[i + 1] throw, and the catch
                // then returns the pairs read so far.
                var Tokens = text.Split(new[] { ':', ',' }, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < Tokens.Length; i += 2)
                {
                    var Key = Tokens[i];
                    var Value = Tokens[i + 1];

                    ret[Key] = Encoding.UTF8.GetString(Convert.FromBase64String(Value));
                }
            }
            catch (Exception)
            {

            }

            return ret;
        }


        protected static String GetStateValue(IDictionary<String, String> state, String key)
        {
            string Value;
            state.TryGetValue(key, out Value);
            return Value;
        }

        protected static void InvokeStateValue(IDictionary<String, String> state, String key, Action<String> action)
        {
            String Value = GetStateValue(state, key);
            if (Value != null)
            {
                action(Value);
            }
        }

        /// <summary>
        /// Writes any exception from the lookup or the action to Trace, and rethrows it with its
        /// original stack only when propagateException is true.
        /// </summary>
        protected static void SafeInvokeStateValue(IDictionary<String, String> state, String key, Action<String> action, bool propagateException)
        {
            try
            {
                InvokeStateValue(state, key, action);
            }
            catch (Exception e)
            {
                String ExceptionStr = e.ToString();
                System.Diagnostics.Trace.WriteLine(ExceptionStr);
                if (propagateException) throw;
            }
        }
        #endregion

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
    }
}
