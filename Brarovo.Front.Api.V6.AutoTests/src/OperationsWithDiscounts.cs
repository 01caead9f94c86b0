/*
 * Exercises discount and increase operations of IOperationService (adding by type, by card number
 * and with a flexible sum, making them selective, and deleting them) against products, discount
 * types, cards and sections looked up by ids in EnvironmentSpecificValues. SetUp resolves the
 * service and authenticates two credential sets by PIN. Most tests build a fresh order at a random
 * table with CreateOrder, then add items and discounts either directly through operationService or
 * batched in an IEditSession committed by SubmitChanges. They re-read the order with GetOrderById
 * and compare its ResultSum with a sum computed from item prices, or they check only the exception
 * type. The two static data methods feed the parameterized flexible-sum tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
	/// <summary>
	/// Every test carries the EnvironmentSpecific category because its products, discount types,
	/// cards and section names must already exist where the tests run. Each test that needs an
	/// order creates a new one, so no order is shared between tests.
	/// </summary>
	[TestFixture]
	public sealed class OperationsWithDiscounts : TestFixtureBase
	{
		/// <summary>
		/// Resolved in SetUp from ServiceProvider.Instance. Every catalog lookup, order change,
		/// print, submit and re-read in these tests goes through this single service instance.
		/// </summary>
		private IOperationService operationService;
		/// <summary>
		/// Used for every change in the tests except the permission checks and the null-credential
		/// cases. The tests expect these credentials to be allowed to add, delete and print.
		/// </summary>
		private ICredentials adminCredentials;
		/// <summary>
		/// Used only by the two permission tests. Both expect PermissionDeniedException when these
		/// credentials add or delete a discount that the admin credentials can handle.
		/// </summary>
		private ICredentials waiterCredentials;

		/// <summary>
		/// The service must be assigned first because both AuthenticateByPin calls go through it.
		/// The resulting credentials are stored in fields so every test can reuse them without
		/// authenticating again.
		/// </summary>
		protected override void SetUp()
		{
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
			adminCredentials = operationService.AuthenticateByPin("777");
			waiterCredentials = operationService.AuthenticateByPin("111");
		}

		#region AddDiscount

		/// <summary>
		/// An item is added first so the order is not empty. The null discount type is then the
		/// only unusual argument, and AddDiscount must reject it with ArgumentNullException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_DiscountTypeIsNull()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();

			operationService.AddOrderProductItem(1, operationService.GetProductById(EnvironmentSpecificValues.SausageId), order, guestItem, null, adminCredentials);

			Assert.Throws<ArgumentNullException>(() => operationService.AddDiscount(null, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// No order is created because the call is given null in its place. Only the discount type
		/// lookup runs before the assertion.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_OrderIsNull()
		{
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

			Assert.Throws<ArgumentNullException>(() => operationService.AddDiscount(discountType, null, adminCredentials));
		}

		/// <summary>
		/// Apart from the null credentials, this call matches the successful
		/// AddDiscount_CommonDiscount setup: the same product, the same discount type and a freshly
		/// read order.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_CredentialsAreNull()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

			operationService.AddOrderProductItem(1, sausage, order, guestItem, null, adminCredentials);

			Assert.Throws<ArgumentNullException>(() => operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), null));
		}

		/// <summary>
		/// A quantity of 1.5 checks that a fractional amount is multiplied in before the 50% type
		/// is applied. Example: a price of 100 gives 150 before the discount and 75 after it.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_CommonDiscount()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

			IOrderProductItem orderItemProduct = operationService.AddOrderProductItem(1.5m, sausage, order, guestItem, null, adminCredentials);

			// This baseline, taken before any discount, confirms the order total is price times
			// quantity. Without it, the later comparison could not tell a wrong discount from a
			// wrong starting sum.
			Assert.AreEqual(orderItemProduct.Price * 1.5m, operationService.GetOrderById(order.Id).ResultSum);

			operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);

			// The 50% is taken from the line total, not from the unit price, so the expected value
			// keeps the 1.5 quantity in it.
			decimal discountOnOrder = orderItemProduct.Price * 1.5m * 0.5m;
			// Holds the discounted item's own ResultSum, read from a fresh copy of the order. The
			// order has a single line, so this must equal the order total, and the last assertion
			// checks exactly that.
			decimal discountOnItem = (operationService.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id) as IOrderProductItem).ResultSum;

			Assert.AreEqual(discountOnOrder, operationService.GetOrderById(order.Id).ResultSum);
			Assert.IsNotNull(operationService.GetOrderById(order.Id).Discounts);
			Assert.AreEqual(discountOnOrder, discountOnItem);
		}

		/// <summary>
		/// Builds the item, its modifier and the discount in one edit session so they are submitted
		/// together. The stub Guids are generated here and handed to the session rather than taken
		/// from the service.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_DishWithModifier()
		{
			Guid productItemStubGuid = Guid.NewGuid();
			Guid modifierItemStubGuid = Guid.NewGuid();

			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct hamburger = operationService.GetProductById(EnvironmentSpecificValues.HamburgerId);
			IProduct condiment = operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

			IEditSession editSession = operationService.CreateEditSession();

			// The returned stub is the parent passed to AddOrderModifierItem. This ties the
			// modifier line to the hamburger line before anything is submitted.
			INewOrderProductItemStub hamburgerItemStub = editSession.AddOrderProductItem(productItemStubGuid, 1.25m, hamburger, order, guestItem);
			INewOrderModifierItemStub condimentItemStub = editSession.AddOrderModifierItem(modifierItemStubGuid, 1, condiment, null, order, hamburgerItemStub);

			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
			editSession.AddDiscount(discountType, order);

			// Nothing reaches the service before this call. submitResult.Get then maps each stub
			// to the stored item, so Price and ResultSum can be read from the submitted entities.
			ISubmittedEntities submitResult = operationService.SubmitChanges(adminCredentials, editSession);

			IOrderProductItem hamburgerItem = submitResult.Get(hamburgerItemStub);
			IOrderModifierItem condimentItem = submitResult.Get(condimentItemStub);

			// Both expected sums use the hamburger's quantity of 1.25, including the modifier that
			// was added with amount 1. The test therefore expects the modifier's sum to carry the
			// parent's quantity before the 50% applies. Example: a modifier price of 20 gives 20 ×
			// 1.25 × 0.5 = 12.5.
			decimal discountOnHamburger = hamburgerItem.Price * 1.25m * 0.5m;
			decimal discountOnCondiment = condimentItem.Price * 1.25m * 0.5m;

			Assert.AreEqual(discountOnHamburger, hamburgerItem.ResultSum);
			Assert.AreEqual(discountOnCondiment, condimentItem.ResultSum);
		}

		/// <summary>
		/// The first AddDiscount must succeed. Adding the same type a second time must fail with
		/// EntityUsingException, so a given discount type appears at most once per order.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_DiscountIsAlreadyInOrder()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct mashedPotatoes = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

			operationService.AddOrderProductItem(1, mashedPotatoes, order, guestItem, null, adminCredentials);
			operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);

			Assert.Throws<EntityUsingException>(() => operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// Printing the item does not stop a discount: the 50% still applies afterwards. The × 1
		/// keeps the expected value in the price × quantity × rate form that the other tests use.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_OrderIsPrinted()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
			IOrderProductItem itemProduct = operationService.AddOrderProductItem(1, sausage, order, guestItem, null, adminCredentials);
			// PrintOrderItems receives a fresh copy of the order and an array holding only the
			// sausage line returned by AddOrderProductItem.
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new IOrderProductItem[] { itemProduct });

			operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);

			Assert.AreEqual(itemProduct.Price * 1 * 0.5m, operationService.GetOrderById(order.Id).ResultSum);
			Assert.IsNotNull(operationService.GetOrderById(order.Id).Discounts);
		}

		/// <summary>
		/// Same as the printed case, with ServeOrderCookingItem called after printing. Serving must
		/// not block the discount either, and the expected total is again half the one-unit price.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_OrderIsServed()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
			IOrderProductItem itemProduct = operationService.AddOrderProductItem(1, sausage, order, guestItem, null, adminCredentials);
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new IOrderProductItem[] { itemProduct });
			operationService.ServeOrderCookingItem(itemProduct, operationService.GetOrderById(order.Id), adminCredentials);

			operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);

			Assert.AreEqual(itemProduct.Price * 1 * 0.5m, operationService.GetOrderById(order.Id).ResultSum);
			Assert.IsNotNull(operationService.GetOrderById(order.Id).Discounts);
		}

		/// <summary>
		/// Once the bill cheque is printed, adding a discount must fail with
		/// ConstraintViolationException. Compare the printed and served cases above, where the same
		/// call succeeds.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_BillChequeIsPrinted()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
			IOrderProductItem itemProduct = operationService.AddOrderProductItem(5.75m, sausage, order, guestItem, null, adminCredentials);
			operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new IOrderProductItem[] { itemProduct });
			operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id));

			Assert.Throws<ConstraintViolationException>(() => operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// The setup matches the successful path and is done with admin credentials. Only the
		/// AddDiscount call uses the waiter credentials, so the permission check on that call is
		/// what gets tested.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_UserWithoutPermission()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

			operationService.AddOrderProductItem(5.75m, sausage, order, guestItem, null, adminCredentials);

			Assert.Throws<PermissionDeniedException>(() => operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), waiterCredentials));
		}

		/// <summary>
		/// The pizza discount is expected to take 30% off the pizza line only and leave the mashed
		/// potatoes at full price. Example: pizza 400 and potatoes 100 give 500 before and 100 +
		/// (400 − 120) = 380 after.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_CategorialDiscount()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct pizza = operationService.GetProductById(EnvironmentSpecificValues.PizzaMargheritaId);
			IProduct mashedPotatoes = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
			IDiscountType discountForPizza = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountForPizzaId);

			var firstOrderItem = operationService.AddOrderProductItem(1, pizza, order, guestItem, null, adminCredentials);
			// From the second change on, the order passed in is re-read with GetOrderById instead
			// of reusing the reference returned by CreateOrder. The tests follow this pattern
			// throughout.
			var secondOrderItem = operationService.AddOrderProductItem(1, mashedPotatoes, operationService.GetOrderById(order.Id), guestItem, null, adminCredentials);

			Assert.AreEqual(firstOrderItem.Price + secondOrderItem.Price, operationService.GetOrderById(order.Id).ResultSum);

			operationService.AddDiscount(discountForPizza, operationService.GetOrderById(order.Id), adminCredentials);

			Assert.AreEqual(secondOrderItem.Price + (firstOrderItem.Price - firstOrderItem.Price * 1 * 0.3m), operationService.GetOrderById(order.Id).ResultSum);
			Assert.IsNotNull(operationService.GetOrderById(order.Id).Discounts);
		}

		/// <summary>
		/// The expected total is the catalog price minus 50. It is read from the product rather
		/// than from the added item, so it assumes the item takes the catalog price. Example: a
		/// price of 180 gives 130.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_DiscountFixSum()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.FixDiscountFiftyRubId);
			decimal price = sausage.Price - 50m;

			operationService.AddOrderProductItem(1, sausage, order, guestItem, null, adminCredentials);
			operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);

			Assert.AreEqual(price, operationService.GetOrderById(order.Id).ResultSum);
		}

		/// <summary>
		/// Runs once per value from ValidDiscountSum. The flexible discount is added while the
		/// order is still empty and the item is added afterwards, so the test expects the discount
		/// to apply to items added later.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource(nameof(ValidDiscountSum))]
		public void AddDiscount_FreeDiscount(decimal sum)
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct pureDish = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.FreeDiscountId);

			// A sum above the dish price must bring the total to zero, not below it. Example: a
			// price of 120 with a sum of 1000 gives −880, which is clamped to 0; with a sum of
			// 1.23 the result is 118.77.
			decimal price = pureDish.Price - sum;
			if (price < 0)
			{
				price = 0;
			}

			operationService.AddFlexibleSumDiscount(sum, discountType, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.AddOrderProductItem(1, pureDish, operationService.GetOrderById(order.Id), guestItem, null, adminCredentials);
			// decimal.Round(x, 2) uses banker's rounding. Every value in ValidDiscountSum has at
			// most two decimals, so rounding changes the expected value only if the dish price has
			// more.
			Assert.AreEqual(decimal.Round(price, 2), operationService.GetOrderById(order.Id).ResultSum);
		}

		/// <summary>
		/// The order stays empty, so the sum itself must cause the ArgumentOutOfRangeException. The
		/// data covers zero, negative values and both decimal limits, which means decimal.MaxValue
		/// is also out of range.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource(nameof(InvalidDiscountSum))]
		public void AddDiscount_FreeDiscount_InvalidSum(decimal sum)
		{
			IOrder order = CreateOrder();
			IDiscountType increaseType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.FreeDiscountId);

			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddFlexibleSumDiscount(sum, increaseType, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// The increase type is expected to add 100% of the line, doubling it, and the × 1m is that
		/// rate. Example: a price of 200 at quantity 0.25 gives 50 + 50 = 100.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_Increase()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct pureDish = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.IncreaseHundredId);

			IOrderProductItem orderItemProduct = operationService.AddOrderProductItem(0.25m, pureDish, order, guestItem, null, adminCredentials);
			operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);
			Assert.AreEqual(orderItemProduct.Price * 0.25m + orderItemProduct.Price * 0.25m * 1m,
				operationService.GetOrderById(order.Id).ResultSum);
		}

		/// <summary>
		/// Mirrors the fixed-sum discount but adds 100 to the catalog price of one unit. Example: a
		/// price of 120 gives 220.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_FixIncrease()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct productMashed = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.FixIncreaseHundredRubId);
			decimal price = productMashed.Price + 100m;

			operationService.AddOrderProductItem(1, productMashed, order, guestItem, null, adminCredentials);
			operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);

			Assert.AreEqual(price, operationService.GetOrderById(order.Id).ResultSum);
		}
		
		/// <summary>
		/// Uses the open-price dish with no price set, so the 0 in the expected value is that
		/// dish's share and the total is the flexible sum alone. As in the free discount test, the
		/// increase is added before the item.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource(nameof(ValidDiscountSum))]
		public void AddDiscount_FreeIncrease(decimal sum)
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct productMashed = operationService.GetProductById(EnvironmentSpecificValues.OpenPriceDishId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.FreeIncreaseId);
			decimal discount = sum;
			decimal price = 0 + discount;

			operationService.AddFlexibleSumDiscount(discount, discountType, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.AddOrderProductItem(1, productMashed, operationService.GetOrderById(order.Id), guestItem, null, adminCredentials);

			Assert.AreEqual(decimal.Round(price, 2), operationService.GetOrderById(order.Id).ResultSum);
		}

		/// <summary>
		/// Same data and the same expected ArgumentOutOfRangeException as the free discount case,
		/// here with the flexible increase type on an empty order.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource(nameof(InvalidDiscountSum))]
		public void AddDiscount_FreeIncrease_InvalidSum(decimal sum)
		{
			IOrder order = CreateOrder();
			IDiscountType increaseType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.FreeIncreaseId);

			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddFlexibleSumDiscount(sum, increaseType, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// Combines two types on one order. The 100% increase covers both lines, while the 30%
		/// pizza discount is taken from the pizza's base price, not the increased one. Example:
		/// pizza 400 and sausage 100 give 500 + 500 − 120 = 880.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_IncreaseWithDiscount()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct pizza = operationService.GetProductById(EnvironmentSpecificValues.PizzaMargheritaId);
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			IDiscountType increaseType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.IncreaseHundredId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountForPizzaId);

			var firstOrderItem = operationService.AddOrderProductItem(1, pizza, order, guestItem, null, adminCredentials);
			var secondOrderItem = operationService.AddOrderProductItem(1, sausage, operationService.GetOrderById(order.Id), guestItem, null, adminCredentials);

			operationService.AddDiscount(increaseType, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);

			// The formula fixes the order of effects the service must produce: base lines, plus
			// 100% of both, minus 30% of the pizza base price only.
			Assert.AreEqual(firstOrderItem.Price + secondOrderItem.Price + (firstOrderItem.Price + secondOrderItem.Price) * 1m - firstOrderItem.Price * 0.3m,
				operationService.GetOrderById(order.Id).ResultSum);
		}

		/// <summary>
		/// Two units of the flyer product and one sausage are added before the flyer discount type.
		/// Applying that type must then fail with ConstraintViolationException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[Description("Добавить в заказ флаер")]
		public void AddDiscount_Flyer()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct flyer = operationService.GetProductById(EnvironmentSpecificValues.FlyerDishId);
			IProduct dish = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			IDiscountType discountFlyerType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.FlyerId);

			operationService.AddOrderProductItem(2, flyer, order, guestItem, null, adminCredentials);
			operationService.AddOrderProductItem(1, dish, operationService.GetOrderById(order.Id), guestItem, null, adminCredentials);

			Assert.Throws<ConstraintViolationException>(() => operationService.AddDiscount(discountFlyerType, operationService.GetOrderById(order.Id), adminCredentials));
		} 
		#endregion

		#region AddDiscountByCardNumber
		/// <summary>
		/// Each null-argument test for card discounts passes one null and otherwise the same values
		/// as the successful AddDiscountByCardNumber test. The single null is therefore the only
		/// difference from a call that works.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscountByCardNumber_CardNumberIsNull()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(5.50m, sausage, order, guestItem, null, adminCredentials);

			Assert.Throws<ArgumentNullException>(() => operationService.AddDiscountByCardNumber(null, operationService.GetOrderById(order.Id), operationService.GetDiscountCardById(EnvironmentSpecificValues.DiscountCardAutoTestId), adminCredentials));
		}

		/// <summary>
		/// No order is created because the call receives null in its place. The card is still
		/// looked up by id, so that lookup has to succeed before the assertion can see the
		/// exception.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscountByCardNumber_OrderIsNull()
		{
			Assert.Throws<ArgumentNullException>(() => operationService.AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAutoTestNumber, null, operationService.GetDiscountCardById(EnvironmentSpecificValues.DiscountCardAutoTestId), adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscountByCardNumber_DiscountCardIsNull()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(5.50m, sausage, order, guestItem, null, adminCredentials);

			Assert.Throws<ArgumentNullException>(() => operationService.AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAutoTestNumber, operationService.GetOrderById(order.Id), null, adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscountByCardNumber_CredentialsAreNull()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(5.50m, sausage, order, guestItem, null, adminCredentials);

			Assert.Throws<ArgumentNullException>(() => operationService.AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAutoTestNumber, operationService.GetOrderById(order.Id), operationService.GetDiscountCardById(EnvironmentSpecificValues.DiscountCardAutoTestId), null));
		}

		/// <summary>
		/// The card number constant and the card looked up by id are expected to belong together,
		/// and the card is expected to give 50%. Example: a price of 100 × 10 = 1000, less 500,
		/// gives 500.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscountByCardNumber()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var itemProduct = operationService.AddOrderProductItem(10, sausage, order, guestItem, null, adminCredentials);
			operationService.AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAutoTestNumber, operationService.GetOrderById(order.Id), operationService.GetDiscountCardById(EnvironmentSpecificValues.DiscountCardAutoTestId), adminCredentials);

			Assert.AreEqual(itemProduct.Price * 10 - itemProduct.Price * 10 * 0.5m, operationService.GetOrderById(order.Id).ResultSum);
			Assert.IsNotNull(operationService.GetOrderById(order.Id).Discounts);
		}

		/// <summary>
		/// Repeats the successful card case with the card and number constants named for asterisk
		/// and question-mark symbols. The expected 50% result is the same as for the plain card.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscountByCardNumber_NumberContainsAsteriskAndQuestionSymbol()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			IOrderProductItem itemProduct = operationService.AddOrderProductItem(1, sausage, order, guestItem, null, adminCredentials);
			operationService.AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAsteriskAndQuestionSymboNumber, operationService.GetOrderById(order.Id), operationService.GetDiscountCardById(EnvironmentSpecificValues.DiscountCardAsteriskAndQuestionSymbolId), adminCredentials);

			Assert.AreEqual(itemProduct.Price - itemProduct.Price * 0.5m,
				operationService.GetOrderById(order.Id).ResultSum);
			Assert.IsNotNull(operationService.GetOrderById(order.Id).Discounts);
		}
		
		/// <summary>
		/// A literal number is paired with the autotest card and must be refused with
		/// EntityUsingException. A number that does not belong to the card cannot be used to apply
		/// its discount.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscountByCardNumber_CardNumberIsNotMatchedToCardInfo()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(1, sausage, order, guestItem, null, adminCredentials);

			Assert.Throws<EntityUsingException>(() => operationService.AddDiscountByCardNumber("4454", 
				operationService.GetOrderById(order.Id), 
				operationService.GetDiscountCardById(EnvironmentSpecificValues.DiscountCardAutoTestId),
				adminCredentials));
		}

		/// <summary>
		/// Unlike the mismatch case, this pairs the price-category card with its own number
		/// constant and still expects EntityUsingException from AddDiscountByCardNumber.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscountByCardNumber_DiscountCardTypeIsNull()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(1, sausage, order, guestItem, null, adminCredentials);

			Assert.Throws<EntityUsingException>(() => operationService.AddDiscountByCardNumber(
				EnvironmentSpecificValues.DiscountCardPriceCategoryNumber,
				operationService.GetOrderById(order.Id),
				operationService.GetDiscountCardById(EnvironmentSpecificValues.DiscountCardPriceCategoryId),
				adminCredentials)
			);
		}			
		#endregion

		#region DeleteDiscount
		/// <summary>
		/// A discount is added first so the order really holds one. The null discount is then the
		/// only unusual argument in the delete call.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteDiscount_DiscountIsNull()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

			operationService.AddOrderProductItem(1, sausage, order, guestItem, null, adminCredentials);
			operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);

			Assert.Throws<ArgumentNullException>(() => operationService.DeleteDiscount(null, operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteDiscount_OrderIsNull()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

			operationService.AddOrderProductItem(1, sausage, order, guestItem, null, adminCredentials);
			operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);

			// Discounts.Single() throws unless the order holds exactly one discount, so each
			// delete test depends on adding exactly one beforehand.
			Assert.Throws<ArgumentNullException>(() => operationService.DeleteDiscount(operationService.GetOrderById(order.Id).Discounts.Single(), null, adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteDiscount_CredentialsAreNull()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

			operationService.AddOrderProductItem(1, sausage, order, guestItem, null, adminCredentials);
			operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);

			Assert.Throws<ArgumentNullException>(() => operationService.DeleteDiscount(operationService.GetOrderById(order.Id).Discounts.Single(), operationService.GetOrderById(order.Id), null));
		}

		/// <summary>
		/// Removing the only discount must restore the plain price of the single unit, so the
		/// discount leaves nothing behind in the total.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteDiscount()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

			var itemProduct = operationService.AddOrderProductItem(1, sausage, order, guestItem, null, adminCredentials);
			operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);

			operationService.DeleteDiscount(operationService.GetOrderById(order.Id).Discounts.Single(), operationService.GetOrderById(order.Id), adminCredentials);

			Assert.AreEqual(itemProduct.Price, operationService.GetOrderById(order.Id).ResultSum);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteDiscount_UserWithoutPermission()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

			operationService.AddOrderProductItem(1, sausage, order, guestItem, null, adminCredentials);
			operationService.AddDiscount(discountType, operationService.GetOrderById(order.Id), adminCredentials);

			Assert.Throws<PermissionDeniedException>(() => operationService.DeleteDiscount(operationService.GetOrderById(order.Id).Discounts.Single(), operationService.GetOrderById(order.Id), waiterCredentials));
		}

		/// <summary>
		/// A card-based discount is removed through the same DeleteDiscount call. Afterwards the
		/// Discounts collection must be empty, not just the sum restored.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteDiscount_DiscountByCardNumber()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem guestItem = order.Guests.Single();
			IProduct sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var itemProduct = operationService.AddOrderProductItem(1, sausage, order, guestItem, null, adminCredentials);
			operationService.AddDiscountByCardNumber(EnvironmentSpecificValues.DiscountCardAutoTestNumber, operationService.GetOrderById(order.Id), operationService.GetDiscountCardById(EnvironmentSpecificValues.DiscountCardAutoTestId), adminCredentials);

			operationService.DeleteDiscount(operationService.GetOrderById(order.Id).Discounts.Single(), operationService.GetOrderById(order.Id), adminCredentials);

			Assert.AreEqual(itemProduct.Price, operationService.GetOrderById(order.Id).ResultSum);
			Assert.IsEmpty(operationService.GetOrderById(order.Id).Discounts);
		}

		/// <summary>
		/// A discount can be added to and deleted from an order with no items, and the total is 0
		/// both before and after. Here AddDiscount gets the reference returned by CreateOrder
		/// directly.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteDiscount_OrderIsEmpty()
		{
			IOrder order = CreateOrder();
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
			operationService.AddDiscount(discountType, order, adminCredentials);

			Assert.AreEqual(0, operationService.GetOrderById(order.Id).ResultSum);

			operationService.DeleteDiscount(operationService.GetOrderById(order.Id).Discounts.Single(), operationService.GetOrderById(order.Id), adminCredentials);

			Assert.AreEqual(0, operationService.GetOrderById(order.Id).ResultSum);
		}
		#endregion

		/// <summary>
		/// All changes go into one edit session: two items, the selective type, and then
		/// ChangeSelectiveDiscount limiting it to the baguette stub. Stubs that have not yet been
		/// submitted are accepted in that list.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddSelectiveDiscount()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem orderGuestItem = order.Guests.Single();
			IProduct pureDish = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
			IProduct baguette = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.SelectiveDiscountId);
			// The expected total is the potatoes at full price plus the baguette less 25%.
			// Example: 100 + 80 − 20 = 160.
			decimal selectiveResultSum = pureDish.Price + baguette.Price - baguette.Price * 0.25m;
			IOrder updatedOrder = operationService.GetOrderById(order.Id);

			IEditSession editSession = operationService.CreateEditSession();
			editSession.AddOrderProductItem(1, pureDish, updatedOrder, orderGuestItem);
			var orderProductBaguette = editSession.AddOrderProductItem(1, baguette, updatedOrder, orderGuestItem);
			var list = new List<IOrderProductItemStub> { orderProductBaguette };
			editSession.AddDiscount(discountType, updatedOrder);
			// Comes after AddDiscount in the same session and names the same order and type. The
			// stub list decides which lines the type applies to.
			editSession.ChangeSelectiveDiscount(updatedOrder, discountType, list);

			operationService.SubmitChanges(adminCredentials, editSession);

			Assert.AreEqual(selectiveResultSum, operationService.GetOrderById(order.Id).ResultSum);
		}

		/// <summary>
		/// A 30% selective increase on the only line, checked before and after deletion. Example:
		/// 100 becomes 130 with the increase, then returns to 100 once the discount is deleted.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteSelectiveIncrease()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem orderGuestItem = order.Guests.Single();
			IProduct pureDish = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
			IDiscountType selectiveIncrease = operationService.GetDiscountTypeById(EnvironmentSpecificValues.SelectiveIncreaseId);
			decimal selectiveResultSum = pureDish.Price + pureDish.Price * 0.3m;
			IOrder updatedOrder = operationService.GetOrderById(order.Id);

			IEditSession editSession = operationService.CreateEditSession();
			var orderProductItem = editSession.AddOrderProductItem(1, pureDish, updatedOrder, orderGuestItem);
			var list = new List<IOrderProductItemStub> { orderProductItem };
			editSession.AddDiscount(selectiveIncrease, updatedOrder);
			editSession.ChangeSelectiveDiscount(updatedOrder, selectiveIncrease, list);
			operationService.SubmitChanges(adminCredentials, editSession);

			Assert.AreEqual(selectiveResultSum, operationService.GetOrderById(order.Id).ResultSum);

			operationService.DeleteDiscount(operationService.GetOrderById(order.Id).Discounts.Single(), operationService.GetOrderById(order.Id), adminCredentials);

			Assert.AreEqual(pureDish.Price, operationService.GetOrderById(order.Id).ResultSum);
		}

		/// <summary>
		/// Same steps as AddSelectiveDiscount but with the plain 50% type. Only SubmitChanges is
		/// inside Assert.Throws, so the session is expected to accept ChangeSelectiveDiscount and
		/// the rejection to come at submit.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddSimpleDiscountAsSelective()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem orderGuestItem = order.Guests.Single();
			IProduct pureDish = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
			IProduct baguette = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);
			IOrder updatedOrder = operationService.GetOrderById(order.Id);

			IEditSession editSession = operationService.CreateEditSession();
			editSession.AddOrderProductItem(1, pureDish, updatedOrder, orderGuestItem);
			var orderProductBaguette = editSession.AddOrderProductItem(1, baguette, updatedOrder, orderGuestItem);
			var list = new List<IOrderProductItemStub> { orderProductBaguette };
			editSession.AddDiscount(discountType, updatedOrder);
			editSession.ChangeSelectiveDiscount(updatedOrder, discountType, list);

			Assert.Throws<EntityUsingException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}

		/// <summary>
		/// The parameterless CreateOrder picks a table from the section named "Бар", so the hall
		/// discount is applied outside its section. Because the whole helper runs inside the
		/// lambda, an EntityUsingException from any of its steps satisfies the test.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscountNotWorkInSection()
		{
			var sausageGuid = EnvironmentSpecificValues.SausageId;
			var discountGuid = EnvironmentSpecificValues.HallDiscountId;

			Assert.Throws<EntityUsingException>(() => CreateOrderAddDiscount(sausageGuid, discountGuid, adminCredentials));
		}

		/// <summary>
		/// Uses the same helper: a discount type looked up by the deleted-discount id must be
		/// refused when the session is submitted.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDeletedDiscount()
		{
			var sausageGuid = EnvironmentSpecificValues.SausageId;
			var discountGuid = EnvironmentSpecificValues.DeletedDiscountId;

			Assert.Throws<EntityUsingException>(() => CreateOrderAddDiscount(sausageGuid, discountGuid, adminCredentials));
		}

		/// <summary>
		/// Same pattern with the baguette and the disabled discount type, which is expected to be
		/// refused with EntityUsingException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDisableDiscount()
		{
			var baguetteGuid = EnvironmentSpecificValues.BaguetteId;
			var discountGuid = EnvironmentSpecificValues.DisableDiscountId;

			Assert.Throws<EntityUsingException>(() => CreateOrderAddDiscount(baguetteGuid, discountGuid, adminCredentials));
		}

		/// <summary>
		/// Same pattern with a discount type limited to delivery, applied to a table order from the
		/// "Бар" section.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscountNotAvaliableForServiceMode()
		{
			var baguetteGuid = EnvironmentSpecificValues.BaguetteId;
			var discountGuid = EnvironmentSpecificValues.OnlyDeliveryDiscountId;

			Assert.Throws<EntityUsingException>(() => CreateOrderAddDiscount(baguetteGuid, discountGuid, adminCredentials));
		}

		/// <summary>
		/// Unlike the helper-based tests above, this submit is expected to succeed, and the test
		/// fixes the resulting total at 100m.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscountUnavailableDueAmountOrder()
		{
			IOrder order = CreateOrder();
			IOrderGuestItem orderGuestItem = order.Guests.Single();
			IProduct product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			IDiscountType discountType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.IncreaseTenId);
			IOrder updatedOrder = operationService.GetOrderById(order.Id);

			IEditSession editSession = operationService.CreateEditSession();
			editSession.AddOrderProductItem(1, product, updatedOrder, orderGuestItem);
			editSession.AddDiscount(discountType, updatedOrder);

			operationService.SubmitChanges(adminCredentials, editSession);
			Assert.AreEqual(100m, operationService.GetOrderById(order.Id).ResultSum);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddFreeDishWithPriceOnOutOfRange()
		{
			IOrder order = CreateOrder();
			// The value exceeds long.MaxValue but fits in ulong. SetOpenPrice is expected to
			// reject it with ConstraintViolationException instead of storing it.
			ulong productPrice = 13245678901234567890;
			IOrderGuestItem orderGuestItem = order.Guests.Single();
			IProduct product = operationService.GetProductById(EnvironmentSpecificValues.OpenPriceDishId);
			IOrderProductItem productItem = operationService.AddOrderProductItem(1, product, operationService.GetOrderById(order.Id), orderGuestItem, null, adminCredentials);

			Assert.Throws<ConstraintViolationException>(
				() => operationService.SetOpenPrice(productPrice, productItem, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// The table is drawn at random from the tables of every section named "Зал" and passed to
		/// the overload of CreateOrder that accepts a table. The resulting total is compared with a
		/// fixed 72m.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_HallDiscountToHallOrder()
		{
			var tableInHall = Rand.GetRandom(operationService.GetRestaurantSections()
				.Where(section => section.Name == "Зал")
				.SelectMany(section => section.Tables));
			IDiscountType discountTypeForHall = operationService.GetDiscountTypeById(EnvironmentSpecificValues.HallDiscountId);
			IOrder order = CreateOrder(adminCredentials, tableInHall);
			IOrderGuestItem orderGuestItem = order.Guests.Single();
			IProduct product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
			operationService.AddOrderProductItem(1, product, operationService.GetOrderById(order.Id), orderGuestItem, null, adminCredentials);

			operationService.AddDiscount(discountTypeForHall, operationService.GetOrderById(order.Id), adminCredentials);
			order = operationService.GetOrderById(order.Id);

			Assert.AreEqual(order.ResultSum, 72m);
		}

		/// <summary>
		/// Same setup as the hall case, but the table is drawn from the "Бар" section, where the
		/// hall discount must be refused with EntityUsingException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_HallDiscountToBarOrder()
		{
			var tableInHall = Rand.GetRandom(operationService.GetRestaurantSections()
				.Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			IDiscountType discountForHall = operationService.GetDiscountTypeById(EnvironmentSpecificValues.HallDiscountId);
			IOrder order = CreateOrder(adminCredentials, tableInHall);
			IOrderGuestItem orderGuestItem = order.Guests.Single();
			IProduct product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
			operationService.AddOrderProductItem(1, product, operationService.GetOrderById(order.Id), orderGuestItem, null, adminCredentials);

			Assert.Throws<EntityUsingException>(() => operationService.AddDiscount(discountForHall, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// A delivery-only discount type applied to an order at a "Бар" table is expected to be
		/// refused with EntityUsingException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDiscount_DeliveryDiscountToRestaurantOrder()
		{
			var tableInHall = Rand.GetRandom(operationService.GetRestaurantSections()
				.Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			IDiscountType deliveryDiscount = operationService.GetDiscountTypeById(EnvironmentSpecificValues.OnlyDeliveryDiscountId);
			IOrder order = CreateOrder(adminCredentials, tableInHall);
			IOrderGuestItem orderGuestItem = order.Guests.Single();
			IProduct product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
			operationService.AddOrderProductItem(1, product, operationService.GetOrderById(order.Id), orderGuestItem, null, adminCredentials);

			Assert.Throws<EntityUsingException>(() => operationService.AddDiscount(deliveryDiscount, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// The order is re-read into the variable before the lambda, so the lambda sees the copy
		/// that already holds the baguette line. The flexible card discount of 10.0 must then be
		/// refused with EntityUsingException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddFlexibleSumDiscountByCardNumber()
		{
			var tableInHall = Rand.GetRandom(operationService.GetRestaurantSections()
				.Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));
			decimal discountSum = 10.0m;
			IOrder order = CreateOrder(adminCredentials, tableInHall);
			IOrderGuestItem orderGuestItem = order.Guests.Single();
			IProduct product = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
			operationService.AddOrderProductItem(1, product, operationService.GetOrderById(order.Id), orderGuestItem, null, adminCredentials);
			order = operationService.GetOrderById(order.Id);

			Assert.Throws<EntityUsingException>(() => operationService.AddFlexibleSumDiscountByCardNumber(EnvironmentSpecificValues.FreeDiscountCardNumber, discountSum, order, operationService.GetDiscountCardById(EnvironmentSpecificValues.FreeDiscountCardId), adminCredentials));
		}

		#region Private
		/// <summary>
		/// Used when a test supplies its own table; a null table falls back to a random one from
		/// "Бар". The credentials default to null and go straight to SubmitChanges, and a non-null
		/// discount is added to the order stub in the same session before submit. A call with no
		/// arguments binds to the parameterless overload below, because C# prefers a candidate that
		/// needs no default values.
		/// </summary>
		private IOrder CreateOrder(ICredentials credentials = null, ITable table = null, IDiscountType discount = null)
		{
			if (table == null)
			{
				table = Rand.GetRandom(operationService.GetRestaurantSections()
					.Where(section => section.Name == "Бар")
					.SelectMany(section => section.Tables));
			}

			var editSession = operationService.CreateEditSession();
			var orderStub = editSession
				.CreateOrder(table);
			editSession.AddOrderGuest(null, orderStub);
			if (discount != null)
			{
				editSession.AddDiscount(discount, orderStub);
			}

			var submitResult = operationService.SubmitChanges(credentials, editSession);

			return submitResult.Get(orderStub);
		}		

		/// <summary>
		/// Always submits with adminCredentials at a random "Бар" table. It adds one guest, and
		/// tests read that guest back with Guests.Single(), which throws unless the order has
		/// exactly one.
		/// </summary>
		private IOrder CreateOrder()
		{
			var table = Rand.GetRandom(operationService.GetRestaurantSections()
				.Where(section => section.Name == "Бар")
				.SelectMany(section => section.Tables));

			var editSession = operationService.CreateEditSession();
			var orderStub = editSession
				.CreateOrder(table);
			editSession.AddOrderGuest(null, orderStub);

			var submitResult = operationService.SubmitChanges(adminCredentials, editSession);

			return submitResult.Get(orderStub);
		}

		/// <summary>
		/// Shared by the tests that expect a discount to be refused. It creates an order, then adds
		/// one item and the discount in a single session and submits with the given credentials.
		/// Nothing is returned, so any exception from a lookup, the session or the submit reaches
		/// the caller's Assert.Throws.
		/// </summary>
		private void CreateOrderAddDiscount(Guid productId, Guid discountId, ICredentials credentials)
		{
			IOrder order = CreateOrder();
			IOrderGuestItem orderGuestItem = order.Guests.Single();
			IProduct product = operationService.GetProductById(productId);
			IDiscountType discountType = operationService.GetDiscountTypeById(discountId);
			IOrder updatedOrder = operationService.GetOrderById(order.Id);

			IEditSession editSession = operationService.CreateEditSession();
			editSession.AddOrderProductItem(1, product, updatedOrder, orderGuestItem);
			editSession.AddDiscount(discountType, updatedOrder);

			operationService.SubmitChanges(credentials, editSession);
		}
		#endregion		

		#region Data
		/// <summary>
		/// TestCaseSource requires a static source, and each yielded value becomes its own case for
		/// AddDiscount_FreeDiscount and AddDiscount_FreeIncrease. The 15-digit value checks that
		/// large sums are still accepted.
		/// </summary>
		private static IEnumerable<decimal> ValidDiscountSum()
		{
			yield return 1.0m;
			yield return 1000m;
			yield return 1000.25m;
			yield return 999999999999999m;
			yield return 1.23m;
		}

		/// <summary>
		/// Feeds both InvalidSum tests. Zero, negative values and both decimal limits must each be
		/// rejected with ArgumentOutOfRangeException.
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
		#endregion
	}
}
