/*
 * Tests for deleting table orders and cancelling new delivery orders, covering items that were
 * never printed, items that were printed, and printed items that were then deleted with or without
 * write-off, plus repeat deletion, an attached banquet and a user without permission. Before each
 * test, SetUp signs in two users by PIN: adminCredentials does the work, and managerCredentials is
 * used once to show a refusal. Each test builds a fresh order through CreateOrder or
 * CreateDeliveryOrder, which submit an edit session under the admin. Table-order tests read the
 * order again by id after each submitted change instead of reusing the earlier object.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;
using Brarovo.Framework.Testing;
using IDeliveryOrder = Brarovo.Front.Api.Data.Orders.IDeliveryOrder;
using IOrder = Brarovo.Front.Api.Data.Orders.IOrder;
using IOrderCookingItem = Brarovo.Front.Api.Data.Orders.IOrderCookingItem;
using IOrderProductItem = Brarovo.Front.Api.Data.Orders.IOrderProductItem;
using IOrderRootItem = Brarovo.Front.Api.Data.Orders.IOrderRootItem;
using IRemovalType = Brarovo.Front.Api.Data.Orders.IRemovalType;
using OrderServiceTypes = Brarovo.Front.Api.Data.Organization.OrderServiceTypes;
using ReserveCancelReason = Brarovo.Front.Api.Data.Brd.ReserveCancelReason;
using ReserveStatus = Brarovo.Front.Api.Data.Brd.ReserveStatus;
using WriteoffOptions = Brarovo.Front.Api.Data.Orders.WriteoffOptions;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;
using ITable = Brarovo.Front.Api.Data.Organization.Sections.ITable;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    [TestFixture]
    public sealed class OperationsWithRemovableOrdersAndDeliveries : TestFixtureBase
    {
        /// <summary>
        /// Session for the user who creates, prints, deletes and cancels in every test; set anew in
        /// SetUp before each test.
        /// </summary>
        private ICredentials adminCredentials;
        /// <summary>
        /// Session for a second user; it is used only to show that this user may not cancel a
        /// delivery.
        /// </summary>
        private ICredentials managerCredentials;
        private const string ClientName = "Anna Example";
        private const string ClientPhone = "+70000000000";

        /// <summary>
        /// Runs before each test, so both credential fields hold fresh sessions.
        /// </summary>
        protected override void SetUp()
        {
            adminCredentials = PluginContext.Operations.AuthenticateByPin("777");
            managerCredentials = PluginContext.Operations.AuthenticateByPin("444");
        }

        /// <summary>
        /// An empty order, with one guest and no items, can be deleted outright.
        /// </summary>
        [Test, Category(TestCategories.EnvironmentSpecific)]
        public void RemoveOrder_WithoutProducts()
        {
            var createdOrder = CreateOrder();
            PluginContext.Operations.DeleteOrderAndHideItemsFromOlap(adminCredentials, createdOrder);
        }

        [Test, Category(TestCategories.EnvironmentSpecific)]
        public void RemoveOrder_WithNotPrintedProducts()
        {
            var hamburger = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.HamburgerId);
            var mayonnaise = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

            var createdOrder = CreateOrder();

            var editSession = PluginContext.Operations.CreateEditSession();
            // Adds a fractional amount of 1.5 so that a non-integer quantity is covered; the item
            // is tied to the order's first and only guest.
            var orderProduct = editSession.AddOrderProductItem(1.5m, hamburger, createdOrder, createdOrder.Guests.First());
            // The modifier hangs off the product item just added, so the order holds a product
            // with a child item when it is deleted.
            editSession.AddOrderModifierItem(1, mayonnaise, order: createdOrder, orderItemWithModifiers: orderProduct);

            // The items exist only in the edit session until this submit; the delete below then
            // sees them.
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            // Succeeds because nothing was printed; the order is read again by id so that it
            // carries the submitted items.
            PluginContext.Operations.DeleteOrderAndHideItemsFromOlap(adminCredentials, PluginContext.Operations.GetOrderById(createdOrder.Id));
        }

        /// <summary>
        /// Printing an item and then deleting it without write-off is enough to make the whole
        /// order deletable again.
        /// </summary>
        [Test, Category(TestCategories.EnvironmentSpecific)]
        public void RemoveOrder_WithProductsDeletedWithoutWriteoff()
        {
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var writeoffOptionsWithOrderWithoutWriteoff = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

            var createdOrder = CreateOrder();
            var addedItem = PluginContext.Operations.AddOrderProductItem(1, product, createdOrder,
                createdOrder.Guests.First(), credentials: adminCredentials);

            // Printing is what blocks plain deletion, as RemoveOrder_WithPrintedProducts shows;
            // the order is fetched again so that it contains the added item.
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(createdOrder.Id), new List<IOrderProductItem> { addedItem });
            // Deletes the printed item using the removal type looked up for the without-write-off
            // case, passing a reason text and a read-only list with just that item.
            PluginContext.Operations.DeletePrintedOrderItems("Delete printed product without writeoff.",
                WriteoffOptions.WithoutWriteoff(writeoffOptionsWithOrderWithoutWriteoff),
                PluginContext.Operations.GetOrderById(createdOrder.Id),
                new List<IOrderRootItem>() { addedItem }.AsReadOnly(),
                adminCredentials);

            PluginContext.Operations.DeleteOrderAndHideItemsFromOlap(adminCredentials, PluginContext.Operations.GetOrderById(createdOrder.Id));
        }

        /// <summary>
        /// Once an item is printed and left in place, deleting the order must fail with
        /// ConstraintViolationException.
        /// </summary>
        [Test, Category(TestCategories.EnvironmentSpecific)]
        public void RemoveOrder_WithPrintedProducts()
        {
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var order = CreateOrder();
            var addedItem = PluginContext.Operations.AddOrderProductItem(1, product, order,
                order.Guests.First(), credentials: adminCredentials);
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { addedItem });
            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.DeleteOrderAndHideItemsFromOlap(adminCredentials, PluginContext.Operations.GetOrderById(order.Id)));
        }

        /// <summary>
        /// Deleting the printed item with write-off to the cafe still leaves the order undeletable,
        /// unlike the without-write-off case above.
        /// </summary>
        [Test, Category(TestCategories.EnvironmentSpecific)]
        public void RemoveOrder_WithProductsDeletedWithWriteoff()
        {
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var writeoffOptionsWithWriteoffToCafe = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithWritingOffTypeId);

            var order = CreateOrder();
            var addedItem = PluginContext.Operations.AddOrderProductItem(1, product, order,
                order.Guests.First(), credentials: adminCredentials);

            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new List<IOrderProductItem> { addedItem });
            PluginContext.Operations.DeletePrintedOrderItems("Delete printed product with writeoff.",
                WriteoffOptions.WriteoffToCafe(writeoffOptionsWithWriteoffToCafe),
                PluginContext.Operations.GetOrderById(order.Id),
                new List<IOrderRootItem> { addedItem }.AsReadOnly(),
                adminCredentials);
            // Expected to throw even though the item itself is gone, because the write-off was
            // recorded against this order.
            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.DeleteOrderAndHideItemsFromOlap(adminCredentials, PluginContext.Operations.GetOrderById(order.Id)));
        }

        /// <summary>
        /// Deleting the same order twice: the first call succeeds and the second throws
        /// InvalidOperationException.
        /// </summary>
        [Test, Category(TestCategories.EnvironmentSpecific)]
        public void RemoveOrder_OrderIsRemoved()
        {
            var createdOrder = CreateOrder();

            PluginContext.Operations.DeleteOrderAndHideItemsFromOlap(adminCredentials, createdOrder);
            // Reuses the original object returned by CreateOrder, so both calls name the same
            // order id.
            Assert.Throws<System.InvalidOperationException>(() => PluginContext.Operations.DeleteOrderAndHideItemsFromOlap(adminCredentials, createdOrder));
        }

        /// <summary>
        /// Deleting an order that has a banquet attached leaves the banquet reserve in place with
        /// status New; the reserve is then cancelled on its own.
        /// </summary>
        [Test, Category(TestCategories.EnvironmentSpecific)]
        public void RemoveOrder_OrderWithBanquet()
        {
            var client = new PhoneDto()
            {
                PhoneValue = ClientPhone,
                IsMain = true
            };
            var editSession = PluginContext.Operations.CreateEditSession();
            // Creates a client with one phone marked main; null and DateTime.Now fill the
            // remaining arguments of CreateClient.
            var newClient = editSession.CreateClient(Guid.NewGuid(), ClientName, new List<PhoneDto>() { client }, null, DateTime.Now);
            // Get maps the stub from the edit session to the saved client, which CreateBanquet
            // below needs.
            var savedClient = PluginContext.Operations.SubmitChanges(adminCredentials, editSession).Get(newClient);

            var createdOrder = CreateOrder();
            // Adds a second, named guest on top of the one CreateOrder already added.
            PluginContext.Operations.AddOrderGuest(ClientName, createdOrder, adminCredentials);

            // The banquet is set three hours ahead, so for example an order made at 12:00 gets a
            // banquet at 15:00.
            var banquet = PluginContext.Operations.CreateBanquet(DateTime.Now + TimeSpan.FromHours(3), savedClient,
                PluginContext.Operations.GetOrderById(createdOrder.Id), adminCredentials);

            PluginContext.Operations.DeleteOrderAndHideItemsFromOlap(adminCredentials, PluginContext.Operations.GetOrderById(createdOrder.Id));

            // Shows that deleting the order did not cancel or remove the reserve.
            Assert.AreEqual(ReserveStatus.New, PluginContext.Operations.GetReserveById(banquet.Id).Status);

            // Cancelling with ClientRefused is what moves the status to Canceled, as checked on
            // the next line.
            PluginContext.Operations.CancelReserve(adminCredentials, banquet, ReserveCancelReason.ClientRefused);

            Assert.AreEqual(ReserveStatus.Canceled, PluginContext.Operations.GetReserveById(banquet.Id).Status);
        }

        /// <summary>
        /// A new delivery whose single item was never printed can be cancelled.
        /// </summary>
        [Test, Category(TestCategories.EnvironmentSpecific)]
        public void RemoveDelivery_WithNotPrintedProducts()
        {
            var deliveryOrder = CreateDeliveryOrder();
            // Takes the last cancel cause in the list; Last needs at least one cause, or it
            // throws.
            var cancelCause = PluginContext.Operations.GetDeliveryCancelCauses().Last();

            PluginContext.Operations.CancelNewDeliveryAndHideItemsFromOlap(adminCredentials, deliveryOrder, cancelCause);
        }

        [Test, Category(TestCategories.EnvironmentSpecific)]
        public void RemoveDelivery_WithPreliminaryPayments()
        {
            var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
            var cancelCause = PluginContext.Operations.GetDeliveryCancelCauses().Last();

            var deliveryOrder = CreateDeliveryOrder();
            // Adds a preliminary cash payment of 150 before cancelling, showing that such a
            // payment does not stop a new delivery from being cancelled.
            PluginContext.Operations.AddPreliminaryPaymentItem(150, null, paymentType, deliveryOrder, credentials: adminCredentials);

            PluginContext.Operations.CancelNewDeliveryAndHideItemsFromOlap(adminCredentials, deliveryOrder, cancelCause);
        }

        [Test, Category(TestCategories.EnvironmentSpecific)]
        public void RemoveDelivery_WithProductsDeletedWithoutWriteoff()
        {
            var writeoffOptionsWithOrderWithoutWriteoff = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);
            var cancelCause = PluginContext.Operations.GetDeliveryCancelCauses().Last();

            var deliveryOrder = CreateDeliveryOrder();

            // CreateDeliveryOrder adds one product, so the first cooking item is that product.
            var addedItem = deliveryOrder.Items.OfType<IOrderCookingItem>().First();
            PluginContext.Operations.PrintOrderItems(adminCredentials,
                PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id), new List<IOrderCookingItem> { addedItem });
            PluginContext.Operations.DeletePrintedOrderItems("Delete printed product without writeoff.",
                WriteoffOptions.WithoutWriteoff(writeoffOptionsWithOrderWithoutWriteoff),
                PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id),
                new List<IOrderRootItem>() { addedItem }.AsReadOnly(),
                adminCredentials);

            // Passes the delivery object returned at creation, not one read again after the print
            // and delete.
            PluginContext.Operations.CancelNewDeliveryAndHideItemsFromOlap(adminCredentials, deliveryOrder, cancelCause);
        }

        /// <summary>
        /// A delivery with a printed item that was not deleted cannot be cancelled.
        /// </summary>
        [Test, Category(TestCategories.EnvironmentSpecific)]
        public void RemoveDelivery_WithPrintedProducts()
        {
            var cancelCause = PluginContext.Operations.GetDeliveryCancelCauses().Last();

            var deliveryOrder = CreateDeliveryOrder();

            var addedItem = deliveryOrder.Items.OfType<IOrderCookingItem>().First();
            PluginContext.Operations.PrintOrderItems(adminCredentials,
                PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id), new List<IOrderCookingItem> { addedItem });

            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.CancelNewDeliveryAndHideItemsFromOlap(adminCredentials, deliveryOrder, cancelCause));
        }

        /// <summary>
        /// As with table orders, deleting the printed item with write-off still blocks cancelling
        /// the delivery.
        /// </summary>
        [Test, Category(TestCategories.EnvironmentSpecific)]
        public void RemoveDelivery_WithProductsDeletedWithWriteoff()
        {
            var writeoffOptionsWithWriteoffToCafe = PluginContext.Operations.GetRemovalTypeById(EnvironmentSpecificValues.WithWritingOffTypeId);
            var cancelCause = PluginContext.Operations.GetDeliveryCancelCauses().Last();

            var deliveryOrder = CreateDeliveryOrder();

            var addedItem = deliveryOrder.Items.OfType<IOrderCookingItem>().First();
            PluginContext.Operations.PrintOrderItems(adminCredentials,
                PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id), new List<IOrderCookingItem> { addedItem });
            PluginContext.Operations.DeletePrintedOrderItems("Delete printed product with writeoff.",
                WriteoffOptions.WriteoffToCafe(writeoffOptionsWithWriteoffToCafe),
                PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id),
                new List<IOrderRootItem> { addedItem }.AsReadOnly(),
                adminCredentials);

            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.CancelNewDeliveryAndHideItemsFromOlap(adminCredentials, deliveryOrder, cancelCause));
        }

        /// <summary>
        /// The same cancel that the admin may perform throws PermissionDeniedException for the
        /// manager session.
        /// </summary>
        [Test, Category(TestCategories.EnvironmentSpecific)]
        public void RemoveDelivery_UserWithoutPermission()
        {
            var cancelCause = PluginContext.Operations.GetDeliveryCancelCauses().Last();

            var deliveryOrder = CreateDeliveryOrder();
            Assert.Throws<PermissionDeniedException>(() => PluginContext.Operations.CancelNewDeliveryAndHideItemsFromOlap(managerCredentials, deliveryOrder, cancelCause));
        }

        /// <summary>
        /// A cancelled delivery is no longer new, so a second cancel throws
        /// CannotCancelNotNewDeliveryException rather than the InvalidOperationException seen for
        /// table orders.
        /// </summary>
        [Test, Category(TestCategories.EnvironmentSpecific)]
        public void RemoveDelivery_DeliveryIsRemoved()
        {
            var cancelCause = PluginContext.Operations.GetDeliveryCancelCauses().Last();

            var deliveryOrder = CreateDeliveryOrder();

            PluginContext.Operations.CancelNewDeliveryAndHideItemsFromOlap(adminCredentials, deliveryOrder, cancelCause);
            Assert.Throws<CannotCancelNotNewDeliveryException>(() => PluginContext.Operations.CancelNewDeliveryAndHideItemsFromOlap(adminCredentials, deliveryOrder, cancelCause));
        }

        #region Private methods

        /// <summary>
        /// Builds and submits an order on a random table, with one unnamed guest, and returns the
        /// saved order.
        /// </summary>
        private IOrder CreateOrder()
        {
            // Gathers the tables of every restaurant section with this exact name in the host
            // terminal group and picks one of them at random.
            var table = Rand.GetRandom(PluginContext.Operations.GetTerminalsGroupRestaurantSections(PluginContext.Operations.GetHostTerminalsGroup())
                .Where(section => section.Name == "Бар")
                .SelectMany(section => section.Tables));

            var editSession = PluginContext.Operations.CreateEditSession();
            var createdOrder = editSession.CreateOrder(table);

            // Every order made here has one guest, so the tests can use Guests.First().
            editSession.AddOrderGuest(order: createdOrder);

            // Submits under the admin and uses Get to map the session stub to the saved order.
            return PluginContext.Operations.SubmitChanges(adminCredentials, editSession).Get(createdOrder);
        }

        /// <summary>
        /// Builds a new delivery order with one product item for a named guest, submits it under
        /// the admin, and returns the saved delivery.
        /// </summary>
        private IDeliveryOrder CreateDeliveryOrder()
        {
            var createDate = DateTime.Now;
            var client = new PhoneDto()
            {
                PhoneValue = ClientPhone,
                IsMain = true
            };

            // The street id comes from EnvironmentSpecificValues and the region is left as
            // Guid.Empty; the house and flat are fixed.
            var address = new AddressDto()
            {
                StreetId = EnvironmentSpecificValues.BolshayaKrasnayaStreetId,
                RegionId = Guid.Empty,
                House = "79",
                Flat = "19"
            };
            // Expected delivery is one hour after creation, matching the 60-minute estimate below:
            // created at 12:00 means expected at 13:00.
            var expectedDate = createDate.AddHours(1);
            // Picks the last order type whose service type is delivery; Last throws if there is
            // none.
            var orderType = PluginContext.Operations.GetOrderTypes().Last(t => t.OrderServiceType == OrderServiceTypes.DeliveryService);
            var createdByClient = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);
            var estimatedDeliveryTime = TimeSpan.FromMinutes(60);
            // The last user returned is recorded as the creator, whoever that is in the
            // environment.
            var createdByUser = PluginContext.Operations.GetUsers().Last();

            var orderGuestStubs = new List<IOrderGuestItemStub>();
            var productToAdd = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            var editSession = PluginContext.Operations.CreateEditSession();

            // Two new GUIDs and an order number picked at random between 100 and 99999 identify
            // the delivery, so repeated runs do not reuse the same values.
            var createdDeliveryOrder = editSession.CreateDeliveryOrder(
                Guid.NewGuid(),
                Guid.NewGuid(),
                Rand.GetRandomInt32(100, 99999), //Random order number
                createDate,
                client.PhoneValue,
                address,
                expectedDate,
                orderType,
                createdByClient,
                createdByUser,
                estimatedDeliveryTime);

            // The guest stub is kept so that the product item can be attached to it.
            orderGuestStubs.Add(editSession.AddOrderGuest(ClientName, createdDeliveryOrder));

            // This single product is the one item that the delivery tests later print and delete.
            editSession.AddOrderProductItem(1, productToAdd, createdDeliveryOrder, orderGuestStubs.Last());

            // Returns the saved delivery, whose Items the delivery tests read directly without
            // fetching it again.
            return PluginContext.Operations.SubmitChanges(adminCredentials, editSession).Get(createdDeliveryOrder);
        }

        #endregion
    }
}
