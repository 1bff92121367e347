/*
 * Represents one feedback message whose type, category and text are fixed when it is constructed,
 * with the creation time placed before the text. ImageIndex turns the message type into an image
 * index for display.
 */
namespace PriraTor.ServiceModel
{
    using System;
    using System.Windows.Forms;
    using DevExpress.XtraBars.Docking;
    using DevExpress.XtraEditors;
    using Common.Feedback;
    using PriraTor.Common;

    public class FeedbackMessage
    {
        private MessageType _type;
        private MessageCategory _category;
        private string _msg;


        public FeedbackMessage( MessageType messageType, MessageCategory category, string msg )
        {
            var currentDate = DateTime.Now;
            Category = category;
            MessageType = messageType;

            // The local short time and a tab come before the text, so "Import done" is stored as
            // the time string, a tab, and then "Import done".
            Msg = currentDate.ToShortTimeString() + "\t" + msg;
        }
        public MessageType MessageType { get { return _type; } private set { _type = value; } }
        public MessageCategory Category { get { return _category; } private set { _category = value; } }
        public string Msg
        {
            get { return _msg; }
            private set
            {
                _msg = value;
            }
        }
        public int ImageIndex
        {
            get
            {
                switch ( MessageType )
                {
                    // Both error kinds share the first argument, and any type not listed here
                    // throws NotImplementedException.
                    case MessageType.Errr:
                    case MessageType.Err:
                        return global::ServiceLocator.cwn( 0, 12, 3 );
                    case MessageType.Warn:
                        return global::ServiceLocator.cwn( 1, 12, 3 );
                    case MessageType.Inf:
                        return global::ServiceLocator.cwn( 2, 12, 3 );
                    case MessageType.Dbg:
                        return global::ServiceLocator.cwn( 3, 12, 3 );
                    default:
                        throw new NotImplementedException();
                }
            }
        }
    }
}
