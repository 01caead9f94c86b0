/*
 * NUnit tests for moving an order item from one order to another through the operation service.
 * SetUp builds a first order on a random "Бар" table with one guest, a 1.5 sausage item and a 1
 * mashed potatoes item. It submits that order with admin credentials and keeps the order and its
 * sausage item in fields. Each test then creates a second order with CreateOrder. It either
 * expects a specific exception from MoveOrderItemToAnotherOrder when one argument is null or
 * mismatched, or passes when the valid call does not throw. Product ids and tables come from the
 * test environment, which is why every test carries the EnvironmentSpecific category.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;

using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Exceptions;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
    [TestFixture]
    public sealed class MoveProducts : TestFixtureBase
    {
        /// <summary>
        /// Service and credentials are reassigned in every SetUp and shared by all tests and by
        /// CreateOrder.
        /// </summary>
        private IOperationService operationService;
        private ICredentials adminCredentials;
        private ICredentials waiterCredentials;

        /// <summary>
        /// SetUp fills orderFirst and the sausage item; orderSecond is assigned inside each test by
        /// CreateOrder.
        /// </summary>
        private IOrder orderFirst;
        private IOrder orderSecond;
        private IOrderProductItem orderItemProductFirst;

        protected override void SetUp()
        {
            operationService = ServiceProvider.Instance.GetService<IOperationService>();
            // Both logins are needed because the permission test expects the second set of
            // credentials to be refused for the move.
            adminCredentials = operationService.AuthenticateByPin("777");
            waiterCredentials = operationService.AuthenticateByPin("111");
            var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var mashedPotatoes = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            // A table is picked at random from all tables in sections with this exact name, so
            // runs may use different tables.
            var table = Rand.GetRandom(
                operationService
                    .GetRestaurantSections()
                    .Where(section => section.Name == "Бар")
                    .SelectMany(section => section.Tables));
            // Objects created in an edit session are stubs; real entities only exist after
            // SubmitChanges, and are looked up from the result by their stub.
            var editSession = operationService.CreateEditSession();
            var firstOrderStub = editSession.CreateOrder(table);
            var firstOrderGuestItemStub = editSession.AddOrderGuest(null, firstOrderStub);
            var orderItemProductFirstStub = editSession.AddOrderProductItem(
                1.5m,
                sausage,                
                firstOrderStub,
                firstOrderGuestItemStub,
                null,
                OrderItemCourse.FIRST_COURSE,
                null);
            // The second item is never read back; it keeps the source order from holding only the
            // item being moved.
            editSession.AddOrderProductItem(
                1,
                mashedPotatoes,                
                firstOrderStub,
                firstOrderGuestItemStub,
                null,
                OrderItemCourse.FIRST_COURSE,
                null);
            // The admin submits here, so the source order used by most tests is created with admin
            // rights.
            var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);
            orderFirst = submittedEntities.Get(firstOrderStub);
            orderItemProductFirst = submittedEntities.Get(orderItemProductFirstStub);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_ProductIsNull()
        {
            // The destination order gets its single guest from CreateOrder, and First picks that
            // guest.
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();
            // Only the item argument is null; every other argument is valid, so the
            // ArgumentNullException can only come from that item.
            Assert.Throws<ArgumentNullException>(() => operationService.MoveOrderItemToAnotherOrder(null, orderFirst, destinationGuest, orderSecond, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_DestinationGuestIsNull()
        {
            orderSecond = CreateOrder(adminCredentials);
            Assert.Throws<ArgumentNullException>(() => operationService.MoveOrderItemToAnotherOrder(orderItemProductFirst, orderFirst, null, orderSecond, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_OrderIsNull()
        {
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();
            Assert.Throws<ArgumentNullException>(() => operationService.MoveOrderItemToAnotherOrder(orderItemProductFirst, orderFirst, destinationGuest, null, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_CredentialsAreNull()
        {
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();
            Assert.Throws<ArgumentNullException>(() => operationService.MoveOrderItemToAnotherOrder(orderItemProductFirst, orderFirst, destinationGuest, orderSecond, null));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder()
        {
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();
            operationService.MoveOrderItemToAnotherOrder(orderItemProductFirst, orderFirst, destinationGuest, orderSecond, adminCredentials);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_GuestDoesNotExistInOrder()
        {
            // The guest belongs to orderFirst but the destination is orderSecond, so the guest is
            // not found in the target order.
            var destinationGuest = orderFirst.Guests.First();
            orderSecond = CreateOrder(adminCredentials);

            Assert.Throws<EntityNotFoundException>(() => operationService.MoveOrderItemToAnotherOrder(orderItemProductFirst, orderFirst, destinationGuest, orderSecond, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_GuestFromOtherOrder()
        {
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();

            // Reverse mismatch: the guest comes from orderSecond while orderFirst is passed as the
            // destination.
            Assert.Throws<EntityNotFoundException>(() => operationService.MoveOrderItemToAnotherOrder(orderItemProductFirst, orderFirst, destinationGuest, orderFirst, adminCredentials));
        }

        /// <summary>
        /// Тест перемещення блюда с модификаторами
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_ProductWithModifier()
        {
            // Single holds because SetUp added exactly one guest to this order.
            var orderFirstGuestItem = orderFirst.Guests.Single();
            var hamburger = operationService.GetProductById(EnvironmentSpecificValues.HamburgerId);
            var mashedPotatoes = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var mayonnaise = operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);
            var editSession = operationService.CreateEditSession();
            // This overload takes an explicit new Guid first and puts the course last, unlike the
            // one used in SetUp.
            var orderItemHamburger = editSession.AddOrderProductItem(
                Guid.NewGuid(),
                1m,
                hamburger,
                orderFirst,
                orderFirstGuestItem,
                null,
                OrderItemCourse.FIRST_COURSE);
            editSession.AddOrderProductItem(
                Guid.NewGuid(),
                1m,
                mashedPotatoes,
                orderFirst,
                orderFirstGuestItem,
                null,
                OrderItemCourse.FIRST_COURSE);
            // The mayonnaise modifier is attached to the hamburger item, so the move must carry an
            // item that has a child modifier.
            editSession.AddOrderModifierItem(Guid.NewGuid(), 1, mayonnaise, null, orderFirst, orderItemHamburger);
            var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);

            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();

            // The order is reloaded after the submit, so the order passed to the move includes the
            // hamburger, potatoes and modifier added above.
            orderFirst = operationService.GetOrderById(orderFirst.Id);
            // Success is the absence of an exception; nothing about the resulting orders is
            // asserted.
            operationService.MoveOrderItemToAnotherOrder(submittedEntities.Get(orderItemHamburger), orderFirst, destinationGuest, orderSecond, adminCredentials);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_UserWithoutPermissions()
        {
            // Single throws unless exactly one table numbered 101 exists in the environment.
            var table = operationService.GetTables().Single(t => t.Number == 101);
            var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var editSession = operationService.CreateEditSession();
            var firstOrderStub = editSession.CreateOrder(table);
            var firstOrderGuestItemStub = editSession.AddOrderGuest(null, firstOrderStub);
            var orderItemProductFirstStub = editSession.AddOrderProductItem(
                1.5m,
                sausage,
                firstOrderStub,
                firstOrderGuestItemStub,
                null,
                OrderItemCourse.FIRST_COURSE,
                null);
            // The waiter submits this source order, unlike the admin-created order from SetUp.
            ISubmittedEntities submittedEntities = operationService.SubmitChanges(waiterCredentials, editSession);
            orderFirst = submittedEntities.Get(firstOrderStub);
            var orderItemProductFirst = submittedEntities.Get(orderItemProductFirstStub);

            // The destination order is still created with admin credentials, so only the move
            // itself runs as the waiter.
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();

            // PermissionDeniedException is expected when the waiter performs the move, even on an
            // order the waiter created.
            Assert.Throws<PermissionDeniedException>(() =>  operationService.MoveOrderItemToAnotherOrder(orderItemProductFirst, orderFirst, destinationGuest, orderSecond, waiterCredentials));
        }

        /// <summary>
        /// Builds and submits an order with one unnamed guest and no items on a random "Бар" table,
        /// using the given credentials.
        /// </summary>
        private IOrder CreateOrder(ICredentials credentials)
        {
            var table = Rand.GetRandom(
                operationService
                    .GetRestaurantSections()
                    .Where(section => section.Name == "Бар")
                    .SelectMany(section => section.Tables));

            var editSession = operationService.CreateEditSession();
            var orderStub = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, orderStub);
            var submittedEntities = operationService.SubmitChanges(credentials, editSession);
            // The stub is resolved to the submitted order, whose Guests collection is what the
            // tests read the destination guest from.
            return submittedEntities.Get(orderStub);
        }
    }
}
