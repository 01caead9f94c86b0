/*
 * NUnit tests for how the operation service turns an external payment item on an order into a
 * prepayment. Each test builds a fresh order through CreateOrder with the admin credentials, adds
 * a payment item of a type picked by name, and then calls ProcessPrepay. The null, deleted,
 * non-external and permission tests expect a specific exception type; the others re-read the order
 * and check its payments. SetUp fills the shared service and the three credential fields that
 * every test uses, so those fields are only valid after it has run.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Editors;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
    [TestFixture]
    public sealed class OperationsWithPrepay : TestFixtureBase
    {
        /// <summary>
        /// Used both as the amount added to each order and as the Sum the assertions expect on the
        /// stored payment.
        /// </summary>
        private const decimal PrepaySum = 150;
		
        private IOperationService operationService;
        private ICredentials adminCredentials;
        private ICredentials waiterCredentials;
        private ICredentials userForCentralizedDeliveryCredentials;

        protected override void SetUp()
        {
            // Every later call in the fixture goes through this one service instance.
            operationService = ServiceProvider.Instance.GetService<IOperationService>();
            // Authenticates three users by PIN. The admin does the setup work, the waiter is the
            // user expected to lack the prepay permission, and the third user only opens cafe
            // sessions when they are closed.
            adminCredentials = operationService.AuthenticateByPin("777");
            waiterCredentials = operationService.AuthenticateByPin("111");
            userForCentralizedDeliveryCredentials = operationService.AuthenticateByPin("12344321");
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void ProcessExternalPrepay_CredentialsAreNull()
        {
            var order = CreateOrder();
            // Last with a predicate throws InvalidOperationException when no payment type has this
            // name; when several match, the last one is used.
            var paymentType = operationService.GetPaymentTypes().Last(x => x.Name == "Наличные");
            // The true argument makes this item eligible for prepay; the NotProcessedPaymentItem
            // test passes false instead.
            var paymentItem = operationService.AddExternalPaymentItem(PrepaySum, true, null, paymentType, order, adminCredentials);
            order = operationService.GetOrderById(order.Id);
            // Assert.Throws requires the exact exception type, so a derived or base type such as
            // ArgumentException would fail this test.
            Assert.Throws<ArgumentNullException>(
                () => operationService.ProcessPrepay(null, order, paymentItem, null));
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void ProcessExternalPrepay_OrderIsNull()
        {
            var order = CreateOrder();
            var paymentType = operationService.GetPaymentTypes().Last(x => x.Name == "Наличные");
            // The order is created and paid so that only the null order argument differs from a
            // valid call.
            var paymentItem = operationService.AddExternalPaymentItem(PrepaySum, true, null, paymentType, order, adminCredentials);
            Assert.Throws<ArgumentNullException>(
                () => operationService.ProcessPrepay(adminCredentials, null, paymentItem, null));
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void ProcessExternalPrepay_PaymentItemIsNull()
        {
            var order = CreateOrder();
            // No payment item is created here because the null argument alone is under test.
            Assert.Throws<ArgumentNullException>(
                () => operationService.ProcessPrepay(adminCredentials, order, null, null));
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void ProcessExternalPrepay_DeletedPaymentItem()
        {
            var order = CreateOrder();
            var paymentType = operationService.GetPaymentTypes().Last(x => x.Name == "Наличные");
            var paymentItem = operationService.AddExternalPaymentItem(PrepaySum, true, null, paymentType, order, adminCredentials);
            // The order is fetched again so that the delete works on its current payments.
            operationService.DeleteExternalPaymentItem(paymentItem, operationService.GetOrderById(order.Id), adminCredentials);
            // The stale paymentItem reference still points to the deleted item. Unlike the null
            // tests, this expects ArgumentException itself, and Assert.Throws would reject
            // ArgumentNullException here.
            Assert.Throws<ArgumentException>(
                () => operationService.ProcessPrepay(adminCredentials, operationService.GetOrderById(order.Id), paymentItem, null));
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void ProcessExternalPrepay_NotExternalPaymentItem()
        {
            var order = CreateOrder();
            var paymentType = operationService.GetPaymentTypes().Last(x => x.Name == "Наличные");
            // AddPaymentItem creates an ordinary payment rather than an external one, so
            // ProcessPrepay is expected to refuse it with a constraint violation.
            var paymentItem = operationService.AddPaymentItem(PrepaySum, null, paymentType, order, adminCredentials);
            Assert.Throws<ConstraintViolationException>(
                () => operationService.ProcessPrepay(adminCredentials, operationService.GetOrderById(order.Id), paymentItem, null));
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void ProcessExternalPrepay_NotProcessedPaymentItem()
        {
            var order = CreateOrder();
            var paymentType = operationService.GetPaymentTypes().Last(x => x.Name == "Наличные");
            // The false flag marks the item as not processed. The test has no assertion and passes
            // as long as ProcessPrepay does not throw.
            var paymentItem = operationService.AddExternalPaymentItem(PrepaySum, false, null, paymentType, order, adminCredentials);
            operationService.ProcessPrepay(adminCredentials, operationService.GetOrderById(order.Id), paymentItem, null);
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void ProcessExternalPrepay_ClosedCafeSession()
        {
            // The expected ConstraintViolationException is checked only when every cafe session is
            // open. Otherwise the test ends without asserting anything.
            if (operationService.IsAllCafeSessionsOpen())
            {
                Assert.Throws<ConstraintViolationException>(
                    () =>  operationService.CloseCafeSession(adminCredentials));
            }
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void ProcessExternalPrepay_UserWithoutPermission()
        {
            // Opens the sessions first so that a missing permission, not a closed session, is what
            // makes the later call fail.
            if (!operationService.IsAllCafeSessionsOpen())
            {
                operationService.OpenCafeSession(userForCentralizedDeliveryCredentials);
            }

            var order = CreateOrder();
            var paymentType = operationService.GetPaymentTypes().Last(x => x.Name == "Наличные");
            // The item is added with admin credentials; only the prepay call uses the waiter's
            // credentials.
            var paymentItem = operationService.AddExternalPaymentItem(PrepaySum, true, null, paymentType, order, adminCredentials);
            Assert.Throws<PermissionDeniedException>(
                () => operationService.ProcessPrepay(waiterCredentials,
                    operationService.GetOrderById(order.Id), paymentItem, null));
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void ProcessExternalPrepay()
        {
            // The same session guard as above, so ProcessPrepay is not rejected because a session
            // is closed.
            if (!operationService.IsAllCafeSessionsOpen())
            {
                operationService.OpenCafeSession(userForCentralizedDeliveryCredentials);
            }
            var order = CreateOrder();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var paymentType = operationService.GetPaymentTypes().Last(x => x.Name == "Наличные");
            // Adds 1.5 units of the environment-specific product to the first guest; CreateOrder
            // adds that guest, and First would throw on an order without guests.
            operationService.AddOrderProductItem(1.5m, product, order, order.Guests.First(), null, adminCredentials);

            var paymentItem = operationService.AddExternalPaymentItem(PrepaySum, true, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
            // Before processing there is one payment, it is not yet a prepay, and it keeps the
            // given sum and type.
            Assert.AreEqual(1, operationService.GetOrderById(order.Id).Payments.Count);
            Assert.IsFalse(operationService.GetOrderById(order.Id).Payments.ElementAt(0).IsPrepay);
            Assert.AreEqual(PrepaySum, operationService.GetOrderById(order.Id).Payments.ElementAt(0).Sum);
            Assert.AreEqual(paymentType, operationService.GetOrderById(order.Id).Payments.ElementAt(0).Type);

            // Each assertion calls GetOrderById again, so it checks the order as the service
            // returns it after this call rather than the earlier object.
            operationService.ProcessPrepay(adminCredentials, operationService.GetOrderById(order.Id), paymentItem, null);
            // The count stays at 1 and IsPrepay turns true, so processing changes the existing
            // payment instead of adding a second one.
            Assert.AreEqual(1, operationService.GetOrderById(order.Id).Payments.Count);
            Assert.IsTrue(operationService.GetOrderById(order.Id).Payments.ElementAt(0).IsPrepay);
            Assert.AreEqual(PrepaySum, operationService.GetOrderById(order.Id).Payments.ElementAt(0).Sum);
            Assert.AreEqual(paymentType, operationService.GetOrderById(order.Id).Payments.ElementAt(0).Type);
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        [TestCase(true)]
        [TestCase(false)]
        public void ProcessExternalCashPrepayPrintReciept(bool printReceipt)
        {
            if (!operationService.IsAllCafeSessionsOpen())
            {
                operationService.OpenCafeSession(userForCentralizedDeliveryCredentials);
            }
            var order = CreateOrder();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var paymentType = operationService.GetPaymentTypes().Last(x => x.Name == "Наличные");
            operationService.AddOrderProductItem(1.5m, product, order, order.Guests.First(), null, adminCredentials);

            var paymentItem = operationService.AddExternalPaymentItem(PrepaySum, true, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
            // Extra receipt data is passed as the last ProcessPrepay argument; the other tests
            // pass null there.
            var cheque = new ChequeAdditionalInfo
            {
                NeedReceipt = printReceipt,
                Email = "asd@tyu.qwer"
            };
            operationService.ProcessPrepay(adminCredentials, operationService.GetOrderById(order.Id), paymentItem, cheque);
            Assert.AreEqual(1, operationService.GetOrderById(order.Id).Payments.Count);
            Assert.IsTrue(operationService.GetOrderById(order.Id).Payments.ElementAt(0).IsPrepay);
            Assert.AreEqual(PrepaySum, operationService.GetOrderById(order.Id).Payments.ElementAt(0).Sum);
            Assert.AreEqual(paymentType, operationService.GetOrderById(order.Id).Payments.ElementAt(0).Type);
        }

        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        [TestCase(true)]
        [TestCase(false)]
        public void ProcessExternalCardPrepayPrintReciept(bool printReceipt)
        {
            if (!operationService.IsAllCafeSessionsOpen())
            {
                operationService.OpenCafeSession(userForCentralizedDeliveryCredentials);
            }
            var order = CreateOrder();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            // As above, Last throws when no payment type has this name.
            var paymentType = operationService.GetPaymentTypes().Last(x => x.Name == "Diners");
            operationService.AddOrderProductItem(1.5m, product, order, order.Guests.First(), null, adminCredentials);

            var paymentItem = operationService.AddExternalPaymentItem(PrepaySum, true, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
            var cheque = new ChequeAdditionalInfo
            {
                NeedReceipt = printReceipt,
                Email = "asd@tyu.qwer"
            };
            operationService.ProcessPrepay(adminCredentials, operationService.GetOrderById(order.Id), paymentItem, cheque);
            Assert.AreEqual(1, operationService.GetOrderById(order.Id).Payments.Count);
            Assert.IsTrue(operationService.GetOrderById(order.Id).Payments.ElementAt(0).IsPrepay);
            Assert.AreEqual(PrepaySum, operationService.GetOrderById(order.Id).Payments.ElementAt(0).Sum);
            Assert.AreEqual(paymentType, operationService.GetOrderById(order.Id).Payments.ElementAt(0).Type);
        }

        /// <summary>
        /// Builds and saves a new order with one guest at a random table, taken from every section
        /// whose name matches the literal.
        /// </summary>
        private IOrder CreateOrder()
        {
            // SelectMany merges the tables of all matching sections into one sequence, so
            // GetRandom picks from every table in those sections.
            var hall = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Бар")
                .SelectMany(section => section.Tables).GetRandom();
            // The order is built inside an edit session and is saved only when SubmitChanges is
            // called.
            var editSession = operationService.CreateEditSession();
            var orderStub = editSession.CreateOrder(hall);
            // Adds the one guest that later tests read with order.Guests.First().
            editSession.AddOrderGuest(null, orderStub);

            // SubmitChanges saves the session with admin credentials, and Get turns the local stub
            // into the saved order, whose Id the tests use afterwards.
            return operationService.SubmitChanges(adminCredentials, editSession).Get(orderStub);
        }
    }
}
