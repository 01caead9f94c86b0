/*
 * Checks that a handler for bill-cheque printing notifications can dispose of its own subscription
 * while it runs. SetUp resolves the operation and notification services and authenticates with a
 * fixed PIN before each test. The test subscribes first, then builds and submits an order in an
 * edit session and prints its cooking items. It prints the bill cheque last, which is the step
 * meant to fire the handler.
 */
namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
    using System;
    using System.Linq;

    using NUnit.Framework;

    using Brarovo.Framework.Common;
    using Brarovo.Framework.Testing;
    using Brarovo.Front.Api.Data.Orders;
    using Brarovo.Front.Api.Data.Security;
    using Brarovo.Front.Api.Extensions;

    /// <summary>
    /// Тесты API на подписки об уведомлениях печати пречеков.
    /// </summary>
    [TestFixture]
    public sealed class PrintedBillChequeNotifications : TestFixtureBase
    {
        /// <summary>
        /// Интерфейс взаимодействия с сервером RMS.
        /// </summary>
        private IOperationService operationService;

        /// <summary>
        /// API-интерфейс для подключения клиентов.
        /// </summary>
        private INotificationService notificationService;

        /// <summary>
        /// Учетные данные администратора.
        /// </summary>
        private ICredentials credentials;

        /// <summary>
        /// Выполнить предварительную инициализацию перед каждым тестом.
        /// Здесь можно подписаться на события.
        /// </summary>
        protected override void SetUp()
        {
            this.operationService = ServiceProvider.Instance.GetService<IOperationService>();
            this.notificationService = ServiceProvider.Instance.GetService<INotificationService>();
            this.credentials = this.operationService.AuthenticateByPin("777");
        }

        /// <summary>
        /// Воспроизводит ошибку RMS-32596: при обработке уведомления отписывается от него.
        /// </summary>
        [Test,
         Category("EnvironmentSpecific"),
         Description("Воспроизводит ошибку RMS-32596: при обработке уведомления отписывается от него")]
        public void UnsubscribeOnNotification()
        {
            // The variable is set to null first so that the lambda can capture it and dispose of
            // the subscription that this same statement returns.
            IDisposable subscription = null;

            subscription = this.notificationService.SubscribeOnBillChequePrinting(
                _ =>
                    {
                        // This runs inside the notification callback, and unsubscribing from
                        // within it is the case the test targets.
                        subscription.Dispose();
                        return null;
                    });

            // Uses the first table of the section with this name and an environment-specific
            // product, so both must exist.
            var table = this.operationService.GetRestaurantSections().First(section => section.Name == "Бар").Tables.First();
            var product = this.operationService.GetProductById(EnvironmentSpecificValues.SausageId);

            // Changes are collected in the session and are sent only by SubmitChanges.
            // Get(newOrder) then reads back the submitted order built from the draft.
            var session = this.operationService.CreateEditSession();
            var newOrder = session.CreateOrder(table);
            var newOrderGuest = session.AddOrderGuest("John", newOrder);
            session.AddOrderProductItem(1, product, newOrder, newOrderGuest);
            
            var order = this.operationService.SubmitChanges(this.credentials, session).Get(newOrder);

            // Only the cooking items are sent to print, and this happens before the bill cheque.
            this.operationService.PrintOrderItems(this.credentials, order, order.Items.OfType<IOrderCookingItem>().ToList());

            // No assertion follows, so the test fails only if a call throws.
            this.operationService.PrintBillCheque(this.credentials, order);
        }
    }
}
