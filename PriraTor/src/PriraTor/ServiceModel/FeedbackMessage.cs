/*
 * Holds one feedback entry whose type, category and text are fixed in the constructor through
 * private setters. The text is stamped with the current short time, and ImageIndex picks an image
 * slot from the type through AppState.ScaleOffset.
 */
using System;
using PriraTor.Common.Feedback;

namespace PriraTor.ServiceModel
{
	public class FeedbackMessage
	{
		private PriraTor.Common.Feedback.MessageType _MessageType;
		private PriraTor.Common.Feedback.MessageCategory _Category;
		private string _Msg;
		public FeedbackMessage(MessageType messageType, MessageCategory category, string msg)
		{
			MessageType = messageType;
			Category = category;
			// The stored text is the current short time, a tab and then the message, so "Saved" is
			// stored as that time, a tab and "Saved".
			Msg = DateTime.Now.ToShortTimeString() + '\t' + msg;
		}

		public MessageType MessageType
		{
			get
			{
				return this._MessageType;
			}

			private set
			{
				this._MessageType = value;
			}
		}

		public MessageCategory Category
		{
			get
			{
				return this._Category;
			}
			
			private set
			{
				this._Category = value;
			}
		}

		public string Msg
		{
			get
			{
				return this._Msg;
			}

			private set
			{
				this._Msg = value;
			}
		}

		public int ImageIndex
		{
			get
			{
				switch (MessageType)
				{
					// Information and Alert share slot 0, while Warning, Error and None take slots
					// 1, 2 and 3.
					case MessageType.Information:
					case MessageType.Alert:
						return AppState.ScaleOffset(0, 12, 3);
					case MessageType.Warning:
						return AppState.ScaleOffset(1, 12, 3);
					case MessageType.Error:
						return AppState.ScaleOffset(2, 12, 3);
					case MessageType.None:
						return AppState.ScaleOffset(3, 12, 3);
				}

				// Any MessageType value not listed above throws.
				throw new ArgumentOutOfRangeException();
			}
		}
	}
}
