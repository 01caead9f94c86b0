// Front stand-in: the cafe session (the restaurant's shift), the users' personal sessions, the users and who waits on an order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    [Serializable]
    public sealed class CafeSession
    {
        public DateTime OpenTime;
        public Guid OpenedBy;
        public DateTime? CloseTime;
        public Guid? ClosedBy;
    }

    public sealed partial class State
    {
        /// <summary>Every cafe session, the last one current; the restaurant starts with one open.</summary>
        public List<CafeSession> CafeSessions = new List<CafeSession> { new CafeSession { OpenTime = DateTime.Now } };

        /// <summary>The users whose personal session is open.</summary>
        public HashSet<Guid> PersonalSessionUserIds = new HashSet<Guid>();
    }

    public sealed partial class Restaurant
    {
        /// <summary>The user that plugins of centralized delivery work as; its personal session is always open.</summary>
        public const string CentralizedDeliveryUserPin = "12344321";

        private void SeedCafeSessions()
        {
            var deliveryUser = Users.First(user => user.Pin == CentralizedDeliveryUserPin);
            deliveryUser.Rights.Add(Right.ManageCafeSession);
            State.PersonalSessionUserIds.Add(deliveryUser.Id);
        }

        public bool IsCafeSessionOpen => State.CafeSessions.Count > 0 && State.CafeSessions.Last().CloseTime == null;

        private void CheckCanManageCafeSession(User user)
        {
            user.Demand(Right.ManageCafeSession);
            Fault.Check(State.PersonalSessionUserIds.Contains(user.Id), "The user's personal session is not open.");
        }

        public void OpenCafeSession(User user)
        {
            CheckCanManageCafeSession(user);
            Fault.Check(!IsCafeSessionOpen, "The cafe session is open already.");
            State.CafeSessions.Add(new CafeSession { OpenTime = DateTime.Now, OpenedBy = user.Id });
        }

        /// <summary>Closes the cafe session; orders and deliveries that are still open do not keep it open.</summary>
        public void CloseCafeSession(User user)
        {
            CheckCanManageCafeSession(user);
            Fault.Check(IsCafeSessionOpen, "The cafe session is closed already.");
            var session = State.CafeSessions.Last();
            session.CloseTime = DateTime.Now;
            session.ClosedBy = user.Id;
        }

        public void OpenPersonalSession(User user)
        {
            Fault.Check(State.PersonalSessionUserIds.Add(user.Id), "The personal session is open already.");
        }

        public void ClosePersonalSession(User user)
        {
            Fault.Check(State.PersonalSessionUserIds.Remove(user.Id), "The personal session is not open.");
        }

    }
}
