/*
 * Checks how an order's ResultSum changes when discounts and increases are added to an order,
 * limited to chosen items, or deleted through IOperationService, and which exception type each
 * invalid call raises. SetUp fills the service and two credential fields that the tests and
 * helpers read. Each test builds its own order with CreateOrder and adds products, either by
 * direct service calls or by staging them in an edit session that only takes effect at
 * SubmitChanges. It then applies a discount and re-reads the order with GetOrderById to compare
 * the total against a sum computed from item prices. Products, discount types and cards are all
 * looked up by ids from EnvironmentSpecificValues, so results depend on the data configured in the
 * target environment.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Api.V5.Extensions;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;

#endregion

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
    /// <summary>
    /// Every test carries the EnvironmentSpecific category and reads ids from
    /// EnvironmentSpecificValues, so the fixture can only pass against an environment holding those
    /// entities. Tests share only the service and credentials; each creates its own order.
    /// </summary>
    [TestFixture]
    public sealed class OperationsWithDiscounts : TestFixtureBase
    {
        /// <summary>
        /// Service through which every order, product, discount and edit-session call in this
        /// fixture goes; it is assigned in SetUp.
        /// </summary>
        private IOperationService operationService;
        /// <summary>
        /// Credentials for all setup steps and for every operation expected to succeed, including
        /// the submit inside CreateOrder.
        /// </summary>
        private ICredentials adminCredentials;
        /// <summary>
        /// Used only as the caller in the two permission tests, where AddDiscount and
        /// DeleteDiscount are expected to throw PermissionDeniedException.
        /// </summary>
        private ICredentials waiterCredentials;

        /// <summary>
        /// Overrides the base fixture's setup hook. Both credential sets come from PIN
        /// authentication through the same service instance, so the service has to be resolved
        /// before either PIN call.
        /// </summary>
        protected override void SetUp()
        {
            operationService = ServiceProvider.Instance.GetService<IOperationService>();
            adminCredentials = operationService.AuthenticateByPin("777");
            waiterCredentials = operationService.AuthenticateByPin("111");
        }

        /// <summary>
        /// An item is added before the null check so the order argument is a populated order and
        /// the null discount type is the only invalid argument.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscount_DiscountTypeIsNull()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials: adminCredentials);
            // The order passed is re-read with GetOrderById after the item was added, not the
            // snapshot returned by CreateOrder; most tests below pass orders this way.
            Assert.Throws<ArgumentNullException>(() => operationService.AddDiscount(null, operationService.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// Only the order is null; the discount type is resolved first so that argument is a real
        /// value and the order check is isolated.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscount_OrderIsNull()
        {
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
            Assert.Throws<ArgumentNullException>(() => operationService.AddDiscount(discountType, null, adminCredentials));
        }

        /// <summary>
        /// Same setup as the null-type test, but with a valid discount type, so null credentials
        /// are the only bad argument.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscount_CredentialsAreNull()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
            operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials: adminCredentials);
            Assert.Throws<ArgumentNullException>(() => operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), null));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscount_CommonDiscount()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
            // Quantity 1.5 makes the sums fractional: with a price of 100 the order total is 150
            // before the discount, which the next assertion checks.
            var orderItemProduct = operationService.AddOrderProductItem(1.5m, product, order, orderGuestItem, credentials: adminCredentials);
            Assert.AreEqual(orderItemProduct.Price * 1.5m, operationService.GetOrderById(order.Id).ResultSum);
            operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);
            // Expected total after the discount halves the line: price 100 gives 100 × 1.5 × 0.5 =
            // 75. Both the order total and the item's own ResultSum must equal this.
            var expectedSum = orderItemProduct.Price * 1.5m * 0.5m;
            // Items is cast to IOrderProductItem to read the per-item ResultSum; the line is found
            // by the Id returned when it was added.
            var actualSum = ((IOrderProductItem) operationService.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id)).ResultSum;

            Assert.AreEqual(expectedSum, operationService.GetOrderById(order.Id).ResultSum);
            // Only checks that Discounts is not null, not how many entries it holds.
            Assert.IsNotNull(operationService.GetOrderById(order.Id).Discounts);
            Assert.AreEqual(expectedSum, actualSum);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscount_DishWithModifier()
        {
            // The dish and modifier ids are generated here and handed to the edit session, so the
            // stubs exist before anything reaches the service.
            var dishItemId = Guid.NewGuid();
            var modifierItemId = Guid.NewGuid();
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var dish = operationService.GetProductById(EnvironmentSpecificValues.HamburgerId);
            var modifier = operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

            // Adding the dish, its modifier and the discount are all staged in one edit session
            // and sent together by SubmitChanges.
            var editSession = operationService.CreateEditSession();
            var dishItem = editSession.AddOrderProductItem(dishItemId, 1.25m, dish, order, orderGuestItem, productSize:null);
            // The modifier is linked to dishItem, the stub returned one line above, so the dish
            // has to be staged first.
            var modifierItem = editSession.AddOrderModifierItem(modifierItemId, 1, modifier, null, order, dishItem);
            editSession.AddDiscount(discountType, order);
            var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);
            // submittedEntities.Get maps each staged stub to the entity returned by the service,
            // which carries the Price and ResultSum checked below.
            var restoredDishItem = submittedEntities.Get(dishItem);
            var restoredModifierItem = submittedEntities.Get(modifierItem);
            var dishItemDiscountSum = restoredDishItem.Price*1.25m*0.5m;
            // The modifier's expected sum uses the dish quantity 1.25, not its own quantity 1: a
            // modifier price of 20 gives 20 × 1.25 × 0.5 = 12.5. The dish follows the same formula
            // with its own price.
            var modifierItemDiscountSum = restoredModifierItem.Price*1.25m*0.5m;
            Assert.AreEqual(dishItemDiscountSum, restoredDishItem.ResultSum);
            Assert.AreEqual(modifierItemDiscountSum, restoredModifierItem.ResultSum);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscount_DiscountIsAlreadyInOrder()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            // The product here only has to make the order non-empty before the discount is applied
            // twice.
            var product = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
            operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials: adminCredentials);
            operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);
            // A second AddDiscount with the same discount type on the same order is expected to
            // throw EntityUsingException; the first call on the line above must succeed for this
            // case to be reached.
            Assert.Throws<EntityUsingException>(() => operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscount_OrderIsPrinted()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
            var orderItemProduct = operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials: adminCredentials);
            // The item is printed, passed as an IOrderRootItem in a list, before the discount is
            // added; the test expects the discount still to apply, so price 100 ends at 50.
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem> { orderItemProduct });
            operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);

            Assert.AreEqual(orderItemProduct.Price*1*0.5m, operationService.GetOrderById(order.Id).ResultSum);
            Assert.IsNotNull(operationService.GetOrderById(order.Id).Discounts);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscount_OrderIsServed()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
            var orderItemProduct = operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials: adminCredentials);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem> { orderItemProduct });
            // Serving follows printing here; the discount is still expected to halve the total
            // after both steps.
            operationService.ServeOrderCookingItem(orderItemProduct, operationService.GetOrderById(order.Id), adminCredentials);
            operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);

            Assert.AreEqual(orderItemProduct.Price * 1 * 0.5m, operationService.GetOrderById(order.Id).ResultSum);
            Assert.IsNotNull(operationService.GetOrderById(order.Id).Discounts);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscount_BillChequeIsPrinted()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
            // Quantity 2.75, then the items are printed and the bill cheque is printed; after the
            // bill cheque AddDiscount is expected to throw ConstraintViolationException, unlike
            // the printed and served cases above.
            var orderItemProduct = operationService.AddOrderProductItem(2.75m, product, order, orderGuestItem, credentials: adminCredentials);
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new List<IOrderRootItem> { orderItemProduct });
            operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id));
            Assert.Throws<ConstraintViolationException>(() => operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscount_UserWithoutPermission()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
            operationService.AddOrderProductItem(2.75m, product, order, orderGuestItem, credentials: adminCredentials);
            // The item was added with admin credentials; only the discount call uses waiter
            // credentials, so the permission failure is tied to AddDiscount itself.
            Assert.Throws<PermissionDeniedException>(() => operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), waiterCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscount_CategorialDiscount()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.PizzaMargheritaId);
            var productFromAnotherCategory = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            // The discount type comes from the pizza-specific id and is applied to an order
            // holding a pizza and a product from another category.
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountForPizzaId);
            var orderProductItem = operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials: adminCredentials);
            var vegetableProductItem = operationService.AddOrderProductItem(1, productFromAnotherCategory, operationService.GetOrderById(order.Id), orderGuestItem, credentials: adminCredentials);
            // Before the discount the total is the plain sum of both unit prices, since each
            // quantity is 1.
            Assert.AreEqual(orderProductItem.Price + vegetableProductItem.Price, operationService.GetOrderById(order.Id).ResultSum);
            operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);
            // Only the pizza line is expected to drop by 30 percent: pizza 100 and other product
            // 50 give 50 + (100 − 30) = 120.
            Assert.AreEqual(vegetableProductItem.Price + (orderProductItem.Price - orderProductItem.Price*1*0.3m),
                operationService.GetOrderById(order.Id).ResultSum);
            Assert.IsNotNull(operationService.GetOrderById(order.Id).Discounts);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscount_DiscountFixSum()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.FixDiscountFiftyRubId);
            // The expected total is computed from the product price before any item exists: price
            // 120 gives 120 − 50 = 70 after the fixed discount.
            var expectedDishResultSum = product.Price - 50;
            operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials: adminCredentials);
            operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);
            Assert.AreEqual(expectedDishResultSum, operationService.GetOrderById(order.Id).ResultSum);
        }

        /// <summary>
        /// NUnit finds ValidDiscountSum through this name string and runs the test once per yielded
        /// value; renaming that method requires changing the string.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource("ValidDiscountSum")]
        public void AddDiscount_FreeDiscount(decimal sum)
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.FreeDiscountId);
            // Expected total is price minus the flexible sum, clamped at zero: price 80 with sum
            // 1000 gives −920, taken as 0; with sum 1.23 it gives 78.77.
            var dishSum = product.Price - sum;
            if (dishSum < 0)
            {
                dishSum = 0;
            }
            // The flexible discount is added to the still empty order and the item only
            // afterwards, so the test expects the discount to cover items added later.
            operationService.AddFlexibleSumDiscount(sum, discountType, operationService.GetOrderById(order.Id), adminCredentials);
            operationService.AddOrderProductItem(1, product, operationService.GetOrderById(order.Id), orderGuestItem, credentials: adminCredentials);
            // decimal.Round with two places uses banker's rounding by default; every value in
            // ValidDiscountSum already has at most two decimals.
            Assert.AreEqual(decimal.Round(dishSum, 2), operationService.GetOrderById(order.Id).ResultSum);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource("InvalidDiscountSum")]
        public void AddDiscount_FreeDiscount_InvalidSum(decimal sum)
        {
            var order = CreateOrder();
            var increaseType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.FreeDiscountId);
            // Runs once per value in InvalidDiscountSum (zero, negatives and decimal.MinValue);
            // each is expected to be rejected with ConstraintViolationException before any item is
            // added.
            Assert.Throws<ConstraintViolationException>(() => operationService.AddFlexibleSumDiscount(sum, increaseType, operationService.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscount_Increase()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.IncreaseHundredId);
            // Quantity 0.25, with the increase applied after the item.
            var orderProductItem = operationService.AddOrderProductItem(0.25m, product, order, orderGuestItem, credentials: adminCredentials);
            operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);
            // Expected total is the line sum plus the same amount again (factor 1): price 200
            // gives 50 + 50 = 100.
            Assert.AreEqual(orderProductItem.Price * 0.25m + orderProductItem.Price * 0.25m * 1, operationService.GetOrderById(order.Id).ResultSum);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscount_FixIncrease()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.FixIncreaseHundredRubId);
            // Computed from the product price before the item is added: price 80 gives 80 + 100 =
            // 180.
            var expectedDishResultSum = product.Price + 100;
            operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials: adminCredentials);
            operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);
            Assert.AreEqual(expectedDishResultSum, operationService.GetOrderById(order.Id).ResultSum);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource("ValidDiscountSum")]
        public void AddDiscount_FreeIncrease(decimal sum)
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            // Uses the open-price dish; expected is 0 plus the increase, so the test assumes this
            // item adds nothing to ResultSum and the total equals the increase alone, e.g. sum
            // 1000.25 gives 1000.25.
            var product = operationService.GetProductById(EnvironmentSpecificValues.OpenPriceDishId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.FreeIncreaseId);
            var increaseSum = sum;
            var expectedSum = 0 + increaseSum;
            // The increase goes on first and the item second, the same order as in the free
            // discount test.
            operationService.AddFlexibleSumDiscount(increaseSum, discountType, operationService.GetOrderById(order.Id), adminCredentials);
            operationService.AddOrderProductItem(1, product, operationService.GetOrderById(order.Id), orderGuestItem, credentials: adminCredentials);
            Assert.AreEqual(decimal.Round(expectedSum, 2),
                operationService.GetOrderById(order.Id).ResultSum);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource("InvalidDiscountSum")]
        public void AddDiscount_FreeIncrease_InvalidSum(decimal sum)
        {
            var order = CreateOrder();
            var increaseType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.FreeIncreaseId);
            // Same invalid values as for the free discount, now on the free increase type; each
            // must throw ConstraintViolationException.
            Assert.Throws<ConstraintViolationException>(() => operationService.AddFlexibleSumDiscount(sum, increaseType, operationService.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscount_IncreaseWithDiscount()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.PizzaMargheritaId);
            var productFromAnotherCategory = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var increaseType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.IncreaseHundredId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountForPizzaId);
            var orderProductItem = operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials: adminCredentials);
            var vegetableProductItem = operationService.AddOrderProductItem(1, productFromAnotherCategory, operationService.GetOrderById(order.Id), orderGuestItem, credentials: adminCredentials);
            // The increase is applied before the pizza discount, both as plain AddDiscount calls
            // on a re-read order.
            operationService.AddDiscount(increaseType, operationService.GetOrderById(order.Id), adminCredentials);
            operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);
           
            // Expected: both prices, plus the same again for the increase, minus 30 percent of the
            // base pizza price only. Pizza 100 and sausage 50 give 150 + 150 − 30 = 270, so the
            // discount is taken from the undoubled pizza price.
            Assert.AreEqual(orderProductItem.Price + vegetableProductItem.Price + (orderProductItem.Price + vegetableProductItem.Price) * 1 - orderProductItem.Price * 0.3m, operationService.GetOrderById(order.Id).ResultSum);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [Description("Добавить в заказ флаер")]
        public void AddDiscount_Flyer()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var flyerProduct = operationService.GetProductById(EnvironmentSpecificValues.FlyerDishId);
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var discountFlyerType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.FlyerId);
            // Two units of the flyer product and one sausage are added before the flyer discount
            // type is tried.
            operationService.AddOrderProductItem(2, flyerProduct, order, orderGuestItem, credentials: adminCredentials);
            operationService.AddOrderProductItem(1, product, operationService.GetOrderById(order.Id), orderGuestItem, credentials: adminCredentials);
            
            // Applying the flyer discount type to this order is expected to throw
            // ConstraintViolationException.
            Assert.Throws<ConstraintViolationException>(() => operationService.AddDiscount(discountFlyerType, operationService.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscountByCardNumber_CardNumberIsNull()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            // Quantity 0.55 only makes the order non-empty; the card number is the sole null
            // argument, while order, card and credentials are valid.
            operationService.AddOrderProductItem(0.55m, product, order, orderGuestItem, credentials: adminCredentials);
            Assert.Throws<ArgumentNullException>(() => operationService.AddDiscountByCardNumber(null, operationService.GetOrderById(order.Id),
                operationService.GetDiscountCardById(
                    EnvironmentSpecificValues.DiscountCardAutoTestId), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscountByCardNumber_OrderIsNull()
        {
            // No order is created; the number and card are real, so only the null order is under
            // test.
            Assert.Throws<ArgumentNullException>(() => operationService.AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAutoTestNumber, null, 
                operationService.GetDiscountCardById(EnvironmentSpecificValues.DiscountCardAutoTestId), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscountByCardNumber_DiscountCardIsNull()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            operationService.AddOrderProductItem(0.55m, product, order, orderGuestItem, credentials: adminCredentials);
            // Null card with a valid number and re-read order.
            Assert.Throws<ArgumentNullException>(() => operationService.AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAutoTestNumber, operationService.GetOrderById(order.Id),
                null, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscountByCardNumber_CredentialsAreNull()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            operationService.AddOrderProductItem(0.55m, product, order, orderGuestItem, credentials: adminCredentials);
            // Null credentials with valid number, order and card.
            Assert.Throws<ArgumentNullException>(() => operationService.AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAutoTestNumber, operationService.GetOrderById(order.Id),
                operationService.GetDiscountCardById(
                    EnvironmentSpecificValues.DiscountCardAutoTestId), null));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscountByCardNumber()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            // Quantity 10 makes the card's percentage show up in whole units.
            var orderProductItem = operationService.AddOrderProductItem(10, product, order, orderGuestItem, credentials: adminCredentials);
            operationService.AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAutoTestNumber, operationService.GetOrderById(order.Id),
                operationService.GetDiscountCardById(
                    EnvironmentSpecificValues.DiscountCardAutoTestId), adminCredentials);
            // Expected is the line sum less 5 percent: price 100 gives 1000 − 50 = 950.
            Assert.AreEqual((orderProductItem.Price*10 - orderProductItem.Price*10*0.05m), operationService.GetOrderById(order.Id).ResultSum);
            Assert.IsNotNull(operationService.GetOrderById(order.Id).Discounts);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscountByCardNumber_NumberContainsAsteriskAndQuestionSymbol()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var orderProductItem = operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials: adminCredentials);
            // Number and card id come from a separate environment entry whose number contains
            // asterisk and question-mark characters; the test expects it to be accepted like the
            // plain card.
            operationService.AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAsteriskAndQuestionSymboNumber, operationService.GetOrderById(order.Id),
                operationService.GetDiscountCardById(
                    EnvironmentSpecificValues.DiscountCardAsteriskAndQuestionSymbolId), adminCredentials);
            // Same 5 percent formula at quantity 1: price 100 gives 95.
            Assert.AreEqual((orderProductItem.Price - orderProductItem.Price * 0.05m), operationService.GetOrderById(order.Id).ResultSum);
            Assert.IsNotNull(operationService.GetOrderById(order.Id).Discounts);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscountByCardNumber_CardNumberIsNotMatchedToCardInfo()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials: adminCredentials);
            // A literal number is paired with the autotest card; the test expects
            // EntityUsingException when number and card do not correspond.
            Assert.Throws<EntityUsingException>(() => operationService.AddDiscountByCardNumber("4454", operationService.GetOrderById(order.Id),
                operationService.GetDiscountCardById(
                    EnvironmentSpecificValues.DiscountCardAutoTestId), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscountByCardNumber_DiscountCardTypeIsNull()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials: adminCredentials);
            // Uses the number and card of the price-category card entry; applying it is expected
            // to throw EntityUsingException.
            Assert.Throws<EntityUsingException>(() => operationService.AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardPriceCategoryNumber, operationService.GetOrderById(order.Id),
                operationService.GetDiscountCardById(
                    EnvironmentSpecificValues.DiscountCardPriceCategoryId), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteDiscount_DiscountIsNull()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
            operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials: adminCredentials);
            // The discount is added first so a real discount exists on the order; only the
            // discount argument passed to DeleteDiscount is null.
            operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);
            Assert.Throws<ArgumentNullException>(() => operationService.DeleteDiscount(null, operationService.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteDiscount_OrderIsNull()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
            operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials: adminCredentials);
            operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);
            // Discounts.Single() needs exactly one discount on the re-read order, otherwise the
            // test fails before DeleteDiscount runs.
            Assert.Throws<ArgumentNullException>(() => operationService.DeleteDiscount(operationService.GetOrderById(order.Id).Discounts.Single(), null, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteDiscount_CredentialsAreNull()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
            operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials: adminCredentials);
            operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);
            Assert.Throws<ArgumentNullException>(() => operationService.DeleteDiscount(operationService.GetOrderById(order.Id).Discounts.Single(), operationService.GetOrderById(order.Id), null));            
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteDiscount()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
            var orderProductItem = operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials:adminCredentials);
            operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);
            operationService.DeleteDiscount(operationService.GetOrderById(order.Id).Discounts.Single(), operationService.GetOrderById(order.Id), adminCredentials);
            // After deleting the only discount the total returns to the undiscounted price at
            // quantity 1.
            Assert.AreEqual(orderProductItem.Price, operationService.GetOrderById(order.Id).ResultSum);            
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteDiscount_UserWithoutPermission()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
            operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials: adminCredentials);
            operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);
            // Discount added by admin, deletion attempted with waiter credentials.
            Assert.Throws<PermissionDeniedException>(() => operationService.DeleteDiscount(operationService.GetOrderById(order.Id).Discounts.Single(), operationService.GetOrderById(order.Id), waiterCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteDiscount_DiscountByCardNumber()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var orderProductItem = operationService.AddOrderProductItem(1, product, order, orderGuestItem, credentials: adminCredentials);
            operationService.AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAutoTestNumber, operationService.GetOrderById(order.Id),
                operationService.GetDiscountCardById(
                    EnvironmentSpecificValues.DiscountCardAutoTestId), adminCredentials);
            // A card discount is removed through the same DeleteDiscount call as a plain one.
            operationService.DeleteDiscount(operationService.GetOrderById(order.Id).Discounts.Single(), operationService.GetOrderById(order.Id), adminCredentials);
            Assert.AreEqual(orderProductItem.Price, operationService.GetOrderById(order.Id).ResultSum);
            // Beyond the restored total, Discounts must now be empty rather than merely non-null.
            Assert.IsEmpty(operationService.GetOrderById(order.Id).Discounts);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteDiscount_OrderIsEmpty()
        {
            var order = CreateOrder();
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
            // The discount is added to the order returned by CreateOrder, which holds no items;
            // the test expects the total to stay 0 both after adding and after deleting it.
            operationService.AddDiscount(discountType, order, adminCredentials);
            Assert.AreEqual(0, operationService.GetOrderById(order.Id).ResultSum);
            operationService.DeleteDiscount(operationService.GetOrderById(order.Id).Discounts.Single(), operationService.GetOrderById(order.Id), adminCredentials);
            Assert.AreEqual(0, operationService.GetOrderById(order.Id).ResultSum);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddSelectiveDiscount()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var mashedPotato = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var bagquette = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.SelectiveDiscountId);
            // Expected: potato at full price plus baguette less 25 percent. Potato 60 and baguette
            // 40 give 60 + 40 − 10 = 90.
            var expectedSum = mashedPotato.Price + bagquette.Price - bagquette.Price*0.25m;
            var orderStd = operationService.GetOrderById(order.Id);
            var editSession = operationService.CreateEditSession();
            editSession.AddOrderProductItem(1, mashedPotato, orderStd, orderGuestItem);
            // This stub is the baguette line; it is the only entry in restrictedDishes, so the
            // selective discount is limited to it.
            var mashedPotatoStd = editSession.AddOrderProductItem(1, bagquette, orderStd, orderGuestItem);
            var restrictedDishes = new List<IOrderProductItemStub> { mashedPotatoStd };
            // The discount is staged before ChangeSelectiveDiscount restricts it, in the same
            // session as the items it refers to; one SubmitChanges sends everything.
            editSession.AddDiscount(discountType, orderStd);
            editSession.ChangeSelectiveDiscount(orderStd, discountType, restrictedDishes);
            operationService.SubmitChanges(adminCredentials, editSession);
            Assert.AreEqual(expectedSum, operationService.GetOrderById(order.Id).ResultSum);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteSelectiveIncrease()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var increaceType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.SelectiveIncreaseId);
            // Expected after the selective increase on the single item: price 100 gives 100 + 30 =
            // 130.
            var expectedSum = product.Price + product.Price*0.3m;
            var orderStd = operationService.GetOrderById(order.Id);
            var editSession = operationService.CreateEditSession();
            var orderProductItem = editSession.AddOrderProductItem(1, product, orderStd, orderGuestItem);
            var restrictedDishes = new List<IOrderProductItemStub> { orderProductItem };
            editSession.AddDiscount(increaceType, orderStd);            
            editSession.ChangeSelectiveDiscount(orderStd, increaceType, restrictedDishes);
            operationService.SubmitChanges(adminCredentials, editSession);
            Assert.AreEqual(expectedSum, operationService.GetOrderById(order.Id).ResultSum);
            // Deleting the only discount entry, the increase, must restore the plain price.
            operationService.DeleteDiscount(operationService.GetOrderById(order.Id).Discounts.Single(), operationService.GetOrderById(order.Id), adminCredentials);
            Assert.AreEqual(product.Price, operationService.GetOrderById(order.Id).ResultSum);            
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddSimpleDiscountAsSelective()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var mashedPotato = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var bagquette = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);            
            var orderStd = operationService.GetOrderById(order.Id);
            var editSession = operationService.CreateEditSession();
            editSession.AddOrderProductItem(1, mashedPotato, orderStd, orderGuestItem);
            var baguetteStd = editSession.AddOrderProductItem(1, bagquette, orderStd, orderGuestItem);
            var restrictedDishes = new List<IOrderProductItemStub> { baguetteStd };
            editSession.AddDiscount(discountType, orderStd);
            editSession.ChangeSelectiveDiscount(orderStd, discountType, restrictedDishes);
            // Same steps as AddSelectiveDiscount but with the plain 50 percent type; SubmitChanges
            // is expected to reject the restriction with EntityUsingException.
            Assert.Throws<EntityUsingException>(() => operationService.SubmitChanges(adminCredentials, editSession));            
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscountNotWorkInSection()
        {
            var productGuid = EnvironmentSpecificValues.BaguetteId;
            var discountGuid = EnvironmentSpecificValues.HallDiscountId;
            // This and the next three tests pair a product with a discount id from
            // EnvironmentSpecificValues and expect CreateOrderAddDiscount to throw
            // EntityUsingException.
            Assert.Throws<EntityUsingException>(() => CreateOrderAddDiscount(productGuid, discountGuid, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDeletedDiscount()
        {
            var productGuid = EnvironmentSpecificValues.BaguetteId;
            var discountGuid = EnvironmentSpecificValues.DeletedDiscountId;
            Assert.Throws<EntityUsingException>(() => CreateOrderAddDiscount(productGuid, discountGuid, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDisableDiscount()
        {
            var productGuid = EnvironmentSpecificValues.SausageId;
            var discountGuid = EnvironmentSpecificValues.DisableDiscountId;
            Assert.Throws<EntityUsingException>(() => CreateOrderAddDiscount(productGuid, discountGuid, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscountNotAvaliableForServiceMode()
        {
            var productGuid = EnvironmentSpecificValues.SandwichId;
            var discountGuid = EnvironmentSpecificValues.OnlyDeliveryDiscountId;
            Assert.Throws<EntityUsingException>(() => CreateOrderAddDiscount(productGuid, discountGuid, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddDiscountUnavailableDueAmountOrder()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var increaseType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.IncreaseTenId); ;
            var orderStd = operationService.GetOrderById(order.Id);
            var editSession = operationService.CreateEditSession();
            editSession.AddOrderProductItem(1, product, orderStd, orderGuestItem);            
            editSession.AddDiscount(increaseType, orderStd);            
            operationService.SubmitChanges(adminCredentials, editSession);
            // Compares against a literal 100 rather than a value derived from the sausage price,
            // so the test relies on that price and on how this increase behaves in the
            // environment.
            Assert.AreEqual(100, operationService.GetOrderById(order.Id).ResultSum);                       
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddFreeDiscountOnOutOfRange()
        {
            var order = CreateOrder();
            var discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.FreeDiscountId);
            // decimal.MaxValue is expected to raise ArgumentOutOfRangeException, a different type
            // from the ConstraintViolationException raised for zero and negative sums; the largest
            // valid test value is 999999999999999.
            Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddFlexibleSumDiscount(decimal.MaxValue, discountType, operationService.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddFreeIncreaseOnOutOfRange()
        {
            var order = CreateOrder();
            var increaseType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.FreeIncreaseId);
            // Same upper bound check for the free increase type.
            Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddFlexibleSumDiscount(decimal.MaxValue, increaseType, operationService.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// Builds an order in an edit session on a table picked by Rand.GetRandom from the tables
        /// of sections whose Name exactly matches the string below, adds one guest and submits.
        /// Tests call order.Guests.Single(), which depends on this helper adding exactly one guest.
        /// </summary>
        private IOrder CreateOrder()
        {
            var table =
                Rand.GetRandom(operationService
                    .GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));

            var editSession = operationService.CreateEditSession();

            var newOrder = editSession.CreateOrder(table);

            // Adds the single guest; the first argument is passed as null.
            editSession.AddOrderGuest(null, newOrder);

            // Submitted with admin credentials regardless of which credentials the calling test
            // uses later.
            var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);

            // Returns the entity the service returned for the newOrder stub; callers use its Id
            // with GetOrderById and read its Guests.
            return submittedEntities.Get(newOrder);
        }

        /// <summary>
        /// Creates a fresh order, then stages one unit of the product and the discount in a single
        /// edit session and submits with the given credentials, so a rejected discount surfaces
        /// from SubmitChanges.
        /// </summary>
        private void CreateOrderAddDiscount(Guid productId, Guid discountId, ICredentials credentials)
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = operationService.GetProductById(productId);
            var discountType = operationService.GetDiscountTypeById(discountId);
            var orderStd = operationService.GetOrderById(order.Id);
            var editSession = operationService.CreateEditSession();
            editSession.AddOrderProductItem(1, product, orderStd, orderGuestItem);            
            editSession.AddDiscount(discountType, orderStd);
            operationService.SubmitChanges(credentials, editSession);
        }

        /// <summary>
        /// Positive sums from 1 to fifteen nines, including fractional 1000.25 and 1.23; both the
        /// free discount and free increase tests expect each to be accepted. NUnit finds this
        /// method by its name string.
        /// </summary>
        private static IEnumerable<decimal> ValidDiscountSum()
        {
            yield return 1;
            yield return 1000;
            yield return 1000.25m;
            yield return 999999999999999;
            yield return 1.23m;
        }

        /// <summary>
        /// Zero, negative values and decimal.MinValue; both invalid-sum tests expect every one to
        /// throw ConstraintViolationException. decimal.MaxValue is tested separately because it is
        /// expected to throw ArgumentOutOfRangeException instead.
        /// </summary>
        private static IEnumerable<decimal> InvalidDiscountSum()
        {
            yield return 0;
            yield return -1;
            yield return -1000.25m;
            yield return -999999999999999;
            yield return decimal.MinValue;
        }
    }
}
