/*
 * Tests the payment operations of IOperationService against a configured environment: adding
 * ordinary, external and preliminary payment items, deleting them, and paying an order. Most tests
 * first build their own order through CreateOrder. That helper opens an edit session, places an
 * order with one guest at a random table of the bar section, and submits it under
 * adminCredentials. Payment types, products, users and discount types are looked up by ids from
 * EnvironmentSpecificValues, so every outcome depends on how those entities are set up in the
 * target environment. After an order has been changed, tests usually read it again by id and pass
 * that copy to the next call rather than reusing the earlier object.
 */
using NUnit.Framework;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.DataTransferObjects;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Payments;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Front.Api.V5.Extensions;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
	/// <summary>
	/// Тесты на операции по типам оплаты
	/// </summary>
	[TestFixture]
	public sealed class OperationsWithPaymentTypes: TestFixtureBase
	{
		/// <summary>
		/// Resolved in SetUp; every test and the CreateOrder helper make their calls through this
		/// one service.
		/// </summary>
		private IOperationService operationService;
		/// <summary>
		/// Credentials from SetUp. They are used for each step a test expects to succeed and for
		/// submitting edit sessions, including the one in CreateOrder.
		/// </summary>
		private ICredentials adminCredentials;
		/// <summary>
		/// Credentials from SetUp, passed only where a test expects the call to be refused: with
		/// PermissionDeniedException, or with PaymentActionFailedException for PayOrder.
		/// </summary>
		private ICredentials waiterCredentials;

		/// <summary>
		/// Case source for the two sum-parametrised tests, each of which runs three times: with
		/// zero, a whole amount and an amount with two decimals. The zero sum is therefore expected
		/// to be accepted like the others.
		/// </summary>
		private static readonly decimal[] PaymentSums = { decimal.Zero, 100, 123.45m };

		/// <summary>
		/// Resolves the operation service first, because both PIN logins are calls on it. The two
		/// resulting credentials are stored in fields that the tests read.
		/// </summary>
		protected override void SetUp()
		{
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
			adminCredentials = operationService.AuthenticateByPin("777");
			waiterCredentials = operationService.AuthenticateByPin("111");
		}

		/// <summary>
		/// Each null-argument test passes an otherwise valid call with one argument set to null and
		/// expects ArgumentNullException. Here the payment type is null, alongside null additional
		/// data, which the cash cases accept.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_PaymentTypeIsNull()
		{
			var order = CreateOrder();
			Assert.Throws<ArgumentNullException>(() => operationService.AddPaymentItem(10, null, null, order, adminCredentials));
		}

		/// <summary>
		/// No order is created here; the payment type is looked up normally and only the order
		/// argument is null.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_OrderIsNull()
		{
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			Assert.Throws<ArgumentNullException>(() => operationService.AddPaymentItem(10, null, paymentType, null, adminCredentials));
		}

		/// <summary>
		/// Order and payment type are valid; only the credentials are null.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_CredentialsAreNull()
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			Assert.Throws<ArgumentNullException>(() => operationService.AddPaymentItem(10, null, paymentType, order, null));
		}

		/// <summary>
		/// Same call as the successful cash case, but made with waiterCredentials, and
		/// PermissionDeniedException is expected.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_UserWithoutPermission()
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			Assert.Throws<PermissionDeniedException>(() => operationService.AddPaymentItem(10, null, paymentType, order, waiterCredentials));
		}

		/// <summary>
		/// Runs once per PaymentSums entry on an order that holds no products. A cash item,
		/// including one of zero, is expected to be added before anything is ordered; the test
		/// passes if no exception is thrown.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[TestCaseSource(nameof(PaymentSums))]
		public void AddPaymentItem_CashPaymentType(decimal paymentSum)
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			operationService.AddPaymentItem(paymentSum, null, paymentType, order, adminCredentials);
		}

		/// <summary>
		/// -0.01 is the smallest negative amount at two decimals, so the refusal with
		/// ConstraintViolationException is checked just below zero.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_PaymentSumIsNegative()
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			Assert.Throws<ConstraintViolationException>(() => operationService.AddPaymentItem(-0.01m, null, paymentType, order, adminCredentials));
		}

		/// <summary>
		/// Adds one sausage, then tries two sums with three decimals: 90.127 with cash and 9.873
		/// with the Diners type. Together they make exactly 100.000, yet each call on its own is
		/// expected to throw ArgumentOutOfRangeException.
		/// </summary>
		[Test]
		[Description("Проверяет ошибку RMS-35072")]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_PaymentSumIsIncorrect()
		{
			var order = CreateOrder();
			// Single requires exactly one guest, which CreateOrder provides by adding one guest
			// before submission.
			var guest = order.Guests.Single();
			var paymentTypeFirst = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentTypeSecond = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			// The product is added through the order object returned by CreateOrder. Each payment
			// call that follows reads the order again by id, so it receives the order as it stands
			// after the item was added.
			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddPaymentItem(90.127m, null, paymentTypeFirst, operationService.GetOrderById(order.Id), adminCredentials));
			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddPaymentItem(9.873m, null, paymentTypeSecond, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// A second cash item of 100 on the same order is expected to be refused with
		/// ConstraintViolationException. The second call uses a freshly read order that already
		/// holds the first item.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_TwoEqualTypes()
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			operationService.AddPaymentItem(100, null, paymentType, order, adminCredentials);
			Assert.Throws<ConstraintViolationException>(() => operationService.AddPaymentItem(100, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// The Diners type is given CardPaymentItemAdditionalData carrying a card number string. A
		/// sandwich is added first and then 100 is paid; there is no assertion beyond both calls
		/// completing.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_CardPaymentType()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			var additionalData = new CardPaymentItemAdditionalData()
			{
				CardNumber = "5*123?45",
			};

			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			operationService.AddPaymentItem(100, additionalData, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
		}

		/// <summary>
		/// Skipped by NUnit because of Ignore. Adds 25 in cash and then 25 with the MasterElectron
		/// type to a one-sandwich order; with no assertion, it would pass only if both calls
		/// completed.
		/// </summary>
		[Test]
		[Ignore("")]
		[Description("Ошибка RMS-35133 ещё не исправлена")]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_CashWithUncombinableType()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentTypeFirst = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentTypeSecond = operationService.GetPaymentTypeById(EnvironmentSpecificValues.MasterElectronPaymentTypeId);

			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			operationService.AddPaymentItem(25, null, paymentTypeFirst, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.AddPaymentItem(25, null, paymentTypeSecond, operationService.GetOrderById(order.Id), adminCredentials);
		}

		/// <summary>
		/// Skipped by NUnit because of Ignore. Mirrors the previous test with the two payment types
		/// added in reverse order.
		/// </summary>
		[Test]
		[Ignore("")]
		[Description("Ошибка RMS-35133 ещё не исправлена")]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_UncombinableTypeWithCash()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentTypeFirst = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentTypeSecond = operationService.GetPaymentTypeById(EnvironmentSpecificValues.MasterElectronPaymentTypeId);

			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			operationService.AddPaymentItem(25, null, paymentTypeSecond, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.AddPaymentItem(25, null, paymentTypeFirst, operationService.GetOrderById(order.Id), adminCredentials);
		}

		/// <summary>
		/// Puts the Maestro payment of 100.5 and the increase discount into one edit session and
		/// submits them together. It then checks that the stored order carries a discount of that
		/// type.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_PaymentTypeWithIncrease()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.MaestroPaymentTypeId);
			var increaseType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.IncreaseSixtyId);

			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			// Read again so that the session works on the order that already holds the sandwich.
			order = operationService.GetOrderById(order.Id);
			var session = operationService.CreateEditSession();
			// Session calls take no credentials; they are supplied only once, when SubmitChanges
			// applies the whole batch.
			session.AddPaymentItem(100.5m, null, paymentType, order);
			session.AddDiscount(increaseType, order);
			operationService.SubmitChanges(adminCredentials, session);
			Assert.IsTrue(operationService.GetOrderById(order.Id).Discounts.Any(d => d.DiscountType == increaseType));
		}

		/// <summary>
		/// Credit payment on the suppliers type with the second supplier as counteragent. 50.55 is
		/// added to an empty order, and the test passes if no exception occurs.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_CreditPaymentType()
		{
			var counteragent = operationService.GetUserById(EnvironmentSpecificValues.SecondSupplierId);
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.SuppliersPaymentTypeId);
			var additionalData = new CreditPaymentItemAdditionalData()
			{
				CounteragentUserId = counteragent.Id,
			};

			operationService.AddPaymentItem(50.55m, additionalData, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
		}

		/// <summary>
		/// Same payment type, sum and kind of order as the previous test, but with the first
		/// supplier as counteragent. This call is expected to raise
		/// PaymentTypeConfigurationException, so the result depends on how each supplier is
		/// configured.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_CreditPaymentType_NeedAuthorization()
		{
			var counteragent = operationService.GetUserById(EnvironmentSpecificValues.FirstSupplierId);
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.SuppliersPaymentTypeId);
			var additionalData = new CreditPaymentItemAdditionalData()
			{
				CounteragentUserId = counteragent.Id,
			};

			Assert.Throws<PaymentTypeConfigurationException>(() => operationService.AddPaymentItem(50.55m, additionalData,  paymentType, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// Keeps the second supplier, which the suppliers type accepts above, but pairs it with the
		/// employees payment type. PaymentTypeConfigurationException is expected.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_CreditPaymentType_IncompatibleCounteragent()
		{
			var counteragent = operationService.GetUserById(EnvironmentSpecificValues.SecondSupplierId);
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.EmployeesPaymentTypeId);
			var additionalData = new CreditPaymentItemAdditionalData()
			{
				CounteragentUserId = counteragent.Id,
			};

			Assert.Throws<PaymentTypeConfigurationException>(() => operationService.AddPaymentItem(50.55m, additionalData, paymentType, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// The counteragent is the user behind adminCredentials, and the type is the in-credit one.
		/// Seven sandwiches are ordered before the 50.55 payment, which is expected to raise
		/// PaymentTypeConfigurationException.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_CreditPaymentType_NeedAuthorizationByCounteragentCard()
		{
			var counteragent = operationService.GetUser(adminCredentials);
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.InCreditPaymentTypeId);
			var additionalData = new CreditPaymentItemAdditionalData()
			{
				CounteragentUserId = counteragent.Id,
			};

			operationService.AddOrderProductItem(7, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);

			Assert.Throws<PaymentTypeConfigurationException>(() => operationService.AddPaymentItem(50.55m, additionalData, paymentType, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// Runs once per ValidComments entry. The ForActors type is expected to accept each entry
		/// as the write-off reason on a 100.50 item.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[TestCaseSource(nameof(ValidComments))]
		public void AddPaymentItem_WithoutProceedsPaymentType(string reasonText)
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.ForActorsPaymentTypeId);
			var reason = new WriteoffPaymentItemAdditionalData()
			{
				Reason = reasonText,
			};
			operationService.AddPaymentItem(100.50m, reason, paymentType, order, adminCredentials);
		}

		/// <summary>
		/// With null additional data the ForActors type is expected to throw ArgumentNullException,
		/// whereas the cash cases accept null data.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_WithoutProceedsPaymentType_CommentIsNull()
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.ForActorsPaymentTypeId);
			Assert.Throws<ArgumentNullException>(() => operationService.AddPaymentItem(100.50m, null, paymentType, order, adminCredentials));
		}

		/// <summary>
		/// Each InvalidComments entry used as the reason is expected to raise
		/// PaymentTypeConfigurationException. That is a different exception from the null-data case
		/// above.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[TestCaseSource(nameof(InvalidComments))]
		public void AddPaymentItem_WithoutProceedsPaymentType_InvalidComment(string reasonText)
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.ForActorsPaymentTypeId);
			var reason = new WriteoffPaymentItemAdditionalData()
			{
				Reason = reasonText,
			};

			Assert.Throws<PaymentTypeConfigurationException>(() => operationService.AddPaymentItem(100.50m, reason, paymentType, order, adminCredentials));
		}

		/// <summary>
		/// The employees' food type accepts write-off data whose Reason is null, while the
		/// ForActors type above refuses empty or blank reasons.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_CommentIsNotRequired()
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.EmployeesFoodPaymentTypeId);
			var reason = new WriteoffPaymentItemAdditionalData()
			{
				Reason = null,
			};
			operationService.AddPaymentItem(100.50m, reason, paymentType, order, adminCredentials);
		}

		/// <summary>
		/// The write-off certificate type is expected to be refused for ordinary payment items with
		/// EntityUsingException. The same check for external items appears further down.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPaymentItem_DocumentsCirculationPaymentType()
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.WriteOffCertificatePaymentTypeId);
			Assert.Throws<EntityUsingException>(() => operationService.AddPaymentItem(50, null, paymentType, order, adminCredentials));
		}

		/// <summary>
		/// The deletion tests use a cash item of 100 added to an empty order. Here the item
		/// argument itself is null.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void DeletePaymentItem_PaymentItemIsNull()
		{
			var order = CreateOrder();
			Assert.Throws<ArgumentNullException>(() => operationService.DeletePaymentItem(null, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// The item is created normally on the order, and only the order argument is null on
		/// deletion.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void DeletePaymentItem_OrderIsNull()
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymenItem = operationService.AddPaymentItem(100, null, paymentType, order, adminCredentials);

			Assert.Throws<ArgumentNullException>(() => operationService.DeletePaymentItem(paymenItem, null, adminCredentials));
		}

		/// <summary>
		/// Only the credentials are null on deletion; the order argument is read again after the
		/// item was added.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void DeletePaymentItem_CredentialsAreNull()
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymenItem = operationService.AddPaymentItem(100, null, paymentType, order, adminCredentials);
			
			Assert.Throws<ArgumentNullException>(() => operationService.DeletePaymentItem(paymenItem, operationService.GetOrderById(order.Id), null));
		}

		/// <summary>
		/// The item is added with adminCredentials, and deleting it with waiterCredentials is
		/// expected to raise PermissionDeniedException.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void DeletePaymentItem_UserWithoutPermission()
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymenItem = operationService.AddPaymentItem(100, null, paymentType, order, adminCredentials);
			
			Assert.Throws<PermissionDeniedException>(() => operationService.DeletePaymentItem(paymenItem, operationService.GetOrderById(order.Id), waiterCredentials));
		}

		/// <summary>
		/// Adds and then deletes the same item; the test passes if neither call throws.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void DeletePaymentItem()
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymenItem = operationService.AddPaymentItem(100, null, paymentType, order, adminCredentials);
			operationService.DeletePaymentItem(paymenItem, operationService.GetOrderById(order.Id), adminCredentials);
		}

		/// <summary>
		/// The same item object is deleted twice. The second call, made on a freshly read order, is
		/// expected to raise EntityNotFoundException.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void DeletePaymentItem_PaymentItemIsAlreadyDeleted()
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymenItem = operationService.AddPaymentItem(100, null, paymentType, order, adminCredentials);

			operationService.DeletePaymentItem(paymenItem, operationService.GetOrderById(order.Id), adminCredentials);
			Assert.Throws<EntityNotFoundException>(() => operationService.DeletePaymentItem(paymenItem, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// Skipped by NUnit because of Ignore. Adds an item to the first order and expects an
		/// exception when deleting it through the second order.
		/// </summary>
		[Test, Description("Проверяет ошибку RMS-35078, которая еще не исправлена"),Ignore("")]
		[Category(TestCategories.EnvironmentSpecific)]
		public void DeletePaymentItem_PaymentItemFromOtherOrder()
		{
			var order = CreateOrder();
			var orderSecond = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymenItem = operationService.AddPaymentItem(100, null, paymentType, order, adminCredentials);

			Assert.Throws<Exception>(() => operationService.DeletePaymentItem(paymenItem, orderSecond, adminCredentials));
		}

		/// <summary>
		/// AddExternalPaymentItem takes the sum, a boolean flag, additional data, payment type,
		/// order and credentials; the DeleteExternalPaymentItem tests pass that flag as
		/// isProcessed. Here the payment type is null.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddExternalPaymentItem_PaymentTypeIsNull()
		{
			var order = CreateOrder();
			Assert.Throws<ArgumentNullException>(() => operationService.AddExternalPaymentItem(100, false,null, null, order, adminCredentials));
		}

		/// <summary>
		/// No order is created; only the order argument is null, with the flag set to true.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddExternalPaymentItem_OrderIsNull()
		{
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			Assert.Throws<ArgumentNullException>(() => operationService.AddExternalPaymentItem(50,true ,null, paymentType, null, adminCredentials));
		}

		/// <summary>
		/// Valid order and cash type; only the credentials are null.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddExternalPaymentItem_CredentialsAreNull()
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			Assert.Throws<ArgumentNullException>(() => operationService.AddExternalPaymentItem(50, false,null, paymentType, order, null));
		}

		/// <summary>
		/// -0.1 on an external item is expected to raise ConstraintViolationException, matching the
		/// negative case for ordinary items.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddExternalPaymentItem_PaymentSumIsNegative()
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			Assert.Throws<ConstraintViolationException>(() => operationService.AddExternalPaymentItem(-0.1m, false,null, paymentType, order, adminCredentials));
		}

		/// <summary>
		/// waiterCredentials adding an external item is expected to raise
		/// PermissionDeniedException.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddExternalPaymentIten_UserWithoutPermission()
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			Assert.Throws<PermissionDeniedException>(() => operationService.AddExternalPaymentItem(50, true, null, paymentType, order, waiterCredentials));
		}

		/// <summary>
		/// For each PaymentSums entry, adds a cash item flagged true with that sum, then a Diners
		/// item of 1.23 flagged false. Two different types are expected to coexist on one empty
		/// order.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		[TestCaseSource(nameof(PaymentSums))]
		public void AddExternalPaymentItem(decimal paymentSum)
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentTypeCard = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			operationService.AddExternalPaymentItem(paymentSum, true, null, paymentType, order, adminCredentials);
			operationService.AddExternalPaymentItem(1.23m, false, null, paymentTypeCard, operationService.GetOrderById(order.Id), adminCredentials);
		}

		/// <summary>
		/// The second cash external item is expected to be refused with
		/// ConstraintViolationException. The flag differs between the calls, false and then true,
		/// and that does not avoid the refusal.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddExternalPaymentItem_TwoEqualTypes()
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			operationService.AddExternalPaymentItem(100, false, null, paymentType, order, adminCredentials);
			Assert.Throws<ConstraintViolationException>(() =>
				operationService.AddExternalPaymentItem(100, true, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// The write-off certificate type is expected to be refused for external items too, with
		/// EntityUsingException.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddExternalPaymentItem_DocumentsCirculationPaymentType()
		{
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.WriteOffCertificatePaymentTypeId);
			Assert.Throws<EntityUsingException>(() => operationService.AddExternalPaymentItem(123.45m, true, null, paymentType, order, adminCredentials));
		}

		/// <summary>
		/// Skipped by NUnit because of Ignore. After one sausage, a Diners external item of 100
		/// flagged true and PayOrder, adding a further external item is expected to raise
		/// ConstraintViolationException.
		/// </summary>
		[Test]
		[Ignore("")]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddExternalPaymentItem_OrderIsPaid()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			operationService.AddExternalPaymentItem(100, true,null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id));
			Assert.Throws<ConstraintViolationException>(() =>
				operationService.AddExternalPaymentItem(100, true, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// Skipped by NUnit because of Ignore. Pays an order covered by one external item flagged
		/// true, then expects ProcessedPaymentsSum to equal that item's Sum and the status to be
		/// Closed.
		/// </summary>
		[Test]
		[Ignore("")]
		[Category(TestCategories.EnvironmentSpecific)]
		public void PayOrder_PaymentItemIsProcessed()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			
			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			var paymentItem = operationService.AddExternalPaymentItem(100, true,null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id));

			Assert.AreEqual(operationService.GetOrderById(order.Id).ProcessedPaymentsSum, paymentItem.Sum);
			Assert.AreEqual(operationService.GetOrderById(order.Id).Status, OrderStatus.Closed);
		}

		/// <summary>
		/// Skipped by NUnit because of Ignore. Adds three external items flagged true, 25 Diners,
		/// 50 cash and 25 Maestro (100 in total), then calls PayOrder with no assertion.
		/// </summary>
		[Test]
		[Ignore("")]
		[Category(TestCategories.EnvironmentSpecific)]
		public void PayOrder_SeveralPaymentItems()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var paymentTypeCard = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentTypeMaestro = operationService.GetPaymentTypeById(EnvironmentSpecificValues.MaestroPaymentTypeId);

			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			operationService.AddExternalPaymentItem(25, true,null, paymentTypeCard, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.AddExternalPaymentItem(50, true, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.AddExternalPaymentItem(25, true,null, paymentTypeMaestro, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id));
		}

		/// <summary>
		/// Each PayOrder test from here on builds an order, adds external items and expects
		/// PaymentActionFailedException. Here the order has one sausage and a Diners item of 100
		/// flagged true.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void PayOrder_OrderIsPaid()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			operationService.AddExternalPaymentItem(100, true,null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
			Assert.Throws<PaymentActionFailedException>(() => operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id)));
		}

		/// <summary>
		/// Same sausage order, but with a cash item of 100 flagged false; PayOrder is expected to
		/// fail.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void PayOrder_PaymentItemIsNotProcessed()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			operationService.AddExternalPaymentItem(100, false,null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
			Assert.Throws<PaymentActionFailedException>(() => operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id)));
		}

		/// <summary>
		/// One sandwich against a cash item of 100 flagged true; PayOrder is expected to fail.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void PayOrder_PaymentSumIsLargerThanOrderSum()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			operationService.AddExternalPaymentItem(100, true,null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
			Assert.Throws<PaymentActionFailedException>(() => operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id)));
		}

		/// <summary>
		/// One sandwich with 50 paid on the Diners type, flagged true; PayOrder is expected to
		/// fail.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void PayOrder_PaymentSumIsLessThanOrderSum()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			operationService.AddExternalPaymentItem(50, true,null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
			Assert.Throws<PaymentActionFailedException>(() => operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id)));
		}

		/// <summary>
		/// Adds a sandwich and the time-pay service item for the same guest, each on a freshly read
		/// order, then 70 on Diners flagged true. PayOrder is expected to fail.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void PayOrder_OrderWithTimePayService()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var productTimePay = operationService.GetProductById(EnvironmentSpecificValues.TimePayServiceId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			operationService.AddOrderServiceItem(productTimePay, operationService.GetOrderById(order.Id), guest, adminCredentials);
			operationService.AddExternalPaymentItem(70, true,null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
			Assert.Throws<PaymentActionFailedException>(() => operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id)));
		}

		/// <summary>
		/// The order and the item are prepared with adminCredentials, and PayOrder is called with
		/// waiterCredentials. The expected exception is PaymentActionFailedException, not the
		/// PermissionDeniedException that the add and delete refusals expect.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void PayOrder_UserWithoutPermission()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			operationService.AddExternalPaymentItem(70, true, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
			Assert.Throws<PaymentActionFailedException>(() => operationService.PayOrder(waiterCredentials, operationService.GetOrderById(order.Id)));
		}

		/// <summary>
		/// Turns the order into a banquet before paying. It sets the estimated guest count to 2,
		/// creates a client in its own edit session, and creates a banquet three hours ahead for
		/// that client. It then adds one sandwich and a cash item of 70 flagged true.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void PayOrder_OrderIsBanquet()
		{
			var order = CreateOrder();
			operationService.ChangeEstimatedOrderGuestsCount(2, order, adminCredentials);
			// Guests are taken from a copy read after the count change. First is used here where
			// other tests use Single, which would throw if more than one guest came back.
			var guest = operationService.GetOrderById(order.Id).Guests.First();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var phoneMain = new PhoneDto
			{
				PhoneValue = "+79991112233",
				IsMain = true
			};
			var phoneSecond = new PhoneDto
			{
				PhoneValue = "+79991114455",
				IsMain = false
			};
			var session = operationService.CreateEditSession();
			// The client gets a new Guid and a name, two phones with only the first marked main,
			// null for the following argument and the current time.
			var client = session.CreateClient(Guid.NewGuid(), "Jonathan", new List<PhoneDto> { phoneMain, phoneSecond },
				null, DateTime.Now);
			// SubmitChanges returns a result from which Get(client) yields the submitted client;
			// that object, not the session one, is passed to CreateBanquet.
			var clientSession = operationService.SubmitChanges(adminCredentials, session).Get(client);
			operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(3), clientSession, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.AddOrderProductItem(1.0m, product, operationService.GetOrderById(order.Id), guest, null, adminCredentials, OrderItemCourse.Starter);
			operationService.AddExternalPaymentItem(70, true, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
			// PayOrder on a banquet order is expected to fail with PaymentActionFailedException.
			Assert.Throws<PaymentActionFailedException>(() => operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id)));
		}

		/// <summary>
		/// An external item removed through DeletePaymentItem is expected to raise
		/// ConstraintViolationException. External items are removed with DeleteExternalPaymentItem,
		/// which the next test covers.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void DeletePaymentItem_PaymentItemIsExternal()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			var paymentItem = operationService.AddExternalPaymentItem(100, true,null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
			Assert.Throws<ConstraintViolationException>(() => operationService.DeletePaymentItem(paymentItem, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// Runs for both flag values. After the external item of 100 is deleted,
		/// ProcessedPaymentsSum of the freshly read order is expected to be 0 in either case.
		/// </summary>
		[Test, Category(TestCategories.EnvironmentSpecific)]
		public void DeleteExternalPaymentItem([Values(true, false)] bool isProcessed)
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			var paymentItem = operationService.AddExternalPaymentItem(100, isProcessed, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.DeleteExternalPaymentItem(paymentItem, operationService.GetOrderById(order.Id), adminCredentials);
			Assert.AreEqual(operationService.GetOrderById(order.Id).ProcessedPaymentsSum, 0m);
		}

		/// <summary>
		/// Runs for both flag values. Deleting the external item with waiterCredentials is expected
		/// to raise PermissionDeniedException.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void DeleteExternalPaymentItem_UserWithoutPermission([Values(true, false)] bool isProcessed)
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			var paymentItem = operationService.AddExternalPaymentItem(100, isProcessed, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);
			Assert.Throws<PermissionDeniedException>(() => operationService.DeleteExternalPaymentItem(paymentItem, operationService.GetOrderById(order.Id), waiterCredentials));
		}

		/// <summary>
		/// Skipped by NUnit because of Ignore. Adds an external item flagged false to the first
		/// order and deletes it through the second, with no assertion.
		/// </summary>
		[Test]
		[Description("Проверяет ошибку RMS-35078, которая еще не исправлена")]
		[Ignore("")]
		[Category(TestCategories.EnvironmentSpecific)]
		public void DeleteExternalPaymentItem_OrderWithoutPaymentItem()
		{
			var order = CreateOrder();
			var orderSecond = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentItem = operationService.AddExternalPaymentItem(100, false, null, paymentType, order, adminCredentials);
			operationService.DeleteExternalPaymentItem(paymentItem, orderSecond, adminCredentials);
		}

		/// <summary>
		/// On an ordinary order with one sandwich and no banquet created, a preliminary payment of
		/// 70 is expected to raise ConstraintViolationException.
		/// </summary>
		[Test]
		[Category(TestCategories.EnvironmentSpecific)]
		public void AddPreliminaryPaymentItem_SimpleOrder()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var product = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			operationService.AddOrderProductItem(1.0m, product, order, guest, null, adminCredentials, OrderItemCourse.Starter);
			Assert.Throws<ConstraintViolationException>(() => operationService.AddPreliminaryPaymentItem(70, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials));
		}

		#region Helpers

		/// <summary>
		/// Builds a new order for one test. It picks a random table among all tables of sections
		/// named "Бар", creates the order and one guest in an edit session, and submits them with
		/// adminCredentials. It returns the submitted order taken from the result via
		/// Get(newOrder).
		/// </summary>
		private IOrder CreateOrder()
		{
			// Only sections whose Name matches exactly contribute tables; SelectMany flattens
			// their table lists into one sequence for the random pick.
			var table = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));
			var session = operationService.CreateEditSession();
			var newOrder = session.CreateOrder(table);
			// Adds the order's only guest, with null as the first argument; the tests'
			// Guests.Single() calls depend on there being exactly this one.
			session.AddOrderGuest(null, newOrder);
			return operationService.SubmitChanges(adminCredentials, session).Get(newOrder);
		}

		/// <summary>
		/// Reasons expected to be accepted by the ForActors type: a single character, plain text,
		/// text with leading spaces, text with trailing spaces, and a random Latin-1 string
		/// generated with length argument 255.
		/// </summary>
		private static IEnumerable<string> ValidComments()
		{
			yield return ".";
			yield return "TestComment";
			yield return "     Comment";
			yield return "Comment     ";
			yield return Rand.GetRandomStringLatin1(255);
		}

		/// <summary>
		/// Reasons expected to be refused: the same generator with 256, one above the largest valid
		/// case, then a single space and the empty string. Since padded text is valid above, among
		/// these cases only text made entirely of spaces, or nothing at all, fails besides the
		/// overlong one.
		/// </summary>
		private static IEnumerable<string> InvalidComments()
		{
			yield return Rand.GetRandomStringLatin1(256);
			yield return " ";
			yield return string.Empty;
		}

		#endregion
	}
}
