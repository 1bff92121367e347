/*
 * Hands out colours and cached brushes taken from the current DevExpress skin, and keeps
 * registered controls painted in them. RegisterControl (or its alias Attach) stores a control and
 * colours it at once. The static constructor subscribes OnSkinChanged to AppState, so a skin
 * change empties the brush cache and recolours and repaints every stored control. Most other
 * accessors are aliases that map a drawing role onto one of the skin's common colours.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using PriraTor.Common;

public static class ChartColors {
    /* Fields */
    private static readonly List<Control>          controls;
    /// <summary>
    /// Keyed by colour name; each brush is built on first request and reused until the next skin
    /// change.
    /// </summary>
    private static readonly Dictionary<string, SolidBrush> brushes;

    /* Constructor */
    static ChartColors() {
        controls = new List<Control>();
        brushes = new Dictionary<string, SolidBrush>();
        // Runs once, when the class is first used, so the skin-change subscription is made a
        // single time.
        AppState.AddSkinChangedHandler(OnSkinChanged);
    }
    /* Functions */
    public static void RegisterControl(Control control) {
        controls.Add(control);
        ApplyColors(control, true);
    }
    public static void UnregisterControl(Control control) {
        controls.Remove(control);
    }
    public static void ApplyColors(ListViewItem item) {
        item.BackColor            = ControlColor();
        item.ForeColor            = ControlTextColor();
    }
    public static SolidBrush ControlBrush() {
        // Every caller gets the same SolidBrush instance, so disposing or changing it affects
        // every other user of the cache.
        if  (brushes.ContainsKey("ControlColor") == false)
            brushes["ControlColor"] = new SolidBrush(ControlColor());

        return     brushes["ControlColor"];
    }
    public static Color ControlColor() {
        return     CommonSkins.GetSkin(UserLookAndFeel.Default).Colors[CommonColors.Control];
    }
    public static Color HighlightColor() {
        return     CommonSkins.GetSkin(UserLookAndFeel.Default).Colors[CommonColors.Highlight];
    }
    public static Color WindowColor() {
        return     CommonSkins.GetSkin(UserLookAndFeel.Default).Colors[CommonColors.Window];
    }
    public static Color WindowTextColor() {
        return     CommonSkins.GetSkin(UserLookAndFeel.Default).Colors[CommonColors.WindowText];
    }
    public static Color InfoTextColor() {
        return     CommonSkins.GetSkin(UserLookAndFeel.Default).Colors[CommonColors.InfoText];
    }
    public static Color HighlightTextColor() {
        return     CommonSkins.GetSkin(UserLookAndFeel.Default).Colors[CommonColors.HighlightText];
    }
    public static SolidBrush ControlTextBrush() {
        if  (brushes.ContainsKey("ControlText") == false)
            brushes["ControlText"] = new SolidBrush(ControlTextColor());

        return     brushes["ControlText"];
    }
    public static Color ControlTextColor() {
        return     CommonSkins.GetSkin(UserLookAndFeel.Default).Colors[  CommonColors.ControlText  ]; //ControlText
    }
    public static Color GetSkinColor(string name) {
        // The name is passed straight to the skin's colour table, unlike the fixed-role accessors
        // above.
        return CommonSkins.GetSkin(UserLookAndFeel.Default).Colors[   name   ];
    }
    public static void ApplyColors(Control control, bool invalidate) {
        control.BackColor = ControlColor();
        control.ForeColor = ControlTextColor();
        // Invalidate(true) also repaints child controls, so they pick up the new colours.
        if  (invalidate == true)
            control.Invalidate(true);
    }
    public static Color Background() {
        return     WindowColor();
    }
    public static Color GetBackgroundColor() {
        return     WindowColor();
    }
    public static Color GetHtmlBackground() {
        return     WindowColor();
    }
    public static Color FontForeground() {
        return     WindowTextColor();
    }
    public static Color GetZeroColor() {
        return     WindowTextColor();
    }
    public static Color Active() {
        return     HighlightColor();
    }
    public static Color GetBorderActive() {
        return     HighlightColor();
    }
    public static Color GetBorder() {
        return     ControlTextColor();
    }
    public static Color GetBackColor() {
        return     ControlColor();
    }
    public static Color DefaultFlatColor() {
        return     ControlColor();
    }
    public static Color FlatColor() {
        return     ControlColor();
    }
    public static void Attach(Control control) {
        RegisterControl(control);
    }
    public static void Detach(Control control) {
        UnregisterControl(control);
    }
    /// <summary>
    /// With a width of 800, a position of 0 or 900 becomes 400, while 1 to 799 is kept.
    /// </summary>
    public static void EnsureSplitterPosition(DevExpress.XtraEditors.SplitContainerControl splitContainer) {
        // A splitter left outside the control (a layout saved on a larger screen) goes back to the middle.
        if  (splitContainer.SplitterPosition <= 0 || splitContainer.SplitterPosition >= splitContainer.Width)
            splitContainer.SplitterPosition = splitContainer.Width / 2;
    }
    private static void OnSkinChanged(object sender, System.EventArgs e) {
        // Clearing comes first so that brushes requested while the controls repaint are rebuilt
        // from the new skin.
        brushes.Clear();
        // Recolours and repaints each registered control, including duplicate entries, in
        // registration order.
        foreach   (Control control in controls)    ApplyColors(control, true);
    }
}
