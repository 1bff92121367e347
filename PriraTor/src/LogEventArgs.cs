/*
 * Carries one log line and its severity, with the message prefixed at construction by the local
 * short time and a tab.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DevExpress.XtraEditors;
using PriraTor.Common.Feedback;

public sealed class LogEventArgs : EventArgs
{
    public readonly string Message;
    public readonly MessageType Severity;

    public LogEventArgs(string text, MessageType type)
    {
        Message = DateTime.Now.ToShortTimeString() + '\t' + text;
        Severity = type;
    }
}
