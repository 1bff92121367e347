// Splitter state of a SplitContainerControl kept while the control is resized (called by the chart dock contents).
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraEditors;

namespace TDPExtension.Framework
{
    public static class SplitContainerControlExtensions
    {
        private class SplitState
        {
            public int Position;
            public Size Size;
            public EventHandler PanelResized;
            public EventHandler Resized;
        }

        private static readonly Dictionary<SplitContainerControl, SplitState> States = new Dictionary<SplitContainerControl, SplitState>();

        // Saves the splitter position when it is moved and puts it back when the control is resized.
        public static void ImplementSaveState(this SplitContainerControl split)
        {
            if (States.ContainsKey(split))
                return;
            var state = new SplitState { Position = split.SplitterPosition, Size = split.Size };
            state.PanelResized = (s, e) =>
            {
                if (split.Size == state.Size)
                    state.Position = split.SplitterPosition;
            };
            state.Resized = (s, e) =>
            {
                split.SplitterPosition = state.Position;
                state.Size = split.Size;
            };
            split.Panel1.SizeChanged += state.PanelResized;
            split.SizeChanged += state.Resized;
            States[split] = state;
        }

        public static void RemoveSaveState(this SplitContainerControl split)
        {
            SplitState state;
            if (!States.TryGetValue(split, out state))
                return;
            split.Panel1.SizeChanged -= state.PanelResized;
            split.SizeChanged -= state.Resized;
            States.Remove(split);
        }
    }
}

namespace PriraTor.DockSuite.Charts
{
    using TDPExtension.Framework;

    public static class SplitContainerControlDesignerExtensions
    {
        // Keeps the panel split the designer set (and later moves) through the control's first layouts.
        public static void FixupDesignerMergedCollapsedPanel(this SplitContainerControl split)
        {
            split.ImplementSaveState();
        }

        public static void RestoreDesignerMergedCollapsedPanel(this SplitContainerControl split)
        {
            split.RemoveSaveState();
        }
    }
}
