/*
 * Checks that a bill-cheque printing notification handler can dispose of its own subscription
 * while that notification is being handled. SetUp resolves the operation and notification services
 * and authenticates once by PIN. The test subscribes, builds and submits a one-item order at the
 * first table of a named section, prints the order's items and then its bill cheque, which is the
 * printing the subscription listens for. There are no asserts, so the test passes if none of these
 * calls throws.
 */
using System;
using System.Linq;

using Assert = NUnit.Framework.Assert;

using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Extensions;

namespace Brarovo.Front.Api.V5.AutoTests.Notifications
{
    [TestFixture]
    public sealed class BillChequePrinted: TestFixtureBase
    {
        private IOperationService _operationService;
        private INotificationService _notificationService;
        private ICredentials credentials;

        protected override void SetUp()
        {
            _operationService = ServiceProvider.Instance.GetService<IOperationService>();
            _notificationService = ServiceProvider.Instance.GetService<INotificationService>();
            credentials = _operationService.AuthenticateByPin("777");
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [Description("Воспроизводит ошибку RMS-32596: при обработке уведомления отписывается от него")]
        public void UnsubscribeOnNotification()
        {
            // The variable is declared and set to null first so the lambda can capture it and
            // dispose of the subscription from inside its own handler.
            IDisposable subscription = null;
            subscription = _notificationService.SubscribeOnBillChequePrinting(_ =>
                                                                             {
                                                                                 subscription.Dispose();
                                                                                 return null;
                                                                             });

            // First throws if the environment has no section with this name or the section has no
            // tables, which fails the test before anything is printed.
            var section = _operationService.GetRestaurantSections().First(s => s.Name == "Бар");
            var table = section.Tables.First();
            var dish = _operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var editSession = _operationService.CreateEditSession();
            var order = editSession.CreateOrder(table);
            var guestItem = editSession.AddOrderGuest("John", order);
            editSession.AddOrderProductItem(1, dish, order, guestItem);

            // SubmitChanges commits the session, and Get(order) fetches the submitted counterpart
            // of the session's order for printing.
            var submitedOrder = _operationService.SubmitChanges(credentials, editSession).Get(order);

            // The items are printed before the bill cheque is requested.
            _operationService.PrintOrderItems(credentials, submitedOrder, submitedOrder.Items);
            _operationService.PrintBillCheque(credentials, submitedOrder);
        }
    }
}
