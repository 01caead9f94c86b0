/*
 * Exercises the front API's discount and increase operations against a configured environment,
 * checking order sums, stored discounts and the exception each rejected call raises. Each test
 * builds a fresh order with one guest, normally at a table from the section named "Бар". It then
 * adds products and applies, narrows or deletes discounts, either through direct
 * PluginContext.Operations calls or through an edit session whose staged stubs take effect only at
 * SubmitChanges. Products, discount types and cards are looked up by ids from
 * EnvironmentSpecificValues, so most expected sums are built from the prices the API returns. The
 * admin and waiter credentials set up before the tests are shared by all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    /// <summary>
    /// Every test is tagged EnvironmentSpecific because it resolves products, discount types, cards
    /// and section names by fixed ids or names that have to exist in the target environment.
    /// </summary>
    [TestFixture]
    public sealed class OperationsWithDiscounts : TestFixtureBase
    {
        /// <summary>
        /// Filled in SetUp from a PIN. Used for every call a test expects to succeed, for most
        /// expected failures, and by the parameterless CreateOrder helper.
        /// </summary>
        private ICredentials adminCredentials;
        /// <summary>
        /// Filled in SetUp from a second PIN. Passed only to AddDiscount and DeleteDiscount in the
        /// two tests that expect PermissionDeniedException, so that account has to lack discount
        /// rights that the admin account holds.
        /// </summary>
        private ICredentials waiterCredentials;

        /// <summary>
        /// Returns the restaurant sections of the host terminal group; the order helpers and the
        /// hall and bar tests filter this list by exact section name to choose a table.
        /// </summary>
        private static IReadOnlyList<IRestaurantSection> GetRestaurantSections()
        {
            return PluginContext.Operations.GetTerminalsGroupRestaurantSections(PluginContext.Operations.GetHostTerminalsGroup());
        }

        /// <summary>
        /// Authenticates both PINs and stores the results in the fields; the tests read those
        /// fields directly and rely on them being set before they run.
        /// </summary>
        protected override void SetUp()
        {
            adminCredentials = PluginContext.Operations.AuthenticateByPin("777");
            waiterCredentials = PluginContext.Operations.AuthenticateByPin("111");
        }

        /// <summary>
        /// A real item is added first so the order is an ordinary non-empty one and the null
        /// discount type is the only bad argument; ArgumentNullException is expected.
        /// </summary>
        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_DiscountTypeIsNull()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            PluginContext.Operations.AddOrderProductItem(1m, sausage, order, orderGuestItem, null, adminCredentials);

            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.AddDiscount(null, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_OrderIsNull()
        {
            var discountType = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
            // No order is created at all here: a valid discount type and credentials with a null
            // order are expected to be rejected with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.AddDiscount(discountType, null, adminCredentials));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_CredentialsAreNull()
        {
            // Same setup as the null-type case, but the discount type is valid and only the
            // credentials are null.
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var discountType = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

            PluginContext.Operations.AddOrderProductItem(1m, sausage, order, orderGuestItem, null, adminCredentials);

            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.AddDiscount(discountType, PluginContext.Operations.GetOrderById(order.Id), null));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_CommonDiscount()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var discount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

            // Quantity 15.1 checks that fractional quantities are multiplied into the total: with
            // a hypothetical price of 40, the sum before the discount is 40 × 15.1 = 604.
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(15.1m, sausage, order, orderGuestItem, null, adminCredentials);
            Assert.AreEqual(orderItemProduct.Price * 15.1m, PluginContext.Operations.GetOrderById(order.Id).ResultSum);

            PluginContext.Operations.AddDiscount(discount, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // The fifty-percent type is expected to halve both the order total and the single
            // item's own ResultSum; with the price of 40 from above that is 604 × 0.5 = 302 for
            // each.
            var expectedSum = orderItemProduct.Price * 15.1m * 0.5m;
            // The item is found among the order's items by the id of the item returned from
            // AddOrderProductItem, then cast to IOrderProductItem to read its ResultSum.
            var itemSum = ((IOrderProductItem)PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id)).ResultSum;

            Assert.AreEqual(expectedSum, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
            // Only non-null is checked here, not how many discounts the order holds or which ones.
            Assert.IsNotNull(PluginContext.Operations.GetOrderById(order.Id).Discounts);
            Assert.AreEqual(expectedSum, itemSum);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_DishWithModifier()
        {
            // Fresh Guids passed as the first argument of the session's item calls; the test does
            // not read them again.
            var itemValue = Guid.NewGuid();
            var itemModifierValue = Guid.NewGuid();

            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var hamburger = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.HamburgerId);
            var mayonnaise = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

            // Nothing below reaches the order until SubmitChanges: the product, its modifier and
            // the discount are staged in this session and then submitted together with the admin
            // credentials.
            var session = PluginContext.Operations.CreateEditSession();

            var productItemStub = session.AddOrderProductItem(itemValue, 1.25m, hamburger, order, orderGuestItem, null);
            // The modifier's parent is the product stub returned just above, not a saved item,
            // since neither has been submitted yet.
            var modifierItemStub = session.AddOrderModifierItem(itemModifierValue, 1, mayonnaise, null, order, productItemStub);
            var discount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
            
            session.AddDiscount(discount, order);
            
            // SubmitChanges returns the created entities, and Get maps each stub to its saved
            // counterpart so the test can read real Price and ResultSum values.
            var submittedEntities = PluginContext.Operations.SubmitChanges(adminCredentials, session);
            var productItemExtended = submittedEntities.Get(productItemStub);
            var modifierItemExtended = submittedEntities.Get(modifierItemStub);
            var expectedResultSumProduct = productItemExtended.Price * 1.25m * 0.5m;
            // The modifier expectation uses the dish quantity 1.25, not the modifier amount of 1,
            // so modifier totals are expected to scale with the parent dish: a modifier priced 20
            // gives 20 × 1.25 × 0.5 = 12.5.
            var expectedResultSumModifier = modifierItemExtended.Price * 1.25m * 0.5m;

            Assert.AreEqual(expectedResultSumProduct, productItemExtended.ResultSum);
            Assert.AreEqual(expectedResultSumModifier, modifierItemExtended.ResultSum);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_DiscountIsAlreadyInOrder()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var mashedPotatoes = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var discountFifty = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

            PluginContext.Operations.AddOrderProductItem(1m, mashedPotatoes, order, orderGuestItem, null, adminCredentials);
            PluginContext.Operations.AddDiscount(discountFifty, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // The first AddDiscount of the fifty-percent type succeeds; applying the same type
            // again to the order that already carries it is expected to raise
            // EntityUsingException.
            Assert.Throws<EntityUsingException>(() => PluginContext.Operations.AddDiscount(discountFifty, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_OrderIsPrinted()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var discount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(1m, sausage, order, orderGuestItem, null, adminCredentials);
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });

            // Printing the item does not block discounts: with quantity 1 the total is expected to
            // drop to half the item price, for example 120 to 60.
            PluginContext.Operations.AddDiscount(discount, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            Assert.AreEqual(orderItemProduct.Price * 1m * 0.5m, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
            Assert.IsNotNull(PluginContext.Operations.GetOrderById(order.Id).Discounts);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_OrderIsServed()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var discount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(1m, sausage, order, orderGuestItem, null, adminCredentials);
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
            // Serving the printed item also leaves the order open to discounts, with the same
            // halved total expected as in the printed-only case.
            PluginContext.Operations.ServeOrderCookingItem(orderItemProduct, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            PluginContext.Operations.AddDiscount(discount, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            Assert.AreEqual(orderItemProduct.Price * 1m * 0.5m, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
            Assert.IsNotNull(PluginContext.Operations.GetOrderById(order.Id).Discounts);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_BillChequeIsPrinted()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var discount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(5.75m, sausage, order, orderGuestItem, null, adminCredentials);
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] { orderItemProduct });
            PluginContext.Operations.PrintBillCheque(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), PrinterSelectionMode.Default);

            // Once the bill cheque has been printed, adding a discount is expected to be refused
            // with ConstraintViolationException, unlike the printed-items and served cases above.
            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.AddDiscount(discount, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_UserWithoutPermission()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var discount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

            // The item is added with admin credentials, so the only call made with the waiter's
            // credentials is the discount itself, which is the step expected to raise
            // PermissionDeniedException.
            PluginContext.Operations.AddOrderProductItem(5.75m, sausage, order, orderGuestItem, null, adminCredentials);

             Assert.Throws<PermissionDeniedException>(() => PluginContext.Operations.AddDiscount(discount, PluginContext.Operations.GetOrderById(order.Id), waiterCredentials));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_CategorialDiscount()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var pizzaMargarita = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.PizzaMargheritaId);
            var mashedPotatoes = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            // This discount type is expected to reach only the pizza, leaving the mashed potatoes
            // at full price.
            var discountPizza = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountForPizzaId);

            var orderItemProductPizza = PluginContext.Operations.AddOrderProductItem(1m, pizzaMargarita, order, orderGuestItem, null, adminCredentials);
            var orderItemProductMashedPotatoes = PluginContext.Operations.AddOrderProductItem(1m, mashedPotatoes, PluginContext.Operations.GetOrderById(order.Id), orderGuestItem, null, adminCredentials);
            var commonSum = orderItemProductPizza.Price + orderItemProductMashedPotatoes.Price;

            Assert.AreEqual(commonSum, PluginContext.Operations.GetOrderById(order.Id).ResultSum);

            PluginContext.Operations.AddDiscount(discountPizza, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            // Pizza loses 30% and mashed potatoes keep their price: with a pizza at 200 and
            // potatoes at 100, the total goes from 300 to 200 − 60 + 100 = 240.
            var sumAfterDiscount = orderItemProductPizza.Price - (orderItemProductPizza.Price * 1m * 0.3m) + orderItemProductMashedPotatoes.Price;

            Assert.AreEqual(sumAfterDiscount, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
            Assert.IsNotNull(PluginContext.Operations.GetOrderById(order.Id).Discounts);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_DiscountFixSum()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var discount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.FixDiscountFiftyRubId);
            // The fixed-sum type is expected to take exactly 50 off the product's catalog price
            // for one portion, so a sausage priced 120 would leave 70.
            var sum = sausage.Price - 50;

            PluginContext.Operations.AddOrderProductItem(1m, sausage, order, orderGuestItem, null, adminCredentials);
            PluginContext.Operations.AddDiscount(discount, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            Assert.AreEqual(sum, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        [TestCaseSource(nameof(ValidDiscountSum))]
        public void AddDiscount_FreeDiscount(decimal sum)
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var mashedPotatoes = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var freeDiscount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.FreeDiscountId);
            // The expected total is the product price minus the free sum, floored at zero by the
            // test: with a price of 150, a sum of 1.23 expects 148.77 and a sum of 1000 expects 0.
            var discount = mashedPotatoes.Price - sum;
            if (discount < 0)
                discount = 0;

            // The flexible-sum discount is added while the order is still empty, and the product
            // added afterwards is still expected to be discounted.
            PluginContext.Operations.AddFlexibleSumDiscount(sum, freeDiscount, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            PluginContext.Operations.AddOrderProductItem(1m, mashedPotatoes, PluginContext.Operations.GetOrderById(order.Id), orderGuestItem, null, adminCredentials);
            
            // The expectation is rounded to two places with decimal.Round; every valid sum has at
            // most two decimals, so with a two-decimal price the rounding leaves the value
            // unchanged.
            Assert.AreEqual(decimal.Round(discount, 2), PluginContext.Operations.GetOrderById(order.Id).ResultSum);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        [TestCaseSource(nameof(InvalidDiscountSum))]
        public void AddDiscount_FreeDiscount_InvalidSum(decimal sum)
        {
            var order = CreateOrder();
            var freeDiscountType = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.FreeDiscountId);

            // Every value from InvalidDiscountSum, including zero and decimal.MaxValue, is
            // expected to be rejected with ArgumentOutOfRangeException; the order has no items and
            // none is needed.
            Assert.Throws<ArgumentOutOfRangeException>(() => PluginContext.Operations.AddFlexibleSumDiscount(sum, freeDiscountType, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_Increase()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var mashedPotatoes = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var discountIncreaseType = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.IncreaseHundredId);

            var orderItemProductMashedPotatoes = PluginContext.Operations.AddOrderProductItem(0.25m, mashedPotatoes, order, orderGuestItem, null, adminCredentials);
            PluginContext.Operations.AddDiscount(discountIncreaseType, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // A 100% increase on quantity 0.25 doubles the line: at a price of 100 the item costs
            // 25, and the order ends at 25 + 25 = 50.
            Assert.AreEqual(orderItemProductMashedPotatoes.Price * 0.25m + orderItemProductMashedPotatoes.Price * 0.25m * 1m, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_FixIncrease()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var mashedPotatoes = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var discountFixIncreaseType = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.FixIncreaseHundredRubId);
            // The fixed increase is expected to add exactly 100 to one portion's catalog price, so
            // a dish priced 80 would end at 180.
            var newSum = mashedPotatoes.Price + 100;

            PluginContext.Operations.AddOrderProductItem(1m, mashedPotatoes, order, orderGuestItem, null, adminCredentials);
            PluginContext.Operations.AddDiscount(discountFixIncreaseType, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            Assert.AreEqual(newSum, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        [TestCaseSource(nameof(ValidDiscountSum))]
        public void AddDiscount_FreeIncrease(decimal sum)
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var openPriceDish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.OpenPriceDishId);
            var freeIncreaseDiscountType = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.FreeIncreaseId);
            
            var increse = sum;
            // The expectation starts from 0 for the open-price dish, whose price this test never
            // sets, so the whole total is the increase itself: a sum of 1000.25 expects 1000.25.
            var expectedSum = 0m + increse;
            
            // As with the free discount, the increase is added while the order is still empty, and
            // the dish is added after it.
            PluginContext.Operations.AddFlexibleSumDiscount(increse, freeIncreaseDiscountType, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            PluginContext.Operations.AddOrderProductItem(1m, openPriceDish, PluginContext.Operations.GetOrderById(order.Id), orderGuestItem, null, adminCredentials);
            
            Assert.AreEqual(decimal.Round(expectedSum, 2), PluginContext.Operations.GetOrderById(order.Id).ResultSum);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        [TestCaseSource(nameof(InvalidDiscountSum))]
        public void AddDiscount_FreeIncrease_InvalidSum(decimal sum)
        {
            var order = CreateOrder();
            var freeIncreaseType = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.FreeIncreaseId);

            // This test uses the same invalid set as the free-discount case, so in these tests
            // both flexible-sum types reject the same range of values.
            Assert.Throws<ArgumentOutOfRangeException>(() => PluginContext.Operations.AddFlexibleSumDiscount(sum, freeIncreaseType, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_IncreaseWithDiscount()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var pizzaMargarita = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.PizzaMargheritaId);
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var increase = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.IncreaseHundredId);
            var discountForPizza = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountForPizzaId);

            var orderItemProductPizza = PluginContext.Operations.AddOrderProductItem(1m, pizzaMargarita, order, orderGuestItem, null, adminCredentials);
            var orderItemProductSausage = PluginContext.Operations.AddOrderProductItem(1m, sausage, PluginContext.Operations.GetOrderById(order.Id), orderGuestItem, null, adminCredentials);

            // The increase is added before the pizza discount; the expectation below encodes how
            // the two are expected to combine.
            PluginContext.Operations.AddDiscount(increase, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            PluginContext.Operations.AddDiscount(discountForPizza, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            var sumCommon = orderItemProductPizza.Price + orderItemProductSausage.Price;
            // The 100% increase covers the whole sum, while the 30% pizza discount is taken from
            // the pizza's base price, not its increased price: with a pizza at 200 and a sausage
            // at 100, 300 doubles to 600, and 600 − 60 = 540.
            var sumPlusIncrease = sumCommon + sumCommon * 1m;
            var sumMinusDiscount = sumPlusIncrease - (orderItemProductPizza.Price * 0.3m);

            Assert.AreEqual(sumMinusDiscount, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        [Description("Добавить в заказ флаер")]
        public void AddDiscount_Flyer()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var flyerDish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.FlyerDishId);
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var discountFlyerType = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.FlyerId);

            // Two flyer dishes plus an ordinary sausage are added; with these order contents the
            // flyer discount type is expected to be refused with ConstraintViolationException.
            PluginContext.Operations.AddOrderProductItem(2m, flyerDish, order, orderGuestItem, null, adminCredentials);
            PluginContext.Operations.AddOrderProductItem(1m, sausage, PluginContext.Operations.GetOrderById(order.Id), orderGuestItem, null, adminCredentials);

            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.AddDiscount(discountFlyerType, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscountByCardNumber_CardNumberIsNull()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            // A real item is added so the order is valid; in this call only the card number is
            // null.
            PluginContext.Operations.AddOrderProductItem(5.5m, sausage, order, orderGuestItem, null, adminCredentials);
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations
                .AddDiscountByCardNumber(null, PluginContext.Operations.GetOrderById(order.Id), PluginContext.Operations.GetDiscountCardById(EnvironmentSpecificValues.DiscountCardAutoTestId), adminCredentials));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscountByCardNumber_OrderIsNull()
        {
            // The card is still looked up by id and the number is valid, so the order is the only
            // null argument and no order is created.
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations
                .AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAutoTestNumber, null, PluginContext.Operations.GetDiscountCardById(EnvironmentSpecificValues.DiscountCardAutoTestId), adminCredentials));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscountByCardNumber_DiscountCardIsNull()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            // The number is valid, but the card object is null.
            PluginContext.Operations.AddOrderProductItem(5.5m, sausage, order, orderGuestItem, null, adminCredentials);
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations
                .AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAutoTestNumber, PluginContext.Operations.GetOrderById(order.Id), null, adminCredentials));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscountByCardNumber_CredentialsAreNull()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            // Both the number and the card are valid; only the credentials are null.
            PluginContext.Operations.AddOrderProductItem(5.5m, sausage, order, orderGuestItem, null, adminCredentials);
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations
                .AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAutoTestNumber, PluginContext.Operations.GetOrderById(order.Id), PluginContext.Operations.GetDiscountCardById(EnvironmentSpecificValues.DiscountCardAutoTestId), null));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscountByCardNumber()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            // The number and the card object are passed separately and have to belong together.
            // Ten sausages with this card are expected to be halved: at a price of 30, the total
            // is 300 − 150 = 150.
            var orderItemProductSausage = PluginContext.Operations.AddOrderProductItem(10m, sausage, order, orderGuestItem, null, adminCredentials);
            PluginContext.Operations.AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAutoTestNumber
                , PluginContext.Operations.GetOrderById(order.Id), PluginContext.Operations.GetDiscountCardById(EnvironmentSpecificValues.DiscountCardAutoTestId), adminCredentials);

            Assert.AreEqual(orderItemProductSausage.Price * 10m - orderItemProductSausage.Price * 10m * 0.5m, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
            Assert.IsNotNull(PluginContext.Operations.GetOrderById(order.Id).Discounts);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscountByCardNumber_NumberContainsAsteriskAndQuestionSymbol()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            var orderItemProductSausage = PluginContext.Operations.AddOrderProductItem(1m, sausage, order, orderGuestItem, null, adminCredentials);
            // A second card, looked up by its own id and paired with its own number constant, is
            // expected to give the same halving for a single sausage.
            PluginContext.Operations.AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAsteriskAndQuestionSymboNumber
                , PluginContext.Operations.GetOrderById(order.Id), PluginContext.Operations.GetDiscountCardById(EnvironmentSpecificValues.DiscountCardAsteriskAndQuestionSymbolId), adminCredentials);

            Assert.AreEqual(orderItemProductSausage.Price - orderItemProductSausage.Price * 0.5m, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
            Assert.IsNotNull(PluginContext.Operations.GetOrderById(order.Id).Discounts);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscountByCardNumber_CardNumberIsNotMatchedToCardInfo()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            PluginContext.Operations.AddOrderProductItem(1m, sausage, order, orderGuestItem, null, adminCredentials);

            // The number "4454" is paired with the auto-test card object, and this mismatch is
            // expected to raise EntityUsingException.
            Assert.Throws<EntityUsingException>(() => PluginContext.Operations.AddDiscountByCardNumber("4454", PluginContext.Operations.GetOrderById(order.Id)
                , PluginContext.Operations.GetDiscountCardById(EnvironmentSpecificValues.DiscountCardAutoTestId), adminCredentials));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscountByCardNumber_DiscountCardTypeIsNull()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            PluginContext.Operations.AddOrderProductItem(1m, sausage, order, orderGuestItem, null, adminCredentials);

            // The card fetched by DiscountCardPriceCategoryId, together with its own number, is
            // still expected to be refused with EntityUsingException when used through
            // AddDiscountByCardNumber.
            Assert.Throws<EntityUsingException>(() => PluginContext.Operations.AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardPriceCategoryNumber,
                PluginContext.Operations.GetOrderById(order.Id), PluginContext.Operations.GetDiscountCardById(EnvironmentSpecificValues.DiscountCardPriceCategoryId), adminCredentials));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void DeleteDiscount_DiscountIsNull()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var discount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

            PluginContext.Operations.AddOrderProductItem(1m, sausage, order, orderGuestItem, null, adminCredentials);
            PluginContext.Operations.AddDiscount(discount, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // A discount is added first so the order really holds one; DeleteDiscount is still
            // expected to reject a null discount with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.DeleteDiscount(null, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void DeleteDiscount_OrderIsNull()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var discount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

            PluginContext.Operations.AddOrderProductItem(1m, sausage, order, orderGuestItem, null, adminCredentials);
            PluginContext.Operations.AddDiscount(discount, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // Discounts.Single() requires exactly one discount on the order, which the AddDiscount
            // call above provides; only the order argument is null.
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.DeleteDiscount(PluginContext.Operations.GetOrderById(order.Id)
                .Discounts.Single(), null, adminCredentials));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void DeleteDiscount_CredentialsAreNull()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var discount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

            PluginContext.Operations.AddOrderProductItem(1m, sausage, order, orderGuestItem, null, adminCredentials);
            PluginContext.Operations.AddDiscount(discount, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // The discount and the order are both read back from the saved order; only the
            // credentials are null.
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.DeleteDiscount(PluginContext.Operations.GetOrderById(order.Id)
                .Discounts.Single(), PluginContext.Operations.GetOrderById(order.Id), null));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void DeleteDiscount()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var discount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(1m, sausage, order, orderGuestItem, null, adminCredentials);
            PluginContext.Operations.AddDiscount(discount, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            // Deleting the order's only discount is expected to restore the full price of the
            // single sausage.
            PluginContext.Operations.DeleteDiscount(PluginContext.Operations.GetOrderById(order.Id).Discounts.Single(), PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            Assert.AreEqual(orderItemProduct.Price, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void DeleteDiscount_UserWithoutPermission()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var discount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

            PluginContext.Operations.AddOrderProductItem(1m, sausage, order, orderGuestItem, null, adminCredentials);
            PluginContext.Operations.AddDiscount(discount, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // The discount was added with admin rights; deleting it with the waiter's credentials
            // is expected to raise PermissionDeniedException.
            Assert.Throws<PermissionDeniedException>(() => PluginContext.Operations.DeleteDiscount(PluginContext.Operations.GetOrderById(order.Id)
                .Discounts.Single(), PluginContext.Operations.GetOrderById(order.Id), waiterCredentials));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void DeleteDiscount_DiscountByCardNumber()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            var orderItemProductSausage = PluginContext.Operations.AddOrderProductItem(1m, sausage, order, orderGuestItem, null, adminCredentials);

            PluginContext.Operations.AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAutoTestNumber
                , PluginContext.Operations.GetOrderById(order.Id), PluginContext.Operations.GetDiscountCardById(EnvironmentSpecificValues.DiscountCardAutoTestId), adminCredentials);
            // Card-based discounts are removed through the same DeleteDiscount call as ordinary
            // ones. Afterwards both the full price and an empty Discounts collection are checked,
            // not just the sum.
            PluginContext.Operations.DeleteDiscount(PluginContext.Operations.GetOrderById(order.Id).Discounts.Single(), PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            Assert.AreEqual(orderItemProductSausage.Price, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
            Assert.IsEmpty(PluginContext.Operations.GetOrderById(order.Id).Discounts);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void DeleteDiscount_OrderIsEmpty()
        {
            var order = CreateOrder();
            var discount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

            // The discount goes onto the order returned by CreateOrder, which has a guest but no
            // items. The total is therefore 0 with the discount, and again after the discount is
            // deleted.
            PluginContext.Operations.AddDiscount(discount, order, adminCredentials);

            Assert.AreEqual(0, PluginContext.Operations.GetOrderById(order.Id).ResultSum);

            PluginContext.Operations.DeleteDiscount(PluginContext.Operations.GetOrderById(order.Id).Discounts.Single(), PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            Assert.AreEqual(0, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddSelectiveDiscount()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var dishFreeDiscount = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var dishDiscount = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);
            var selectiveDiscount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.SelectiveDiscountId);

            // Only the baguette is listed for the selective discount, so it alone loses 25%:
            // potatoes at 100 and a baguette at 80 give 100 + 80 − 20 = 160.
            var expectedSum = dishFreeDiscount.Price + dishDiscount.Price - dishDiscount.Price * 0.25m;

            var editOrder = PluginContext.Operations.GetOrderById(order.Id);
            var editSession = PluginContext.Operations.CreateEditSession();
            
            editSession.AddOrderProductItem(1m, dishFreeDiscount, editOrder, orderGuestItem);
            var firstStubItem = editSession.AddOrderProductItem(1m, dishDiscount, editOrder, orderGuestItem);
            var productItemStubs = new List<IOrderProductItemStub>{firstStubItem};
            
            // The discount is staged first, and ChangeSelectiveDiscount then narrows it to the
            // listed item stubs; neither change reaches the order until SubmitChanges.
            editSession.AddDiscount(selectiveDiscount, editOrder);
            editSession.ChangeSelectiveDiscount(editOrder, selectiveDiscount, productItemStubs);

            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
            
            Assert.AreEqual(expectedSum, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void DeleteSelectiveIncrease()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var dish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var increase = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.SelectiveIncreaseId);
            // The selective increase adds 30% to the one listed dish: a dish priced 100 becomes
            // 130, and after the deletion below the total is back to 100.
            var expectedSum = dish.Price + dish.Price * 0.3m;
            
            var editOrder = PluginContext.Operations.GetOrderById(order.Id);
            var editSession = PluginContext.Operations.CreateEditSession();
            var itemStub = editSession.AddOrderProductItem(1m, dish, editOrder, orderGuestItem);
            var productItemStubs = new List<IOrderProductItemStub>{itemStub};

            editSession.AddDiscount(increase, editOrder);
            editSession.ChangeSelectiveDiscount(editOrder, increase, productItemStubs);
            
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
            
            Assert.AreEqual(expectedSum, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
            
            // The discount passed here is the saved one read back from the order after the session
            // was submitted, not anything from the session.
            PluginContext.Operations.DeleteDiscount(PluginContext.Operations.GetOrderById(order.Id).Discounts.Single(),
                PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            
            Assert.AreEqual(dish.Price, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddSimpleDiscountAsSelective()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var dishFreeDiscount = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var dishDiscount = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);
            var discount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

            var editOrder = PluginContext.Operations.GetOrderById(order.Id);
            var editSession = PluginContext.Operations.CreateEditSession();
            
            editSession.AddOrderProductItem(1m, dishFreeDiscount, editOrder, orderGuestItem);
            var firstStubItem = editSession.AddOrderProductItem(1m, dishDiscount, editOrder, orderGuestItem);
            var productItemStubs = new List<IOrderProductItemStub>{firstStubItem};
            
            editSession.AddDiscount(discount, editOrder);
            editSession.ChangeSelectiveDiscount(editOrder, discount, productItemStubs);
            
            // Both session calls that narrow a plain fifty-percent type to selected items go
            // through without error; the refusal is expected only from SubmitChanges, as
            // EntityUsingException.
            Assert.Throws<EntityUsingException>(() => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscountNotWorkInSection()
        {
            var sausageGuid = EnvironmentSpecificValues.SausageId; //сосиска
            var discountGuid = EnvironmentSpecificValues.HallDiscountId; //скидка

            // The assertion wraps the whole helper, so an EntityUsingException from any of its
            // lookups or from its SubmitChanges satisfies it. The helper's order sits at a table
            // from "Бар".
            Assert.Throws<EntityUsingException>(() => CreateOrderAddDiscount(sausageGuid, discountGuid, adminCredentials));
        }
        
        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDeletedDiscount()
        {
            var sausageGuid = EnvironmentSpecificValues.SausageId; //сосиска
            var discountGuid = EnvironmentSpecificValues.DeletedDiscountId; //Удаленная на модуле back-office скидка
            
            Assert.Throws<EntityUsingException>(() => CreateOrderAddDiscount(sausageGuid, discountGuid, adminCredentials));
        }

        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDisableDiscount()
        {
            var baguetteGuid = EnvironmentSpecificValues.BaguetteId;
            var discountGuid = EnvironmentSpecificValues.DisableDiscountId;

            // Same pattern, with a disabled discount type and a baguette.
            Assert.Throws<EntityUsingException>(() => CreateOrderAddDiscount(baguetteGuid, discountGuid, adminCredentials));
        }
        
        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscountNotAvaliableForServiceMode()
        {
            var baguetteGuid = EnvironmentSpecificValues.BaguetteId;
            var discountGuid = EnvironmentSpecificValues.OnlyDeliveryDiscountId;
            
            // The delivery-only type is expected to be refused for this table order in the same
            // way.
            Assert.Throws<EntityUsingException>(() => CreateOrderAddDiscount(baguetteGuid, discountGuid, adminCredentials));
        }
        
        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscountUnavailableDueAmountOrder()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var sausage10 = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var increaseOverflowType = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.IncreaseTenId);
            
            var editOrder = PluginContext.Operations.GetOrderById(order.Id);
            var editSession = PluginContext.Operations.CreateEditSession();
            
            editSession.AddOrderProductItem(1m, sausage10, editOrder, orderGuestItem);
            editSession.AddDiscount(increaseOverflowType, editOrder);
            // Unlike the helper-based cases above, this submit is expected to go through without
            // throwing, and the test then checks only the resulting sum.
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
            
            // Сумму будет рассчитывать без скидки так, как она должна превысить допустимую максимальную сумму в чеке
            Assert.AreEqual(100m, PluginContext.Operations.GetOrderById(order.Id).ResultSum);
        }
        
        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddFreeDishWithPriceOnOutOfRange()
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var openPriceDish = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.OpenPriceDishId);
            // Converting this ulong to decimal keeps all 20 digits exactly, so SetOpenPrice
            // receives exactly this amount and is expected to refuse it with
            // ConstraintViolationException.
            ulong sum = 13245678901234567890;
            // The open-price dish is first added as an ordinary item, and its price is then set by
            // a separate call.
            var productItem = PluginContext.Operations.AddOrderProductItem(1m, openPriceDish, PluginContext.Operations.GetOrderById(order.Id), orderGuestItem, null, adminCredentials);
            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.SetOpenPrice((decimal)sum, productItem,
            PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }
        
        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_HallDiscountToHallOrder()
        {
            // Picks a random table from the section named "Зал" so that the hall discount is
            // expected to apply; the bar-table tests below pick from "Бар" the same way.
            var randomHallTable = Rand.GetRandom(GetRestaurantSections()
                .Where(section => section.Name == "Зал")
                .SelectMany(section => section.Tables));

            var discountForHall = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.HallDiscountId);
            var randomBarTableOrder = CreateOrder(adminCredentials, randomHallTable);
            
            var orderGuestItem = randomBarTableOrder.Guests.Single();
            var baguette = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);
            
            PluginContext.Operations.AddOrderProductItem(1m, baguette, PluginContext.Operations.GetOrderById(randomBarTableOrder.Id), orderGuestItem, null, adminCredentials);
            PluginContext.Operations.AddDiscount(discountForHall, PluginContext.Operations.GetOrderById(randomBarTableOrder.Id), adminCredentials);
            
            randomBarTableOrder = PluginContext.Operations.GetOrderById(randomBarTableOrder.Id);
            // The expected total is a fixed figure for this environment's baguette and hall
            // discount, unlike the price-derived expectations elsewhere in the class.
            Assert.AreEqual(randomBarTableOrder.ResultSum, 72m);
        }
        
        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_HallDiscountToBarOrder()
        {
            var randomBarTable = Rand.GetRandom(GetRestaurantSections()
                .Where(section => section.Name == "Бар")
                .SelectMany(section => section.Tables));
            
            var discountForHall = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.HallDiscountId);
            var randomBarTableOrder = CreateOrder(adminCredentials, randomBarTable);
            var orderGuestItem = randomBarTableOrder.Guests.Single();
            var baguette = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);
            
            //на блюдо не должна распространятся скидка на включено, на техкарте блюда написано "выдается: в зале"
            PluginContext.Operations.AddOrderProductItem(1m, baguette, PluginContext.Operations.GetOrderById(randomBarTableOrder.Id), orderGuestItem, null, adminCredentials);
            // The same hall discount and baguette on a bar table are expected to be refused with
            // EntityUsingException, which, together with the hall test, shows the discount depends
            // on the table's section.
            Assert.Throws<EntityUsingException>(() => PluginContext.Operations.AddDiscount(discountForHall, PluginContext.Operations.GetOrderById(randomBarTableOrder.Id), adminCredentials));
        }
        
        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddDiscount_DeliveryDiscountToRestaurantOrder()
        {
            var randomRestaurantTable = Rand.GetRandom(GetRestaurantSections()
                .Where(section => section.Name == "Бар")
                .SelectMany(section => section.Tables));
            
            var deliveryDiscount = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.OnlyDeliveryDiscountId);
            var randomRestaurantTableOder = CreateOrder(adminCredentials, randomRestaurantTable);
            var orderGuestItem = randomRestaurantTableOder.Guests.Single();
            var baguette = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);
            
            // Adding the item succeeds outside the assertion, so the expected EntityUsingException
            // has to come from inside the AddDiscount lambda, with the baguette already in the
            // order.
            PluginContext.Operations.AddOrderProductItem(1m, baguette, PluginContext.Operations.GetOrderById(randomRestaurantTableOder.Id), orderGuestItem, null, adminCredentials);
            Assert.Throws<EntityUsingException>(() => PluginContext.Operations.AddDiscount(deliveryDiscount, PluginContext.Operations.GetOrderById(randomRestaurantTableOder.Id), adminCredentials));
        }
        
        [Test, Category(TestCategory.EnvironmentSpecific)]
        public void AddFlexibleSumDiscountByCardNumber()
        {
            var randomBarTable = Rand.GetRandom(GetRestaurantSections()
                .Where(section => section.Name == "Бар")
                .SelectMany(section => section.Tables));
            
            var discountSum = 10m;
            var randomBarTableOrder = CreateOrder(adminCredentials, randomBarTable);
            var orderGuestItem = randomBarTableOrder.Guests.Single();
            var baguette = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);
            
            PluginContext.Operations.AddOrderProductItem(1m, baguette, PluginContext.Operations.GetOrderById(randomBarTableOrder.Id), orderGuestItem, null, adminCredentials);
            // The order is read again by id after the item is added, and that object is passed in.
            // A flexible sum of 10 through the free-discount card on this bar order is expected to
            // raise EntityUsingException.
            randomBarTableOrder = PluginContext.Operations.GetOrderById(randomBarTableOrder.Id);
            Assert.Throws<EntityUsingException>(() => PluginContext.Operations.AddFlexibleSumDiscountByCardNumber(
                EnvironmentSpecificValues.FreeDiscountCardNumber, discountSum, randomBarTableOrder,
                PluginContext.Operations.GetDiscountCardById(EnvironmentSpecificValues.FreeDiscountCardId), adminCredentials));
        }
        
        /// <summary>
        /// Builds and submits, in one edit session, an order on a random table from the section
        /// named "Бар" with one guest added using a null first argument, then returns the saved
        /// order. Calls written as CreateOrder() bind to this overload rather than the all-optional
        /// one, because C# prefers the candidate that needs no default arguments.
        /// </summary>
        private IOrder CreateOrder()
        {
            var barTable = Rand.GetRandom(GetRestaurantSections()
                .Where(section => section.Name == "Бар")
                .SelectMany(section => section.Tables));

            var editSession = PluginContext.Operations.CreateEditSession();
            var orderStub = editSession.CreateOrder(barTable);
            editSession.AddOrderGuest(null, orderStub);
            // Get maps the order stub to the saved order. Tests call Guests.Single() on the
            // result, so this guest has to be the order's only one.
            return PluginContext.Operations.SubmitChanges(adminCredentials, editSession).Get(orderStub);
        }
        
        /// <summary>
        /// Works like the parameterless helper, but the caller supplies the credentials and table,
        /// and a null table falls back to a random table from "Бар". When a discount is given, it
        /// is staged on the order stub and submitted with the order. The credentials go to
        /// SubmitChanges unchanged.
        /// </summary>
        private IOrder CreateOrder(ICredentials credentials = null, ITable table = null, IDiscountType discount = null)
        {
            table = table ?? Rand.GetRandom(GetRestaurantSections()
                .Where(section => section.Name == "Бар")
                .SelectMany(section => section.Tables));

            var editSession = PluginContext.Operations.CreateEditSession();
            var orderStub = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, orderStub);
            if (discount != null)
            {
                editSession.AddDiscount(discount, orderStub);
            }
            return PluginContext.Operations.SubmitChanges(credentials, editSession).Get(orderStub);
        }
        
        /// <summary>
        /// Creates an order, then in a second session stages one portion of the product plus the
        /// discount and submits both with the given credentials. It returns nothing, so callers use
        /// it only to see whether some step throws.
        /// </summary>
        private void CreateOrderAddDiscount(Guid productId, Guid discountId, ICredentials credentials)
        {
            var order = CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(productId);
            var discount = PluginContext.Operations.GetDiscountTypeById(discountId);
            var editOrder = PluginContext.Operations.GetOrderById(order.Id);

            var session = PluginContext.Operations.CreateEditSession();
            session.AddOrderProductItem(1m, product, editOrder, orderGuestItem);
            session.AddDiscount(discount, editOrder);

            PluginContext.Operations.SubmitChanges(credentials, session);
        }
        
        /// <summary>
        /// Shared by AddDiscount_FreeDiscount and AddDiscount_FreeIncrease, so each value runs as
        /// its own test case for both the discount and the increase. None of the values has more
        /// than two decimal places.
        /// </summary>
        private static IEnumerable<decimal> ValidDiscountSum()
        {
            yield return 1m; //Без копеек
            yield return 1000m;
            yield return 1000.25m; //С копейками
            yield return 999999999999999m; //15 символов
            yield return 1.23m; //меньше 2-х символов
        }

        /// <summary>
        /// Shared by both _InvalidSum tests. Zero and every negative value are expected to be
        /// refused, and decimal.MaxValue shows there is also an upper limit somewhere above the
        /// 15-digit valid sum.
        /// </summary>
        private static IEnumerable<decimal> InvalidDiscountSum()
        {
            yield return 0m;
            yield return -1m;
            yield return -1000.25m;
            yield return -999999999999999m;
            yield return decimal.MinValue;
            yield return decimal.MaxValue;
        }
    }
}
