// Keys pressed with a modifier anywhere in the program run the action registered for them (the screenshot keys of the main window).
using System;
using System.Collections.Generic;
using System.Windows.Forms;

internal enum HotKeyModifier
{
    Alt,
    Control,
    Shift
}

internal sealed class HotKeyManager : IMessageFilter
{
    private const int WM_KEYDOWN = 0x100;
    private const int WM_SYSKEYDOWN = 0x104;
    private readonly Dictionary<Keys, Action> actions = new Dictionary<Keys, Action>();

    public void Register(HotKeyModifier modifier, Keys key, Action action)
    {
        if (actions.Count == 0)
            Application.AddMessageFilter(this);
        Keys modifierKey = modifier == HotKeyModifier.Alt ? Keys.Alt : modifier == HotKeyModifier.Control ? Keys.Control : Keys.Shift;
        actions[key | modifierKey] = action;
    }

    public bool PreFilterMessage(ref Message m)
    {
        Action action;
        if ((m.Msg != WM_KEYDOWN && m.Msg != WM_SYSKEYDOWN) || !actions.TryGetValue((Keys)(int)m.WParam | Control.ModifierKeys, out action))
            return false;
        action();
        return true;
    }
}
