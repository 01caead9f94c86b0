// Front stand-in: the operation service of API version 5, messages to the Front's screen.
using System;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public void AddErrorMessage(string message, string sender)
        {
            restaurant.AddMessage(MessageKind.Error, message, sender, null);
        }

        public void AddErrorMessage(string message, string sender, TimeSpan displayTime)
        {
            restaurant.AddMessage(MessageKind.Error, message, sender, displayTime);
        }

        public void AddWarningMessage(string message, string sender)
        {
            restaurant.AddMessage(MessageKind.Warning, message, sender, null);
        }

        public void AddWarningMessage(string message, string sender, TimeSpan displayTime)
        {
            restaurant.AddMessage(MessageKind.Warning, message, sender, displayTime);
        }

        public void AddNotificationMessage(string message, string sender)
        {
            restaurant.AddMessage(MessageKind.Notification, message, sender, null);
        }

        public void AddNotificationMessage(string message, string sender, TimeSpan displayTime)
        {
            restaurant.AddMessage(MessageKind.Notification, message, sender, displayTime);
        }
    }
}
