/*
 * NUnit tests that exercise moving an order product item from one order to another through the
 * operation service. SetUp creates and submits an order on a table drawn from the sections named
 * "Бар", with one guest and two first-course product items, and keeps the stored order and its
 * first item in fields. Each test then builds a destination order with the CreateOrder helper and
 * calls MoveOrderItemToAnotherOrder, either expecting a specific exception or passing when nothing
 * is thrown.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Api.V5.Extensions;
using Brarovo.Framework.Common;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
    [TestFixture()]
    public sealed class MoveProducts : TestFixtureBase
    {
        /// <summary>
        /// Service resolved in SetUp; every other member reads this field, so SetUp must run before
        /// any of them.
        /// </summary>
        private IOperationService operationService;
        /// <summary>
        /// Credentials from the PIN literal below; they submit most orders, and the tests expect
        /// them to be allowed to move items.
        /// </summary>
        private ICredentials adminCredentials;
        /// <summary>
        /// Credentials used only by the permission test, which expects the move to be denied to
        /// them.
        /// </summary>
        private ICredentials waiterCredentials;

        /// <summary>
        /// Source order for the moves, taken from the submit result so it refers to the stored
        /// order rather than the edit-session draft.
        /// </summary>
        private IOrder orderFirst;
        /// <summary>
        /// Destination order, reassigned by each test through CreateOrder.
        /// </summary>
        private IOrder orderSecond;
        /// <summary>
        /// Stored copy of the 1.5-quantity item from SetUp; the moved item in most tests.
        /// </summary>
        private IOrderProductItem orderItemProductFirst;

        protected override void SetUp()
        {
            operationService = ServiceProvider.Instance.GetService<IOperationService>();

            adminCredentials = operationService.AuthenticateByPin("777");
            waiterCredentials = operationService.AuthenticateByPin("111");

            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var additionalProduct = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            // Rand.GetRandom picks one table from all tables of the sections whose name equals the
            // literal.
            var randomTable = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));

            var editSession = operationService.CreateEditSession();
            var order = editSession.CreateOrder(randomTable);
            // A null first argument still adds a guest; the items below are attached to it.
            var guest = editSession.AddOrderGuest(null, order);

            var orderProductItem = editSession.AddOrderProductItem(
                (decimal) 1.5,
                product,
                order,
                guest,
                null,
                OrderItemCourse.FirstCourse);

            // Second item with the same guest and course; it stays in the source order and is
            // never moved.
            editSession.AddOrderProductItem(
                 1,
                 additionalProduct,
                 order,
                 guest,
                 null,
                 OrderItemCourse.FirstCourse);

            // Nothing is stored until this submit. Get maps each draft entity from the session to
            // its stored counterpart.
            var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);
            orderFirst = submittedEntities.Get(order);
            orderItemProductFirst = submittedEntities.Get(orderProductItem);
        }

        [Test, Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_ProductIsNull()
        {
            // The destination order is built with a real guest, so only the null item can trigger
            // the expected exception.
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();

            Assert.Throws<ArgumentNullException>(() =>
            {
                operationService.MoveOrderItemToAnotherOrder(null, orderFirst, destinationGuest, orderSecond, adminCredentials);
            });

        }

        /// <summary>
        /// Only the guest argument is null here; the item, source order, destination order and
        /// credentials are all valid.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_DestinationGuestIsNull()
        {
            orderSecond = CreateOrder(adminCredentials);

            Assert.Throws<ArgumentNullException>(() =>
            {
                operationService.MoveOrderItemToAnotherOrder(orderItemProductFirst, orderFirst, null, orderSecond, adminCredentials);
            });
        }


        [Test, Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_OrderIsNull()
        {
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();

            Assert.Throws<ArgumentNullException>(() =>
            {
                operationService.MoveOrderItemToAnotherOrder(orderItemProductFirst, orderFirst, destinationGuest, null, adminCredentials);
            });
        }

        [Test, Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_CredentialsAreNull()
        {
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();

            Assert.Throws<ArgumentNullException>(() =>
            {
                operationService.MoveOrderItemToAnotherOrder(orderItemProductFirst, orderFirst, destinationGuest, orderSecond, null);
            });
        }

        [Test, Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder()
        {
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();

            // No assertion: the test passes when the move completes without an exception.
            operationService.MoveOrderItemToAnotherOrder(orderItemProductFirst, orderFirst, destinationGuest, orderSecond, adminCredentials);
        }

        [Test, Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_GuestDoesNotExistInOrder()
        {
            // The guest belongs to the source order, not to the destination orderSecond, so the
            // call should fail to find it in the destination.
            var destinationGuest = orderFirst.Guests.First();
            orderSecond = CreateOrder(adminCredentials);

            Assert.Throws<EntityNotFoundException>(() =>
            {
                operationService.MoveOrderItemToAnotherOrder(orderItemProductFirst, orderFirst, destinationGuest, orderSecond, adminCredentials);
            });
        }

        [Test, Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_GuestFromOtherOrder()
        {
            // Reverse case: the guest comes from orderSecond, but orderFirst is passed as both
            // source and destination.
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();
            Assert.Throws<EntityNotFoundException>(() =>
            {
                operationService.MoveOrderItemToAnotherOrder(orderItemProductFirst, orderFirst, destinationGuest, orderFirst, adminCredentials);
            });
        }

        [Test, Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_ProductWithModifier()
        {
            // Single throws unless SetUp left exactly one guest on the source order.
            var sourceGuest = orderFirst.Guests.Single();
            var hamburger = operationService.GetProductById(EnvironmentSpecificValues.HamburgerId);
            var mashedPotatoes = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var mayonnaise = operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

            var editSession = operationService.CreateEditSession();
            // This overload also takes an explicit Guid, supplied here with Guid.NewGuid(), for
            // each new item.
            var productItem = editSession.AddOrderProductItem(
                Guid.NewGuid(),
                1,
                hamburger,
                orderFirst,
                sourceGuest,
                null,
                OrderItemCourse.FirstCourse);
            editSession.AddOrderProductItem(
                Guid.NewGuid(),
                1,
                mashedPotatoes,
                orderFirst,
                sourceGuest,
                null,
                OrderItemCourse.FirstCourse);

            // Attaches a modifier to the hamburger item, so the item being moved carries a
            // modifier.
            editSession.AddOrderModifierItem(
                Guid.NewGuid(),
                1,
                mayonnaise,
                null,
                orderFirst,
                productItem);

            var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);

            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();
            // Refetches the source order after the submit, so the move receives the order as
            // stored with the new items rather than the instance captured in SetUp.
            orderFirst = operationService.GetOrderById(orderFirst.Id);

            // Moves the stored hamburger item; the test passes when no exception is thrown.
            operationService.MoveOrderItemToAnotherOrder(
                submittedEntities.Get(productItem),
                orderFirst,
                destinationGuest,
                orderSecond,
                adminCredentials
                );
        }

        [Test, Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_UserWithoutPermissions()
        {
            // Uses the table numbered 101 instead of a random bar table; Single throws unless
            // exactly one such table exists.
            var randomTable = operationService.GetTables().Single(t => t.Number == 101);
            var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

            var editSession = operationService.CreateEditSession();
            var order = editSession.CreateOrder(randomTable);
            var guest = editSession.AddOrderGuest(null, order);

            var orderProductItem = editSession.AddOrderProductItem(
                (decimal)1.5,
                sausage,
                order,
                guest,
                null,
                OrderItemCourse.FirstCourse);

            // The order is submitted with the waiter credentials, so those credentials could
            // create the order before the move is attempted with them.
            var submittedEntities = operationService.SubmitChanges(waiterCredentials, editSession);
            orderFirst = submittedEntities.Get(order);
            var product = submittedEntities.Get(orderProductItem);

            // The destination order is created with the admin credentials, so only the move itself
            // uses the waiter credentials.
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();

            Assert.Throws<PermissionDeniedException>(() =>
            {
                operationService.MoveOrderItemToAnotherOrder(product, orderFirst, destinationGuest, orderSecond, waiterCredentials);
            });
        }

        /// <summary>
        /// Creates and submits an order on a random table from the sections named "Бар", with
        /// exactly one guest, so callers can take Guests.First() as its only guest. Returns the
        /// stored order from the submit result.
        /// </summary>
        private IOrder CreateOrder(ICredentials credentials)
        {
            var randomTable = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар")
                .SelectMany(section => section.Tables));

            var editSession = operationService.CreateEditSession();
            var order = editSession.CreateOrder(randomTable);
            editSession.AddOrderGuest(null, order);

            var submittedEntities = operationService.SubmitChanges(credentials, editSession);

            return submittedEntities.Get(order);
        }
    }
}
