/*
 * NUnit tests for turning an external payment item on an order into a prepayment through
 * PluginContext.Operations.ProcessPrepay, covering null arguments, deleted or non-external items,
 * missing permission and the successful path with and without cheque info. Each test builds a
 * fresh order on a table of the bar section through CreateOrder, then adds a payment item of
 * PrepaySum. Most tests read the order again by id before passing it on. The tests rely on
 * environment data: PINs, the section name, payment type names and the product id from
 * EnvironmentSpecificValues.
 */
namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    using System;
    using System.Linq;

    using Brarovo.Framework.Testing;

    using Data.Assortment;
    using Data.Common;
    using Data.Organization.Sections;
    using Data.Orders;
    using Data.Payments;
    using Data.Security;

    using Editors;
    using Editors.Stubs;

    using Exceptions;

    using Extensions;

    using NUnit.Framework;

    [TestFixture]
    public sealed class OperationsWithPrepay : TestFixtureBase
    {
        /// <summary>
        /// The amount of every payment item these tests create, and the Sum each successful test
        /// expects on the payment after processing.
        /// </summary>
        private const decimal PrepaySum = 150m;

        /// <summary>
        /// Filled in SetUp; used as the acting user for creating orders and payment items and for
        /// the calls that are expected to succeed.
        /// </summary>
        private ICredentials adminCredentials;
        /// <summary>
        /// Used only in ProcessExternalPrepay_UserWithoutPermission, where ProcessPrepay with these
        /// credentials must throw PermissionDeniedException.
        /// </summary>
        private ICredentials waiterCredentials;
        /// <summary>
        /// Used only to open cafe sessions when IsAllCafeSessionsOpen returns false, before tests
        /// that need an open session.
        /// </summary>
        private ICredentials userForCentralizedDeliveryCredentials;

        /// <summary>
        /// Authenticates the three users by PIN and stores their credentials in the fields above;
        /// the PINs must exist in the test environment.
        /// </summary>
        protected override void SetUp()
        {
            adminCredentials = PluginContext.Operations.AuthenticateByPin("777");
            waiterCredentials = PluginContext.Operations.AuthenticateByPin("111");
            userForCentralizedDeliveryCredentials = PluginContext.Operations.AuthenticateByPin("12344321");
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void ProcessExternalPrepay_CredentialsAreNull()
        {
            var order = this.CreateOrder();
            // Last throws InvalidOperationException if no payment type has this name, so the
            // environment must define it; the cash tests use the same lookup.
            var paymentType = PluginContext.Operations.GetPaymentTypes().Last(x => x.Name == "Наличные");
            // The second argument is true here; ProcessExternalPrepay_NotProcessedPaymentItem
            // passes false.
            var paymentItem = PluginContext.Operations.AddExternalPaymentItem(PrepaySum, true, null, null, paymentType, order, this.adminCredentials);

            // The order is read again after the payment item is added, so only the null
            // credentials can cause the expected ArgumentNullException.
            order = PluginContext.Operations.GetOrderById(order.Id);
            Assert.Throws<ArgumentNullException>(() => { PluginContext.Operations.ProcessPrepay(null, order, paymentItem, null, null); });
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void ProcessExternalPrepay_OrderIsNull()
        {
            var order = this.CreateOrder();
            var paymentType = PluginContext.Operations.GetPaymentTypes().Last(x => x.Name == "Наличные");
            var paymentItem = PluginContext.Operations.AddExternalPaymentItem(PrepaySum, true, null, null, paymentType, order, this.adminCredentials);
            // A valid payment item exists on the order, so the null order is the only invalid
            // argument.
            Assert.Throws<ArgumentNullException>(() => { PluginContext.Operations.ProcessPrepay(this.adminCredentials, null, paymentItem, null, null); });
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void ProcessExternalPrepay_PaymentItemIsNull()
        {
            var order = this.CreateOrder();
            // No payment item is added, so the order is otherwise untouched and only the null item
            // is checked.
            Assert.Throws<ArgumentNullException>(() => { PluginContext.Operations.ProcessPrepay(this.adminCredentials, order, null, null, null); });
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void ProcessExternalPrepay_DeletedPaymentItem()
        {
            var order = this.CreateOrder();
            var paymentType = PluginContext.Operations.GetPaymentTypes().Last(x => x.Name == "Наличные");
            var paymentItem = PluginContext.Operations.AddExternalPaymentItem(PrepaySum, true, null, null, paymentType, order, this.adminCredentials);
            // The order passed to the delete is read by id after the item was added to it.
            PluginContext.Operations.DeleteExternalPaymentItem(paymentItem, PluginContext.Operations.GetOrderById(order.Id), this.adminCredentials);
            // The same paymentItem object is passed after its deletion, and an ArgumentException
            // is expected rather than ArgumentNullException.
            Assert.Throws<ArgumentException>(() => { PluginContext.Operations.ProcessPrepay(this.adminCredentials, PluginContext.Operations.GetOrderById(order.Id), paymentItem, null, null); });
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void ProcessExternalPrepay_NotExternalPaymentItem()
        {
            var order = this.CreateOrder();
            var paymentType = PluginContext.Operations.GetPaymentTypes().Last(x => x.Name == "Наличные");
            // AddPaymentItem is used instead of AddExternalPaymentItem, so ProcessPrepay is
            // expected to reject the item with ConstraintViolationException.
            var paymentItem = PluginContext.Operations.AddPaymentItem(PrepaySum, null, paymentType, order, this.adminCredentials);

            Assert.Throws<ConstraintViolationException>(() => { PluginContext.Operations.ProcessPrepay(this.adminCredentials, PluginContext.Operations.GetOrderById(order.Id), paymentItem, null, null); });
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void ProcessExternalPrepay_NotProcessedPaymentItem()
        {
            var order = this.CreateOrder();
            var paymentType = PluginContext.Operations.GetPaymentTypes().Last(x => x.Name == "Наличные");
            // The second argument is false, unlike the other tests that create external items.
            var paymentItem = PluginContext.Operations.AddExternalPaymentItem(PrepaySum, false, null, null, paymentType, order, this.adminCredentials);
            // No assertion follows, so the test passes when this call throws nothing.
            PluginContext.Operations.ProcessPrepay(this.adminCredentials, PluginContext.Operations.GetOrderById(order.Id), paymentItem, null, null);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void ProcessExternalPrepay_ClosedCafeSession()
        {
            // Only checks something when all cafe sessions are open; otherwise the test runs no
            // assertion and passes.
            if (PluginContext.Operations.IsAllCafeSessionsOpen())
            {
                Assert.Throws<ConstraintViolationException>(
                    () =>
                        {
                            // Closing the cafe session with admin credentials is expected to throw
                            // ConstraintViolationException.
                            PluginContext.Operations.CloseCafeSession(this.adminCredentials);
                        });
            }
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void ProcessExternalPrepay_UserWithoutPermission()
        {
            // Opens the session first so that the permission check, not a closed session, is what
            // makes the call fail.
            if (!PluginContext.Operations.IsAllCafeSessionsOpen())
            {
                PluginContext.Operations.OpenCafeSession(this.userForCentralizedDeliveryCredentials);
            }
            var order = this.CreateOrder();
            var paymentType = PluginContext.Operations.GetPaymentTypes().Last(x => x.Name == "Наличные");
            // The item is added with admin credentials so that only the ProcessPrepay call runs
            // under the waiter.
            var paymentItem = PluginContext.Operations.AddExternalPaymentItem(PrepaySum, true, null, null, paymentType, order, this.adminCredentials);
            Assert.Throws<PermissionDeniedException>(
                () =>
                    {
                        // The waiter's credentials must lack the right to process a prepayment for
                        // PermissionDeniedException to be thrown.
                        PluginContext.Operations.ProcessPrepay(this.waiterCredentials, PluginContext.Operations.GetOrderById(order.Id), paymentItem, null, null);
                    });
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void ProcessExternalPrepay()
        {
            if (!PluginContext.Operations.IsAllCafeSessionsOpen())
            {
                PluginContext.Operations.OpenCafeSession(this.userForCentralizedDeliveryCredentials);
            }
            var order = this.CreateOrder();
            // The product id comes from EnvironmentSpecificValues and must exist in the test
            // environment.
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var paymentType = PluginContext.Operations.GetPaymentTypes().Last(x => x.Name == "Наличные");
            // Adds a quantity of 1.5 of the product for the order's first guest, which CreateOrder
            // added.
            PluginContext.Operations.AddOrderProductItem(1.5m, sausage, order, order.Guests.First(), null, this.adminCredentials);

            var paymentItem = PluginContext.Operations.AddExternalPaymentItem(PrepaySum, true, null, null, paymentType, PluginContext.Operations.GetOrderById(order.Id), this.adminCredentials);
            // Before processing, the order has exactly one payment, the external item, with
            // IsPrepay false.
            Assert.AreEqual(1, PluginContext.Operations.GetOrderById(order.Id).Payments.Count);
            Assert.IsFalse(PluginContext.Operations.GetOrderById(order.Id).Payments.ElementAt(0).IsPrepay);
            Assert.AreEqual(PrepaySum, PluginContext.Operations.GetOrderById(order.Id).Payments.ElementAt(0).Sum);
            Assert.AreEqual(paymentType, PluginContext.Operations.GetOrderById(order.Id).Payments.ElementAt(0).Type);

            // After ProcessPrepay the order still has one payment with the same Sum of 150 and the
            // same type; only IsPrepay changes to true.
            PluginContext.Operations.ProcessPrepay(this.adminCredentials, PluginContext.Operations.GetOrderById(order.Id), paymentItem, null, null);
            Assert.AreEqual(1, PluginContext.Operations.GetOrderById(order.Id).Payments.Count);
            Assert.IsTrue(PluginContext.Operations.GetOrderById(order.Id).Payments.ElementAt(0).IsPrepay);
            Assert.AreEqual(PrepaySum, PluginContext.Operations.GetOrderById(order.Id).Payments.ElementAt(0).Sum);
            Assert.AreEqual(paymentType, PluginContext.Operations.GetOrderById(order.Id).Payments.ElementAt(0).Type);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase(true)]
        [TestCase(false)]
        public void ProcessExternalCashPrepayPrintReciept(bool printReceipt)
        {
            if (!PluginContext.Operations.IsAllCafeSessionsOpen())
            {
                PluginContext.Operations.OpenCafeSession(this.userForCentralizedDeliveryCredentials);
            }
            var order = this.CreateOrder();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var paymentType = PluginContext.Operations.GetPaymentTypes().Last(x => x.Name == "Наличные");
            PluginContext.Operations.AddOrderProductItem(1.5m, sausage, order, order.Guests.First(), null, this.adminCredentials);

            var paymentItem = PluginContext.Operations.AddExternalPaymentItem(PrepaySum, true, null, null, paymentType, PluginContext.Operations.GetOrderById(order.Id), this.adminCredentials);
            // Cheque info is passed as the fourth ProcessPrepay argument here, where other tests
            // pass null.
            var info = new ChequeAdditionalInfo(printReceipt: printReceipt, email: "asd@tyu.qwer");
            PluginContext.Operations.ProcessPrepay(this.adminCredentials, PluginContext.Operations.GetOrderById(order.Id), paymentItem, info, null);
            Assert.AreEqual(1, PluginContext.Operations.GetOrderById(order.Id).Payments.Count);
            Assert.IsTrue(PluginContext.Operations.GetOrderById(order.Id).Payments.ElementAt(0).IsPrepay);
            Assert.AreEqual(PrepaySum, PluginContext.Operations.GetOrderById(order.Id).Payments.ElementAt(0).Sum);
            Assert.AreEqual(paymentType, PluginContext.Operations.GetOrderById(order.Id).Payments.ElementAt(0).Type);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase(true)]
        [TestCase(false)]
        public void ProcessExternalCardPrepayPrintReciept(bool printReceipt)
        {
            if (!PluginContext.Operations.IsAllCafeSessionsOpen())
            {
                PluginContext.Operations.OpenCafeSession(this.userForCentralizedDeliveryCredentials);
            }
            var order = this.CreateOrder();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            // Same flow as the cash test, but with a second payment type looked up by its name,
            // which must exist in the environment.
            var paymentType = PluginContext.Operations.GetPaymentTypes().Last(x => x.Name == "Diners");
            PluginContext.Operations.AddOrderProductItem(1.5m, sausage, order, order.Guests.First(), null, this.adminCredentials);

            var paymentItem = PluginContext.Operations.AddExternalPaymentItem(PrepaySum, true, null, null, paymentType, PluginContext.Operations.GetOrderById(order.Id), this.adminCredentials);
            var info = new ChequeAdditionalInfo(printReceipt: printReceipt, email: "asd@tyu.qwer");
            PluginContext.Operations.ProcessPrepay(this.adminCredentials, PluginContext.Operations.GetOrderById(order.Id), paymentItem, info, null);
            Assert.AreEqual(1, PluginContext.Operations.GetOrderById(order.Id).Payments.Count);
            // As in the cash test, the one payment must now be marked as a prepayment and keep its
            // sum and type.
            Assert.IsTrue(PluginContext.Operations.GetOrderById(order.Id).Payments.ElementAt(0).IsPrepay);            
            Assert.AreEqual(PrepaySum, PluginContext.Operations.GetOrderById(order.Id).Payments.ElementAt(0).Sum);
            Assert.AreEqual(paymentType, PluginContext.Operations.GetOrderById(order.Id).Payments.ElementAt(0).Type);
        }
        #region private methods

        /// <summary>
        /// Builds and submits a new order with one guest on one of the tables in the sections named
        /// as the bar, returning the saved order.
        /// </summary>
        private IOrder CreateOrder()
        {
            // Only sections of the host terminals group are searched, so the bar section must
            // belong to that group.
            var tables = PluginContext.Operations.GetTerminalsGroupRestaurantSections(PluginContext.Operations.GetHostTerminalsGroup())
                .Where(section => section.Name == "Бар");
            // The table is picked with the GetRandom extension from all tables of the matching
            // sections.
            var table = tables.SelectMany(section => section.Tables).GetRandom();
            var session = PluginContext.Operations.CreateEditSession();
            var orderStub = session.CreateOrder(table);
            // The guest added here is the one the tests later fetch with order.Guests.First() when
            // adding products.
            session.AddOrderGuest(null, orderStub);
            // The edit session's changes are submitted under admin credentials, and the stub is
            // resolved to the saved order through Get.
            return PluginContext.Operations.SubmitChanges(this.adminCredentials, session).Get(orderStub);
        }

        #endregion
    }
}
