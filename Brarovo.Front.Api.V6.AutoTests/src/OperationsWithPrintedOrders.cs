/*
 * Runs NUnit tests against a live IOperationService to check what happens to order items once they
 * are printed: printing them, deleting printed items and modifiers with or without write-off,
 * changing or deleting printed content, printing a bill cheque, billing, and cancelling a bill.
 * Every test builds its own order through CreateOrder, which submits one table order with one
 * guest. It then adds products through AddProduct or an edit session, prints them and calls the
 * operation under test. Most calls after creation receive the order read again by id rather than
 * the object returned at creation. The credentials stored in SetUp are shared by all tests, and
 * the product, removal-type and order-type ids come from EnvironmentSpecificValues, so the tests
 * depend on an environment holding those entities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
    [TestFixture]
    public sealed class OperationsWithPrintedOrders : TestFixtureBase
    {
        /// <summary>
        /// Resolved in SetUp from the shared ServiceProvider; every test and both private helpers
        /// go through this one instance.
        /// </summary>
        private IOperationService operationService;
        /// <summary>
        /// Credentials from the first PIN; every operation in the fixture uses them except the two
        /// permission checks.
        /// </summary>
        private ICredentials adminCredentials;
        /// <summary>
        /// Credentials from the second PIN, used only by the permission tests, which expect
        /// CancelBill and CreateOrder with them to throw PermissionDeniedException.
        /// </summary>
        private ICredentials waiterCredentials;
        
        /// <summary>
        /// The service must be resolved first, because both AuthenticateByPin calls go through it;
        /// the resulting credentials are kept in fields and the tests never refresh them.
        /// </summary>
        protected override void SetUp()
        {
            this.operationService = ServiceProvider.Instance.GetService<IOperationService>();
            this.adminCredentials = this.operationService.AuthenticateByPin("777");
            this.waiterCredentials = this.operationService.AuthenticateByPin("111");
        }

        /// <summary>
        /// The order exists and holds an addable item, so only the null credentials are wrong;
        /// PrintOrderItems is expected to reject the call with ArgumentNullException.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void PrintOrderItem_OrderCredentialsAreNull()
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            // AddProduct reads the order by id itself, so passing order.Id rather than the order
            // object is enough.
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 1.25m, guest);
            
            Assert.Throws<ArgumentNullException>(() =>
            {
                this.operationService.PrintOrderItems(null, order, new[] {orderItemProduct});
            });
        }
        
        /// <summary>
        /// No order is created here. The item list is empty, which on its own draws
        /// ArgumentException in PrintOrderItem_OrderIsEmpty, yet the expected type is
        /// ArgumentNullException, so the null order is expected to be caught before the list is
        /// checked.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void PrintOrderItem_OrderIsNull()
        {
            Assert.Throws<ArgumentNullException>(() =>
            {
                this.operationService.PrintOrderItems(this.adminCredentials, null, Array.Empty<IOrderCookingItem>());
            });
        }
        
        /// <summary>
        /// A null item collection, unlike an empty one, is expected to draw ArgumentNullException.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void PrintOrderItem_OrderItemIsNull()
        {
            var order = CreateOrder(this.adminCredentials);

            Assert.Throws<ArgumentNullException>(() =>
            {
                this.operationService.PrintOrderItems(this.adminCredentials, order, null);
            });
        }

        [Test, Category("EnvironmentSpecific")]
        public void PrintOrderItem_OrderIsEmpty()
        {
            var order = CreateOrder(this.adminCredentials);

            // Assert.Throws matches the exact type, so this passes only for ArgumentException
            // itself and not for its subclass ArgumentNullException; an empty but non-null item
            // array is expected to count as an invalid argument.
            Assert.Throws<ArgumentException>(() =>
            {
                this.operationService.PrintOrderItems(this.adminCredentials, order, Array.Empty<IOrderCookingItem>());
            });
        }
        
        /// <summary>
        /// An item that was never printed can be removed with the plain DeleteOrderItem. Printing
        /// it afterwards is expected to raise EntityNotFoundException, while the
        /// printed-then-deleted case below expects ConstraintViolationException instead.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void PrintOrderItem_ProductIsDeleted()
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 1.25m, guest);
            this.operationService.DeleteOrderItem(this.operationService.GetOrderById(order.Id), orderItemProduct, this.adminCredentials);

            Assert.Throws<EntityNotFoundException>(() =>
            {
                // orderItemProduct is still the object AddProduct returned before the deletion,
                // and it is printed against the order as read after that deletion.
                this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] {orderItemProduct});
            });
        }
        
        /// <summary>
        /// The item is printed and then removed through DeletePrintedOrderItem, and printing it a
        /// second time is expected to be refused with ConstraintViolationException.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void PrintOrderItem_ProductIsPrintedAndDeleted()
        {
            var order = this.CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, 2, guest);

            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });

            var withoutWriteoffRemovalType = this.operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);
            // WithoutWriteoff wraps the removal type found at WithoutWritingOffTypeId; every
            // successful deletion of a printed item in this fixture uses this pairing, except
            // DeletePrintedOrderItemWithWritingOff.
            var writeoffOption = WriteoffOptions.WithoutWriteoff(withoutWriteoffRemovalType);
            this.operationService.DeletePrintedOrderItem("Comment", writeoffOption, this.operationService.GetOrderById(order.Id), orderItemProduct, this.adminCredentials);
            
            Assert.Throws<ConstraintViolationException>(() => {
                this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });
            });
        }
        
        /// <summary>
        /// The product and its modifier get Guids chosen by the test, so the item can be found by
        /// id afterwards; PrintTime is expected to be empty before printing and set after.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void PrintOrderItem()
        {
            var productId = Guid.NewGuid();
            var modifierId = Guid.NewGuid();
            var order = this.CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();

            var hamburgerProduct = this.operationService.GetProductById(EnvironmentSpecificValues.HamburgerId);
            var mayonnaiseProduct = this.operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

            // The edit session gathers the product and its modifier, and both go to the service in
            // the single SubmitChanges call below; AddOrderProductItem returns a stub that serves
            // as the modifier's parent.
            var editSession = this.operationService.CreateEditSession();
            var orderItemProductStub = editSession.AddOrderProductItem(
                productId,
                1,
                hamburgerProduct,
                order,
                guest);
            // The modifier hangs off the product stub, not off a submitted item, so it has to be
            // added to the same session before SubmitChanges; the null argument is passed as it
            // stands.
            editSession.AddOrderModifierItem(
                modifierId,
                1,
                mayonnaiseProduct,
                null,
                order,
                orderItemProductStub);

            // Get maps the stub to the submitted item. The assertion then finds that item by the
            // chosen Guid in a fresh read of the order, using Single, which throws if zero or
            // several items match.
            var orderProductItem = this.operationService.SubmitChanges(this.adminCredentials, editSession).Get(orderItemProductStub);
            Assert.IsFalse(
                this.operationService.GetOrderById(order.Id).Items.Single(p => p.Id == productId).PrintTime.HasValue);

            // Only the product item is listed, and the modifier is not passed separately.
            this.operationService.PrintOrderItems(
                this.adminCredentials,
                this.operationService.GetOrderById(order.Id),
                new[] {orderProductItem});

            // Confirms that the submitted item kept the Guid given when it was added to the
            // session.
            Assert.AreEqual(productId, orderProductItem.Id);
            Assert.IsTrue(
                this.operationService.GetOrderById(order.Id).Items.Single(p => p.Id == productId).PrintTime.HasValue);
        }

        /// <summary>
        /// Prints two items in two separate PrintOrderItems calls, adding the second only after the
        /// first was printed, and expects both to carry a PrintTime at the end.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void PrintOrderItemsSequentially()
        {
            var productFirstId = Guid.NewGuid();
            var productSecondId = Guid.NewGuid();
            var modifierId = Guid.NewGuid();
            var order = this.CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();

            var hamburgerProduct = this.operationService.GetProductById(EnvironmentSpecificValues.HamburgerId);
            var baguetteProduct = this.operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
            var mayonnaiseProduct = this.operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);
            
            var editSession = this.operationService.CreateEditSession();
            var orderItemProductStub = editSession.AddOrderProductItem(
                productFirstId,
                1,
                hamburgerProduct,
                order,
                guest);
            editSession.AddOrderModifierItem(
                modifierId,
                1,
                mayonnaiseProduct,
                null,
                order,
                orderItemProductStub);

            var orderProductItemFirst = this.operationService.SubmitChanges(this.adminCredentials, editSession).Get(orderItemProductStub);
            this.operationService.PrintOrderItems(
                this.adminCredentials,
                this.operationService.GetOrderById(order.Id),
                new[] { orderProductItemFirst });

            // This item is added straight through the service rather than an edit session, with
            // amount 25.25 and a null argument, to the order as read after the first print.
            var orderProductItemSecond = this.operationService.AddOrderProductItem(productSecondId, 25.25m, baguetteProduct, this.operationService.GetOrderById(order.Id), guest, null, this.adminCredentials);
          
            this.operationService.PrintOrderItems(
                this.adminCredentials,
                this.operationService.GetOrderById(order.Id),
                new[] { orderProductItemSecond });
            
            // The first item is expected to keep its PrintTime through the second print call, and
            // the second is expected to have gained one.
            Assert.IsTrue(
                this.operationService.GetOrderById(order.Id).Items.Single(p => p.Id == productFirstId).PrintTime.HasValue);
            Assert.IsTrue(
                this.operationService.GetOrderById(order.Id).Items.Single(p => p.Id == productSecondId).PrintTime.HasValue);
        }

        /// <summary>
        /// There is no assertion, so NUnit passes the test as long as printing an item of the
        /// product at AutoPrintedDishId raises no exception.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void PrintAutoPrintedOrderItem()
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();

            // Despite its name, this is the submitted item returned by AddProduct, not an
            // edit-session stub.
            var orderItemProductStub = AddProduct(order.Id, EnvironmentSpecificValues.AutoPrintedDishId, 2.25m, guest);
            
            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProductStub });
        }
        
        /// <summary>
        /// Once the item is printed, changing its amount from 1 to 2 is expected to be refused with
        /// ConstraintViolationException.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void ChangePrintedOrderItemAmount()
        {
            var order = this.CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();

            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 1m, guest);

            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });
            
            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.ChangeOrderCookingItemAmount(2, orderItemProduct, this.operationService.GetOrderById(order.Id), this.adminCredentials);
            });
        }
        
        /// <summary>
        /// NUnit skips this test because of the Ignore attribute, so its expectation is not
        /// enforced. If it ran, Assert.Catch with Exception would accept any exception type from
        /// the deletion with null write-off options.
        /// </summary>
        [Ignore("Проверяет ошибку RMS-32584, которая ещё не исправлена")]
        [Test, Category("EnvironmentSpecific")]
        public void DeletePrintedOrderItem_RemovalTypeIsEmpty()
        {
            var productId = Guid.NewGuid();
            var order = this.CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            var product = this.operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            
            var orderItemProduct = this.operationService.AddOrderProductItem(
                productId,
                1.25m,
                product,
                order,
                guest,
                null,
                this.adminCredentials);
            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });

            Assert.Catch<Exception>(() =>
            {
                this.operationService.DeletePrintedOrderItem("Test", null, this.operationService.GetOrderById(order.Id), orderItemProduct, this.adminCredentials);
            });
        }
        
        /// <summary>
        /// A null comment on an otherwise valid deletion of a printed item is expected to raise
        /// ConstraintViolationException, not ArgumentNullException. Blank and empty comments are
        /// covered by InvalidComments.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void DeletePrintedOrderItem_CommentIsNullOrEmpty()
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 1.25m, guest);
            
            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });

            IRemovalType removalType = this.operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);
            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.DeletePrintedOrderItem(null, WriteoffOptions.WithoutWriteoff(removalType), this.operationService.GetOrderById(order.Id), orderItemProduct, this.adminCredentials);
            });
        }
        
        /// <summary>
        /// Runs once per case from InvalidComments, six runs in all, each pairing a rejected
        /// comment with a removal type, always through WriteoffOptions.Auto with a null second
        /// argument.
        /// </summary>
        [Test, Category("EnvironmentSpecific"), TestCaseSource(nameof(InvalidComments))]
        public void DeletePrintedOrderItem_InvalidComment(string comment, Guid removalType)
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 90.5m, guest);
            
            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });

            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.DeletePrintedOrderItem(comment, WriteoffOptions.Auto(this.operationService.GetRemovalTypeById(removalType), null), this.operationService.GetOrderById(order.Id), orderItemProduct, this.adminCredentials);
            });
        }

        /// <summary>
        /// The removal type at ByFlyerTypeId, wrapped in Auto write-off options, is expected to be
        /// refused when deleting a printed item.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void DeletePrintedOrderItem_RemovalTypeIsNotAvailableForManualInFront()
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 1.25m, guest);

            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });

            IRemovalType removalType = this.operationService.GetRemovalTypeById(EnvironmentSpecificValues.ByFlyerTypeId);
            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.DeletePrintedOrderItem("Test", WriteoffOptions.Auto(removalType, null), this.operationService.GetOrderById(order.Id), orderItemProduct, this.adminCredentials);
            });
        }

        /// <summary>
        /// Runs once per string from ValidStrings, four runs in all. No assertion follows the call,
        /// so a pass means DeletePrintedOrderItem accepted the comment.
        /// </summary>
        [Test, Category("EnvironmentSpecific"), TestCaseSource(nameof(ValidStrings))]
        public void DeletePrintedOrderItem(string comment)
        {
            var productId = Guid.NewGuid();
            var order = this.CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            var product = this.operationService.GetProductById(EnvironmentSpecificValues.SausageId);

            var orderItemProduct = this.operationService.AddOrderProductItem(
                productId,
                1.87m,
                product,
                order,
                guest,
                null,
                this.adminCredentials);
            
            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });
            var removalType = this.operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);
            this.operationService.DeletePrintedOrderItem(comment, WriteoffOptions.WithoutWriteoff(removalType), this.operationService.GetOrderById(order.Id), orderItemProduct, this.adminCredentials);
        }
        
        /// <summary>
        /// Adds three items in one edit session, prints all three in one call, then deletes only
        /// the first, using WriteoffToCafe with the removal type at WithWritingOffTypeId; the test
        /// passes if that deletion raises nothing.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void DeletePrintedOrderItemWithWritingOff()
        {
            var order = this.CreateOrder(this.adminCredentials);
            var user = this.operationService.GetUser(this.adminCredentials);

            var guest = order.Guests.Single();
            var flyer = this.operationService.GetProductById(EnvironmentSpecificValues.FlyerDishId);
            var sandwich = this.operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
            var baguette = this.operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);

            var editSession = this.operationService.CreateEditSession();
            var orderItemProductStubOne = editSession.AddOrderProductItem(Guid.NewGuid(), 1.81m, flyer, order, guest);
            var orderItemProductStubTwo = editSession.AddOrderProductItem(Guid.NewGuid(), 1.82m, sandwich, order, guest);
            var orderItemProductStubThree = editSession.AddOrderProductItem(Guid.NewGuid(), 1.83m, baguette, order, guest);

            // SubmitChanges returns one result, and Get on it yields each stub's submitted item
            // for both the print call and the deletion.
            var submittedOrderItems = this.operationService.SubmitChanges(this.adminCredentials, editSession);
            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[]
                {
                    submittedOrderItems.Get(orderItemProductStubOne),
                    submittedOrderItems.Get(orderItemProductStubTwo),
                    submittedOrderItems.Get(orderItemProductStubThree),
                });
            
            var removalType = this.operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithWritingOffTypeId);
            this.operationService.DeletePrintedOrderItem("Test Comment", WriteoffOptions.WriteoffToCafe(removalType), this.operationService.GetOrderById(order.Id), submittedOrderItems.Get(orderItemProductStubOne), this.adminCredentials);
        }

        /// <summary>
        /// WriteoffToCafe combined with the removal type at WithoutWritingOffTypeId is expected to
        /// be refused on a printed item. The same options with WithWritingOffTypeId succeed in
        /// DeletePrintedOrderItemWithWritingOff.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void DeletePrintedOrderItemWithoutWritingOff_SetWriteOffType()
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            var product = this.operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var orderItemProduct = this.operationService.AddOrderProductItem(Guid.NewGuid(), 1.87m, product, order, guest, null, this.adminCredentials);
            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });

            var removalType = this.operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);
            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.DeletePrintedOrderItem("Test Comment", WriteoffOptions.WriteoffToCafe(removalType), this.operationService.GetOrderById(order.Id), orderItemProduct, this.adminCredentials);
            });
        }
        
        /// <summary>
        /// The item is never printed, so DeletePrintedOrderItem runs on an unprinted item and is
        /// expected to throw ConstraintViolationException.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void DeleteNotPrintedOrderItemWithWritingOff()
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            var product = this.operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var orderItemProduct = this.operationService.AddOrderProductItem(Guid.NewGuid(), 1.87m, product, order, guest, null, this.adminCredentials);

            var removalType = this.operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithWritingOffTypeId);
            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.DeletePrintedOrderItem("Test Comment", WriteoffOptions.WriteoffToCafe(removalType), this.operationService.GetOrderById(order.Id), orderItemProduct, this.adminCredentials);
            });
        }
        
        /// <summary>
        /// As above, the item is added but not printed and DeletePrintedOrderItem is called once,
        /// here with WithoutWriteoff; ConstraintViolationException is expected.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void DeletePrintedOrderItemWithoutWritingOffTwice()
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            var product = this.operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var orderItemProduct = this.operationService.AddOrderProductItem(Guid.NewGuid(), 1.87m, product, order, guest, null, this.adminCredentials);

            var removalType = this.operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);
            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.DeletePrintedOrderItem("Test Comment", WriteoffOptions.WithoutWriteoff(removalType), this.operationService.GetOrderById(order.Id), orderItemProduct, this.adminCredentials);
            });
        }
        
        /// <summary>
        /// Same setup with WriteoffToCafe and the removal type at WithWritingOffTypeId; the single
        /// call on the unprinted item is expected to throw ConstraintViolationException.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void DeletePrintedOrderItemWithWritingOffTwice()
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            var product = this.operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var orderItemProduct = this.operationService.AddOrderProductItem(Guid.NewGuid(), 1.87m, product, order, guest, null, this.adminCredentials);

            var removalType = this.operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithWritingOffTypeId);
            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.DeletePrintedOrderItem("Test Comment", WriteoffOptions.WriteoffToCafe(removalType), this.operationService.GetOrderById(order.Id), orderItemProduct, this.adminCredentials);
            });
        }

        /// <summary>
        /// The mirror of PrintOrderItem_ProductIsDeleted: once the item is printed, the plain
        /// DeleteOrderItem is expected to be refused. That is why the tests remove printed items
        /// only through DeletePrintedOrderItem.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void DeletePrintedOrderItem_UsingMethodForNotPrintedItems()
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.SandwichId, 1.5m, guest);
            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });
            
            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.DeleteOrderItem(this.operationService.GetOrderById(order.Id), orderItemProduct, this.adminCredentials);
            });
        }
        
        /// <summary>
        /// Attaches a modifier to an already submitted product, prints only the parent product,
        /// then removes the modifier with DeletePrintedOrderModifierItem; success means no
        /// exception was raised.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void DeletePrintedOrderItemModifier()
        {
            var order = this.CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            var mayonnaiseProduct = this.operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);
            
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.SandwichId, 7.5m, guest);
            // The modifier is added with amount 1 and a null argument, against a fresh read of the
            // order and the submitted product item.
            var orderItemModifier = this.operationService.AddOrderModifierItem(1, mayonnaiseProduct, null, this.operationService.GetOrderById(order.Id), orderItemProduct, this.adminCredentials);
            
            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });
            var withoutWriteoffRemovalType = this.operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);
            var writeoffOption = WriteoffOptions.WithoutWriteoff(withoutWriteoffRemovalType);
            this.operationService.DeletePrintedOrderModifierItem("Test Comment", writeoffOption, this.operationService.GetOrderById(order.Id), orderItemProduct, orderItemModifier, this.adminCredentials);
        }

        /// <summary>
        /// Only the parent product was listed in PrintOrderItems, yet removing its modifier with
        /// DeleteOrderModifierItem is expected to throw ConstraintViolationException.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void DeletePrintedOrderItemModifier_UsingMethodForNotPrintedItems()
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            var mayonnaiseProduct = this.operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);
            
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.SandwichId, 7.5m, guest);
            var orderItemModifier = this.operationService.AddOrderModifierItem(1, mayonnaiseProduct, null, this.operationService.GetOrderById(order.Id), orderItemProduct, this.adminCredentials);
            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });

            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.DeleteOrderModifierItem(this.operationService.GetOrderById(order.Id), orderItemProduct, orderItemModifier, this.adminCredentials);
            });
        }
        
        /// <summary>
        /// An order that holds a printed item is expected to be refused by DeleteOrder.
        /// CancelBill_OrderStatusIsDeleted deletes such an order without error once the item has
        /// gone through DeletePrintedOrderItem.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void DeleteOrder_PrintedProduct()
        {
            var order = this.CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.SausageId, 1, guest);
            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });

            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.DeleteOrder(this.adminCredentials, this.operationService.GetOrderById(order.Id));
            });
        }
      
        /// <summary>
        /// Builds a delivery order for a new client in one edit session and adds one product that
        /// is never printed; PrintBillCheque on the result is expected to throw
        /// ConstraintViolationException.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void PrintBillCheque_DeliveryOrder()
        {
            var editSession = this.operationService.CreateEditSession();

            var deliveryByCourierOrderType = this.operationService.GetOrderTypeById(EnvironmentSpecificValues.DeliveryByCourierOrderTypeId);
            // openTime is one hour after the current local time, and date is reused for both the
            // client and the order.
            var date = DateTime.Now;
            var openTime = date.AddHours(1);
            // Last throws when there are no active streets or no users. Regions use LastOrDefault,
            // and a missing region falls back to Guid.Empty in the address below.
            var street = this.operationService.GetActiveStreets().Last();
            var region = this.operationService.GetRegions().LastOrDefault();
            var operationUser = this.operationService.GetUsers().Last();

            var phone = new PhoneDto
            {
                PhoneValue = "+79991112233",
                IsMain = true,
            };

            var address = new AddressDto
            {
                StreetId = street.Id,
                RegionId = region?.Id ?? Guid.Empty,
                House = "125A",
                Building = "1/2",
                Flat = "149",
            };

            // The client is staged in the same session with the main phone, and the delivery order
            // below refers to it before anything is submitted; the null argument is passed as it
            // stands.
            var client = editSession.CreateClient(Guid.NewGuid(), "Jenny", new List<PhoneDto> { phone }, null, date);

            // The arguments are passed in order: 1149, the date, the phone string, the address,
            // the open time, the courier order type, the client, the chosen user and a 60-minute
            // TimeSpan.
            var deliveryOrder = editSession.CreateDeliveryOrder(
                1149,
                date,
                phone.PhoneValue,
                address,
                openTime,
                deliveryByCourierOrderType,
                client,
                operationUser,
                TimeSpan.FromMinutes(60));
            // The delivery order gets a guest explicitly, in the same way CreateOrder adds one to
            // table orders, and the product below is attached to that guest.
            var orderGuestItem = editSession.AddOrderGuest(null, deliveryOrder);

            // This overload takes no item id, unlike the calls elsewhere that pass a new Guid
            // first.
            editSession.AddOrderProductItem(
                1,
                this.operationService.GetProductById(EnvironmentSpecificValues.SausageId),
                deliveryOrder,
                orderGuestItem);
            
            // Get resolves the delivery-order stub to the submitted order, which goes straight to
            // PrintBillCheque without being read again.
            var order = this.operationService.SubmitChanges(this.adminCredentials, editSession).Get(deliveryOrder);

            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.PrintBillCheque(this.adminCredentials, order, PrinterSelectionMode.SelectPrinter);
            });
        }
        
        /// <summary>
        /// An order with a guest but no items is expected to be refused a bill cheque.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void PrintBillCheque_EmptyOrder()
        {
            var order = CreateOrder(this.adminCredentials);

            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.PrintBillCheque(this.adminCredentials, order, PrinterSelectionMode.SelectPrinter);
            });
        }
        
        /// <summary>
        /// The only item is deleted unprinted through DeleteOrderItem before the bill cheque is
        /// requested, and a refusal is expected.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void PrintBillCheque_OrderWithDeletedItems()
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 2.5m, guest);
            this.operationService.DeleteOrderItem(this.operationService.GetOrderById(order.Id), orderItemProduct, this.adminCredentials);

            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.PrintBillCheque(this.adminCredentials, this.operationService.GetOrderById(order.Id), PrinterSelectionMode.SelectPrinter);
            });
        }
        
        /// <summary>
        /// The only item is printed and then removed through DeletePrintedOrderItem, so the order
        /// holds nothing but a deleted printed item; a bill cheque is expected to be refused.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void PrintBillCheque_OrderWithDeletedPrintedItems()
        {
            var removalType = this.operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 2.5m, guest);
            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });
            this.operationService.DeletePrintedOrderItem("comment", WriteoffOptions.WithoutWriteoff(removalType),this.operationService.GetOrderById(order.Id), orderItemProduct, this.adminCredentials);

            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.PrintBillCheque(this.adminCredentials, this.operationService.GetOrderById(order.Id), PrinterSelectionMode.SelectPrinter);
            });
        }

        /// <summary>
        /// Two items are added but only the first is printed, and the bill cheque is expected to be
        /// refused; PrintBillCheque below prints both items and expects success.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void PrintBillCheque_NonPrintedItems()
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, 21.46m, guest);
            var orderItemProduct2 = this.AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 2.31m, guest);

            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });

            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.PrintBillCheque(this.adminCredentials, this.operationService.GetOrderById(order.Id), PrinterSelectionMode.SelectPrinter);
            });
        }
        
        /// <summary>
        /// With both items printed in a single call, PrintBillCheque is expected to finish without
        /// an exception; CancelBillCheque checks that this puts the order in OrderStatus.Bill.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void PrintBillCheque()
        {
            var order = this.CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, 21.46m, guest);
            var orderItemProduct2 = this.AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 2.31m, guest);

            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct, orderItemProduct2 });

            this.operationService.PrintBillCheque(this.adminCredentials, this.operationService.GetOrderById(order.Id), PrinterSelectionMode.SelectPrinter);
        }

        /// <summary>
        /// Bills an order whose items are all printed, passing 30 as the last argument; the test
        /// passes if no exception is raised.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void BillOrder()
        {
            var order = this.CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, 21.46m, guest);
            var orderItemProduct2 = this.AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 2.31m, guest);

            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct, orderItemProduct2 });

            this.operationService.BillOrder(this.adminCredentials, this.operationService.GetOrderById(order.Id), 30);
        }

        /// <summary>
        /// Null credentials for CancelBill are expected to raise ArgumentNullException, even though
        /// the order exists and was never billed.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CancelBill_CredentialsAreNull()
        {
            var order = CreateOrder(this.adminCredentials);

            Assert.Throws<ArgumentNullException>(() =>
            {
                this.operationService.CancelBill(null, order);
            });
        }
        
        /// <summary>
        /// A null order for CancelBill is expected to raise ArgumentNullException.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CancelBill_OrderIsNull()
        {
            CreateOrder(this.adminCredentials);

            Assert.Throws<ArgumentNullException>(() =>
            {
                this.operationService.CancelBill(this.adminCredentials, null);
            });
        }
        
        /// <summary>
        /// The order holds an unprinted item and was never billed, and CancelBill on it is expected
        /// to throw ConstraintViolationException.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CancelBill_OrderStatusIsNew()
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, 0.95m, guest);
            
            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.CancelBill(this.adminCredentials, this.operationService.GetOrderById(order.Id));
            });
        }
        
        /// <summary>
        /// Prints the only item, removes it with DeletePrintedOrderItem, deletes the order, then
        /// expects CancelBill to be refused with ConstraintViolationException.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CancelBill_OrderStatusIsDeleted()
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, 0.95m, guest);
            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });
            
            var removalType = this.operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);
            this.operationService.DeletePrintedOrderItem("Guest refused.", WriteoffOptions.WithoutWriteoff(removalType), this.operationService.GetOrderById(order.Id), orderItemProduct, this.adminCredentials);
            this.operationService.DeleteOrder(this.adminCredentials, this.operationService.GetOrderById(order.Id));

            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.CancelBill(this.adminCredentials, order);
            });
        }

        /// <summary>
        /// Bills, cancels, then cancels again. The first CancelBill is expected to succeed and the
        /// second to be refused with ConstraintViolationException.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CancellBill_BillHasAlreadyBeenCanceled()
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, 0.95m, guest);
            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });

            this.operationService.BillOrder(this.adminCredentials, this.operationService.GetOrderById(order.Id), 30);
            this.operationService.CancelBill(this.adminCredentials, this.operationService.GetOrderById(order.Id));
            
            Assert.Throws<ConstraintViolationException>(() =>
            {
                this.operationService.CancelBill(this.adminCredentials, this.operationService.GetOrderById(order.Id));
            });
        }

        /// <summary>
        /// The order is created, printed and billed with adminCredentials, after which CancelBill
        /// with waiterCredentials is expected to raise PermissionDeniedException.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CancelBill_UserWithoutPermission()
        {
            var order = CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, 1, guest);
            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct });
            
            this.operationService.BillOrder(this.adminCredentials, this.operationService.GetOrderById(order.Id), 30);

            Assert.Throws<PermissionDeniedException>(() =>
            {
                this.operationService.CancelBill(this.waiterCredentials, this.operationService.GetOrderById(order.Id));
            });
        }

        /// <summary>
        /// Printing the bill cheque is expected to set OrderStatus.Bill, and CancelBill to bring
        /// the order back to OrderStatus.New; each status is read from a fresh fetch of the order.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CancelBillCheque()
        {
            var order = this.CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, 21.46m, guest);
            var orderItemProduct2 = this.AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 2.31m, guest);

            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct, orderItemProduct2 });
            this.operationService.PrintBillCheque(this.adminCredentials, this.operationService.GetOrderById(order.Id), PrinterSelectionMode.SelectPrinter);
            
            Assert.AreEqual(this.operationService.GetOrderById(order.Id).Status, OrderStatus.Bill);

            this.operationService.CancelBill(this.adminCredentials, this.operationService.GetOrderById(order.Id));
            Assert.AreEqual(this.operationService.GetOrderById(order.Id).Status, OrderStatus.New);
        }
        
        /// <summary>
        /// The same status round trip as CancelBillCheque, except that the bill comes from
        /// BillOrder with 30 instead of PrintBillCheque.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void CancelBill()
        {
            var order = this.CreateOrder(this.adminCredentials);
            var guest = order.Guests.Single();
            
            var orderItemProduct = this.AddProduct(order.Id, EnvironmentSpecificValues.BaguetteId, 21.46m, guest);
            var orderItemProduct2 = this.AddProduct(order.Id, EnvironmentSpecificValues.MashedPotatoesId, 2.31m, guest);

            this.operationService.PrintOrderItems(this.adminCredentials, this.operationService.GetOrderById(order.Id), new[] { orderItemProduct, orderItemProduct2 });
            this.operationService.BillOrder(this.adminCredentials, this.operationService.GetOrderById(order.Id), 30);
            
            Assert.AreEqual(this.operationService.GetOrderById(order.Id).Status, OrderStatus.Bill);

            this.operationService.CancelBill(this.adminCredentials, this.operationService.GetOrderById(order.Id));
            Assert.AreEqual(this.operationService.GetOrderById(order.Id).Status, OrderStatus.New);
        }

        /// <summary>
        /// Despite its name, the test only calls CreateOrder with waiterCredentials and expects
        /// PermissionDeniedException. Inside CreateOrder those credentials reach the service only
        /// through SubmitChanges.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void BillOrderAgain_UserHasNotPermission()
        {
            Assert.Throws<PermissionDeniedException>(() =>
            {
                this.CreateOrder(this.waiterCredentials);
            });
        }

        #region private methods

        /// <summary>
        /// Returns a submitted table order with exactly one guest, which is what lets the tests
        /// call order.Guests.Single(). The tables come from every section whose Name is exactly
        /// "Бар", flattened by SelectMany, and GetRandom chooses one of them.
        /// </summary>
        private IOrder CreateOrder(ICredentials credentials)
        {
            var barSection = this.operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables);
            var table = barSection.GetRandom();
            var editSession = this.operationService.CreateEditSession();
            // The order and its guest are staged in one edit session and submitted together with
            // the caller's credentials, so any permission check on those credentials applies at
            // that submission.
            var order = editSession.CreateOrder(table);
            // The null first argument is passed as it stands; this single guest is the one the
            // tests get back through Guests.Single().
            editSession.AddOrderGuest(null, order);
            // Get maps the staged order to the submitted one, which the tests use for its Id and
            // its guest.
            return this.operationService.SubmitChanges(credentials, editSession).Get(order);
        }

        /// <summary>
        /// Adds one product line to an existing order and returns the submitted item. The order is
        /// read again by id rather than taken from the caller. The item always gets a new Guid and
        /// is added with adminCredentials, whatever credentials created the order.
        /// </summary>
        private IOrderProductItem AddProduct(Guid orderId, Guid productId, decimal amount, IOrderGuestItem guest)
        {
            var order = this.operationService.GetOrderById(orderId);
            var product = this.operationService.GetProductById(productId);
            return this.operationService.AddOrderProductItem(Guid.NewGuid(), amount, product, order, guest, null, this.adminCredentials);
        }

        /// <summary>
        /// Six cases for DeletePrintedOrderItem_InvalidComment: a random string from
        /// GetRandomStringLatin1 with argument 256, a single space, and the empty string, each
        /// paired with both removal type ids. ValidStrings passes 255 to the same generator and
        /// expects acceptance.
        /// </summary>
        private static IEnumerable InvalidComments()
        {
            yield return new TestCaseData(Rand.GetRandomStringLatin1(256), EnvironmentSpecificValues.WithoutWritingOffTypeId);
            yield return new TestCaseData(Rand.GetRandomStringLatin1(256), EnvironmentSpecificValues.WithWritingOffTypeId);
            yield return new TestCaseData(" ", EnvironmentSpecificValues.WithoutWritingOffTypeId);
            yield return new TestCaseData(" ", EnvironmentSpecificValues.WithWritingOffTypeId);
            yield return new TestCaseData("", EnvironmentSpecificValues.WithoutWritingOffTypeId);
            yield return new TestCaseData("", EnvironmentSpecificValues.WithWritingOffTypeId);
        }
        
        /// <summary>
        /// Four comments that DeletePrintedOrderItem is expected to accept: one string from each of
        /// the three Rand generators with argument 255, and a fixed string of punctuation that
        /// includes a double quote, a single quote and a space.
        /// </summary>
        private static IEnumerable<string> ValidStrings()
        {
            yield return Rand.GetRandomStringLatin1(255);
            yield return Rand.GetRandomStringNumber(255);
            yield return Rand.GetRandomStringSurrogateSymbols(255);
            yield return "\" .'!?-,*@";
        }

        #endregion
    }
}
