/*
 * Exercises serving and unserving of cooking items through the operation service, using product
 * ids from EnvironmentSpecificValues. Each test builds a fresh order at a random bar table with
 * one guest via CreateOrder. It adds a product for that guest via AddProduct, then drives the item
 * through print, serve and unserve calls. The credentials obtained in SetUp are used by every test
 * and both helpers. The tests expect serving to fail unless the item was printed first. They
 * re-read the order with GetOrderById before each operation so that each call gets the state left
 * by the previous one.
 */
#nullable enable
using System;
using System.Linq;

using NUnit.Framework;

using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Extensions;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    /// <summary>
    /// Тесты для методов сервиса Data API IOperationService со статусом Served
    /// </summary>
    [TestFixture]
    public sealed class OperationsWithServedOrders : TestFixtureBase
    {
        /// <summary>
        /// Credentials from PIN authentication, filled in SetUp. CreateOrder receives them as an
        /// argument, while AddProduct reads this field directly.
        /// </summary>
        private ICredentials adminCredentials;

        /// <summary>
        /// Authenticates before the tests so that adminCredentials holds a value when a test or
        /// helper uses it.
        /// </summary>
        protected override void SetUp()
        {
            adminCredentials = PluginContext.Operations.AuthenticateByPin(777.ToString());
        }

        /// <summary>
        /// An order is created but no item is added, so the null item is the only invalid argument
        /// and must be rejected with ArgumentNullException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ServeOrderItem_OrderItemIsNull()
        {
            // Arrange
            var order = this.CreateOrder(adminCredentials);

            // Act, Assert
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.ServeOrderCookingItem(null, order, adminCredentials));
        }

        /// <summary>
        /// A real item is added so that only the null order argument can cause the expected
        /// ArgumentNullException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ServeOrderItem_OrderIsNull()
        {
            // Arrange
            var order = this.CreateOrder(adminCredentials);
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 1.23M, order.Guests.Single());

            // Act, Assert
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.ServeOrderCookingItem(orderItemProduct, null, adminCredentials));
        }

        /// <summary>
        /// Item and freshly read order are both valid, leaving the null credentials as the reason
        /// for the expected ArgumentNullException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ServeOrderItem_OrderCredentialsAreNull()
        {
            // Arrange
            var order = this.CreateOrder(adminCredentials);
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 1.23M, order.Guests.Single());

            // Act, Assert
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.ServeOrderCookingItem(orderItemProduct, PluginContext.Operations.GetOrderById(order.Id), null));
        }

        /// <summary>
        /// The item is added but never passed to PrintOrderItems, so serving must fail with
        /// ConstraintViolationException. ServeOrderItem_OrderItemWithModifier prints the same
        /// product first, and there serving succeeds.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ServeOrderItem_OrderItemIsNotPrinted()
        {
            // Arrange
            var order = this.CreateOrder(adminCredentials);
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 123.45M, order.Guests.Single());

            // Act, Assert
            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.ServeOrderCookingItem(orderItemProduct, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void ServeOrderItem_ServeOrderItemTwice()
        {
            // Arrange
            var order = this.CreateOrder(adminCredentials);
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 123.45M, order.Guests.Single());

            // Act, Assert
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
            // The first serve succeeds on the printed item. The order is read again so that the
            // second call gets the item already marked as served.
            PluginContext.Operations.ServeOrderCookingItem(orderItemProduct, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            // Serving an item that is already served must be rejected with
            // ConstraintViolationException.
            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.ServeOrderCookingItem(orderItemProduct, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void ServeOrderItem_OrderItemWithModifier()
        {
            // Arrange
            var order = this.CreateOrder(adminCredentials);
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 5.5M, order.Guests.Single());

            // Act
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
            // Printing first meets the precondition that ServeOrderItem_OrderItemIsNotPrinted
            // checks. The item is then found by Id in a freshly read order, and its status must be
            // Served.
            PluginContext.Operations.ServeOrderCookingItem(orderItemProduct, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // Assert
            Assert.AreEqual(PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id).Status, OrderItemStatus.Served);
        }

        /// <summary>
        /// Moves the second item to the fourth course, prints both items, then tries to serve the
        /// fourth-course item while the other item, left on its original course, is unserved. The
        /// service must refuse with ConstraintViolationException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ServeOrderItem_ServeFourthCourseBeforeFirstCourse()
        {
            // Arrange
            var order = this.CreateOrder(adminCredentials);
            var orderItemProductFirst = this.AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 2, order.Guests.Single());
            var orderItemProductSecond = this.AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 5, order.Guests.Single());

            // Act
            PluginContext.Operations.ChangeOrderCookingItemCourse(OrderItemCourse.Fourth, orderItemProductSecond, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            // Both items are printed so that a missing print cannot be the cause of the expected
            // exception; only the course order remains.
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProductFirst, orderItemProductSecond });

            // Assert
            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.ServeOrderCookingItem(orderItemProductSecond, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// Counterpart of the serve null checks for UnserveOrderCookingItem, here with a null item.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void UnserveOrderItem_OrderItemIsNull()
        {
            // Arrange
            var order = this.CreateOrder(adminCredentials);

            // Assert
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.UnserveOrderCookingItem(null, order, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void UnserveOrderItem_OrderIsNull()
        {
            // Arrange
            var order = this.CreateOrder(adminCredentials);
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 123.45M, order.Guests.Single());

            // Assert
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.UnserveOrderCookingItem(orderItemProduct, null, adminCredentials));
        }

        /// <summary>
        /// Passes the order object from CreateOrder rather than a re-read one; the null credentials
        /// are what must cause ArgumentNullException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void UnserveOrderItem_OrderCredentialsAreNull()
        {
            // Arrange
            var order = this.CreateOrder(adminCredentials);
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 123.45M, order.Guests.Single());

            // Act, Assert
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.UnserveOrderCookingItem(orderItemProduct, order, null));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void UnserveOrderItem_OrderItemIsNotServed()
        {
            // Arrange
            var order = this.CreateOrder(adminCredentials);
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 123.45M, order.Guests.Single());

            // Act, Assert
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
            // The item is printed but never served, so unserving has nothing to undo and must
            // throw ConstraintViolationException.
            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.UnserveOrderCookingItem(orderItemProduct, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// Runs the full print, serve, unserve sequence and expects the item's status to return to
        /// CookingStarted.
        /// </summary>
        [Ignore("Проверяет ошибку RMS-33493, которая ещё не исправлена")]
        [Test]
        [Category("EnvironmentSpecific")]
        public void UnserveOrderItem()
        {
            // Arrange
            var order = this.CreateOrder(adminCredentials);
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 5.5M, order.Guests.Single());
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
            PluginContext.Operations.ServeOrderCookingItem(orderItemProduct, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // Act, Assert
            PluginContext.Operations.UnserveOrderCookingItem(orderItemProduct, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            Assert.AreEqual(PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id).Status, OrderItemStatus.CookingStarted);
        }

        /// <summary>
        /// Picks a random table from every section named "Бар" in the host terminal group, then
        /// creates an order there with one guest in a single edit session. It submits the order
        /// with the given credentials. Tests call order.Guests.Single(), which throws unless
        /// exactly one guest exists, so only one AddOrderGuest call may stay here.
        /// </summary>
        private IOrder CreateOrder(ICredentials credentials)
        {
            var barTable = Rand.GetRandom(PluginContext.Operations.GetTerminalsGroupRestaurantSections(PluginContext.Operations.GetHostTerminalsGroup())
                .Where(section => section.Name == "Бар")
                .SelectMany(section => section.Tables));
            var editSession = PluginContext.Operations.CreateEditSession();
            var newOrder = editSession.CreateOrder(barTable);
            editSession.AddOrderGuest(null, newOrder);
            // Get(newOrder) pulls the created order out of the result of SubmitChanges, giving the
            // tests an IOrder with its Id and Guests.
            return PluginContext.Operations.SubmitChanges(credentials, editSession).Get(newOrder);
        }

        /// <summary>
        /// Reads the order and product by id, then adds the product for the given guest with the
        /// given amount and a new random Guid as the item id. It always uses the adminCredentials
        /// field, so SetUp must have run.
        /// </summary>
        private IOrderProductItem AddProduct(Guid orderId, Guid productId, decimal amount, IOrderGuestItem guest)
        {
            var order = PluginContext.Operations.GetOrderById(orderId);
            var product = PluginContext.Operations.GetProductById(productId);
            return PluginContext.Operations.AddOrderProductItem(Guid.NewGuid(), amount, product, order, guest, null, adminCredentials);
        }
    }
}
