// Front stand-in: an edit session's reserves and banquets in API version 5, 6 or 7 (V5, V7 defined).
using System;
#if V5
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Editors.Stubs;
#else
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Editors.Stubs;
#endif
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed partial class EditSession
    {
        public INewReserveStub CreateReserve(DateTime estimatedStartTime, IClientStub client, ITable table)
        {
            return CreateReserve(estimatedStartTime, client, table, false);
        }

        public INewReserveStub CreateBanquet(DateTime estimatedStartTime, IClientStub client, ITable table)
        {
            return CreateReserve(estimatedStartTime, client, table, true);
        }

        private Stub CreateReserve(DateTime estimatedStartTime, IClientStub client, ITable table, bool isBanquet)
        {
            var id = Guid.NewGuid();
            return Add(ReserveStub(id), user => restaurant.CreateReserve(user, id, isBanquet, Id(client, nameof(client)), estimatedStartTime,
                new[] { table == null ? (Guid?)null : Id(table, nameof(table)) }));
        }

        public INewReserveStub CreateBanquet(DateTime estimatedStartTime, IClientStub client, IOrderStub order)
        {
            var id = Guid.NewGuid();
            return Add(ReserveStub(id), user => restaurant.CreateBanquet(user, id, Id(client, nameof(client)), estimatedStartTime, Id(order, nameof(order))));
        }

        public INewOrderStub ActivateReserve(IReserveStub reserve)
        {
            var orderId = Guid.NewGuid();
            return Add(new Stub(null, orderId), user => restaurant.ActivateReserve(user, Id(reserve, nameof(reserve)), orderId));
        }

        private static Stub ReserveStub(Guid id)
        {
            return new Stub(null, id) { Read = r => new ReserveEntity(r, r.Reserve(id)) };
        }
    }

    internal sealed partial class SubmittedEntities
    {
        public IReserve Get(INewReserveStub stub) => (IReserve)Get((object)stub);
    }
}
