// Front stand-in: error, warning and notification messages that a plugin sends to the Front's screen. The screen
// itself is not rebuilt: each message is recorded with its kind, sender and display time.
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Model
{
    public enum MessageKind
    {
        Error,
        Warning,
        Notification,
    }

    [Serializable]
    public sealed class ScreenMessage
    {
        public Guid Id;
        public MessageKind Kind;
        public string Text;
        public string Sender;
        /// <summary>How long the message stays on the screen; null for the screen's default time.</summary>
        public TimeSpan? DisplayTime;
        public DateTime Time;
    }

    public sealed partial class Restaurant
    {
        /// <summary>The messages shown so far, oldest first.</summary>
        public IReadOnlyList<ScreenMessage> Messages => State.Messages;

        /// <summary>Records a message for the screen: the text and sender are required (of any length), the display
        /// time, when given, is not negative.</summary>
        public ScreenMessage AddMessage(MessageKind kind, string text, string sender, TimeSpan? displayTime)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));
            if (sender == null)
                throw new ArgumentNullException(nameof(sender));
            if (displayTime < TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(displayTime), displayTime, "A message is shown for no negative time.");
            var message = new ScreenMessage
            {
                Id = Guid.NewGuid(),
                Kind = kind,
                Text = text,
                Sender = sender,
                DisplayTime = displayTime,
                Time = DateTime.Now,
            };
            Locked(() => State.Messages.Add(message));
            return message;
        }
    }
}
