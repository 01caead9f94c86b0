/*
 * Exercises the payment operations of IOperationService against a live, preconfigured environment:
 * adding and deleting ordinary payment items, adding and deleting external ones, and paying an
 * order. Most tests build a fresh order through CreateOrder and look up payment types, products
 * and users by the ids in EnvironmentSpecificValues. Each test then either expects one specific
 * exception type or only expects the calls to finish without one. SetUp fills the service and
 * credential fields shared by all tests. After each change the order is read again by id before
 * the next call, so every call sees the order's current state.
 */
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
	// 4.04.2016 [RMS-32537] Тесты на способы оплаты (свыше 40)
	[TestFixture]
	public sealed class OperationsWithPaymentTypes : TestFixtureBase
	{
		/// <summary>
		/// Resolved once in SetUp and used by every test and by CreateOrder; the tests never create
		/// a second service instance.
		/// </summary>
		private IOperationService operationService;

		/// <summary>
		/// Credentials of the user who performs all setup steps and every call that is expected to
		/// succeed.
		/// </summary>
		private Brarovo.Front.Api.Data.Security.ICredentials adminCredentials;
		/// <summary>
		/// Credentials used only as the caller that is expected to be refused, whether with
		/// PermissionDeniedException or, for PayOrder, PaymentActionFailedException.
		/// </summary>
		private Brarovo.Front.Api.Data.Security.ICredentials waiterCredentials;

		/// <summary>
		/// Runs before the tests use the fields, so the service must be registered with
		/// ServiceProvider and both PINs must exist in the target environment, or every test fails
		/// here rather than in its own assertions.
		/// </summary>
		protected override void SetUp()
		{
			operationService = ServiceProvider.Instance.GetService<IOperationService>();

			adminCredentials = operationService.AuthenticateByPin("777");
			waiterCredentials = operationService.AuthenticateByPin("111");
		}

		/// <summary>
		/// Guards on AddPaymentItem come first: a null payment type, order or credentials must
		/// raise ArgumentNullException, even with a valid order and sum.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_PaymentTypeIsNull()
		{
			// Arrange
			var order = CreateOrder();

			// Act, Assert
			Assert.Throws<ArgumentNullException>(() => operationService.AddPaymentItem(10m, null, null, order, adminCredentials));
		}

		/// <summary>
		/// No order is created, because the null order argument is what is being checked.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_OrderIsNull()
		{
			// Arrange
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			// Act, Assert
			Assert.Throws<ArgumentNullException>(() => operationService.AddPaymentItem(10m, null, paymentType, null, adminCredentials));
		}

		/// <summary>
		/// The order and payment type are valid, so a null credentials argument is the only thing
		/// that can trigger the expected ArgumentNullException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_CredentialsAreNull()
		{
			// Arrange
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			// Act, Assert
			Assert.Throws<ArgumentNullException>(() => operationService.AddPaymentItem(10m, null, paymentType, order, null));
		}

		/// <summary>
		/// All arguments are valid and only the caller differs, so the expected
		/// PermissionDeniedException comes from the waiter's rights.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_UserWithoutPermission()
		{
			// Arrange
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			// Act, Assert
			Assert.Throws<PermissionDeniedException>(() => operationService.AddPaymentItem(10m, null, paymentType, order, waiterCredentials));
		}

		/// <summary>
		/// Runs once for each value in PaymentSums, including zero, so a zero sum counts as an
		/// acceptable cash payment on an order with no products.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource("PaymentSums")]
		public void AddPaymentItem_CashPaymentType(decimal paymentSum)
		{
			// Arrange
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			// Act
			operationService.AddPaymentItem(paymentSum, null, paymentType, order, adminCredentials);

			// Assert nothing
		}

		/// <summary>
		/// -0.01 is the smallest negative amount with two fractional digits, so the test checks
		/// that the lower bound is zero and not something looser.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_PaymentSumIsNegative()
		{
			// Arrange
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			// Act, Assert
			Assert.Throws<ConstraintViolationException>(() => operationService.AddPaymentItem(-0.01m, null, paymentType, order, adminCredentials));
		}

		/// <summary>
		/// Uses a sausage order and two different payment types.
		/// </summary>
		[Description("Проверяет ошибку RMS-35072")]
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_PaymentSumIsIncorrect()
		{
			// Arrange
			var order = CreateOrder();
			// Single() relies on CreateOrder adding exactly one guest; it throws if the order has
			// none or more than one.
			var orderGuest = order.Guests.Single();
			var paymentTypeFirst = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentTypeSecond = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(1, sausage, order, orderGuest, null, adminCredentials);

			// Act, Assert
			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddPaymentItem(90.127m, null, paymentTypeFirst, operationService.GetOrderById(order.Id), adminCredentials));
			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddPaymentItem(9.873m, null, paymentTypeSecond, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// The same payment type must not appear twice on one order: the first 100 cash item
		/// succeeds and the second identical one is expected to raise ConstraintViolationException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_TwoEqualTypes()
		{
			// Arrange
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			// This first call sets up the duplicate and must itself succeed; if it threw, the test
			// would fail before reaching the assertion.
			operationService.AddPaymentItem(100m, null, paymentType, order, adminCredentials);

			// Act, Assert
			Assert.Throws<ConstraintViolationException>(() => operationService.AddPaymentItem(100m, null, paymentType,
				operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// A card payment type takes CardPaymentItemAdditionalData with a card number, and the call
		/// is expected to succeed for a one-sandwich order.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_CardPaymentType()
		{
			// Arrange
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var sandwich = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			// The product is added to the order object returned by CreateOrder, and the payment
			// call below then reads the order again so that it sees this product.
			operationService.AddOrderProductItem(1, sandwich, order, orderGuest, null, adminCredentials);

			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			const string ValidCardNumber = "5*123?45";
			// The card number comes from the constant above; the test does not check how the
			// service parses it.
			var additionalData = new CardPaymentItemAdditionalData
			{
				CardNumber = ValidCardNumber
			};

			// Act
			operationService.AddPaymentItem(100m, additionalData, paymentType, operationService.GetOrderById(order.Id), adminCredentials);

			// Assert nothing
		}

		[Ignore("")] // NOTE 20.06.2016 [RMS-35133] Ошибка еще не исправлена
		[Description("Ошибка RMS-35133 ещё не исправлена")]
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_CashWithUncombinableType()
		{
			// Arrange
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var sandwich = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			operationService.AddOrderProductItem(1, sandwich, order, orderGuest, null, adminCredentials);

			var paymentTypeFirst = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentTypeSecond = operationService.GetPaymentTypeById(EnvironmentSpecificValues.MasterElectronPaymentTypeId);

			// Act
			operationService.AddPaymentItem(25m, null, paymentTypeFirst, operationService.GetOrderById(order.Id),
				adminCredentials);
			operationService.AddPaymentItem(25m, null, paymentTypeSecond, operationService.GetOrderById(order.Id),
				adminCredentials);

			// Assert nothing
		}

		[Ignore("")] // NOTE 20.06.2016 [RMS-35133] Ошибка еще не исправлена
		[Description("Ошибка RMS-35133 ещё не исправлена")]
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_UncombinableTypeWithCash()
		{
			// Arrange
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var sandwich = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			operationService.AddOrderProductItem(1, sandwich, order, orderGuest, null, adminCredentials);

			var paymentTypeFirst = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentTypeSecond = operationService.GetPaymentTypeById(EnvironmentSpecificValues.MasterElectronPaymentTypeId);

			// Act
			operationService.AddPaymentItem(25m, null, paymentTypeSecond, operationService.GetOrderById(order.Id),
				adminCredentials);
			operationService.AddPaymentItem(25m, null, paymentTypeFirst, operationService.GetOrderById(order.Id),
				adminCredentials);

			// Assert nothing
		}

		/// <summary>
		/// A payment item and a discount of an increase type are queued in one edit session and
		/// submitted together, and the discount must then be present on the stored order.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_PaymentTypeWithIncrease()
		{
			// Arrange
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var sandwich = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			operationService.AddOrderProductItem(1, sandwich, order, orderGuest, null, adminCredentials);
			// The order is read again after the product is added so that the edit session below
			// works on the current state.
			order = operationService.GetOrderById(order.Id);

			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.MaestroPaymentTypeId);
			var increaseType = operationService.GetDiscountTypeById(EnvironmentSpecificValues.IncreaseSixtyId);

			// Act
			var editSession = operationService.CreateEditSession();
			editSession.AddPaymentItem(100.50m, null, paymentType, order);
			editSession.AddDiscount(increaseType, order);
			operationService.SubmitChanges(adminCredentials, editSession);

			// Assert
			Assert.IsTrue(operationService.GetOrderById(order.Id).Discounts
				.Any(d => d.DiscountType == increaseType));
		}

		/// <summary>
		/// A credit payment type takes CreditPaymentItemAdditionalData that names a counteragent
		/// user; the suppliers type with the second supplier is expected to succeed.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_CreditPaymentType()
		{
			// Arrange
			var supplier = operationService.GetUserById(EnvironmentSpecificValues.SecondSupplierId);
			var order = CreateOrder();

			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.SuppliersPaymentTypeId);
			var additionalData = new CreditPaymentItemAdditionalData
			{
				CounteragentUserId = supplier.Id
			};

			// Act
			operationService.AddPaymentItem(50.55m, additionalData, paymentType, operationService.GetOrderById(order.Id), adminCredentials);

			// Assert nothing
		}

		/// <summary>
		/// Same payment type and sum as the previous test, but with the first supplier as
		/// counteragent, and this time PaymentTypeConfigurationException is expected. The outcome
		/// depends on how that user is set up in the environment.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_CreditPaymentType_NeedAuthorization()
		{
			// Arrange
			var supplier = operationService.GetUserById(EnvironmentSpecificValues.FirstSupplierId);
			var order = CreateOrder();

			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.SuppliersPaymentTypeId);
			var additionalData = new CreditPaymentItemAdditionalData
			{
				CounteragentUserId = supplier.Id
			};

			// Act, Assert
			Assert.Throws<PaymentTypeConfigurationException>(() => operationService.AddPaymentItem(50.55m, additionalData, paymentType, operationService.GetOrderById(order.Id),
				adminCredentials));
		}

		/// <summary>
		/// The second supplier, accepted with the suppliers type, is paired here with the employees
		/// payment type, and the service is expected to reject the combination with
		/// PaymentTypeConfigurationException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_CreditPaymentType_IncompatibleCounteragent()
		{
			// Arrange
			var supplier = operationService.GetUserById(EnvironmentSpecificValues.SecondSupplierId);
			var order = CreateOrder();

			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.EmployeesPaymentTypeId);
			var additionalData = new CreditPaymentItemAdditionalData
			{
				CounteragentUserId = supplier.Id
			};

			// Act, Assert
			Assert.Throws<PaymentTypeConfigurationException>(() => operationService.AddPaymentItem(50.55m, additionalData, paymentType, operationService.GetOrderById(order.Id),
				adminCredentials));
		}

		/// <summary>
		/// The admin user, obtained from the admin credentials, is the counteragent, and the order
		/// holds seven sandwiches. A 50.55 payment of the in-credit type is expected to fail with
		/// PaymentTypeConfigurationException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_CreditPaymentType_NeedAuthorizationByCounteragentCard()
		{
			// Arrange
			var counteragent = operationService.GetUser(adminCredentials);
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var sandwich = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			operationService.AddOrderProductItem(7, sandwich, order, orderGuest, null, adminCredentials);

			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.InCreditPaymentTypeId);
			var additionalData = new CreditPaymentItemAdditionalData
			{
				CounteragentUserId = counteragent.Id
			};

			// Act, Assert
			Assert.Throws<PaymentTypeConfigurationException>(() => operationService.AddPaymentItem(50.55m, additionalData, paymentType, operationService.GetOrderById(order.Id),
				adminCredentials));
		}

		/// <summary>
		/// Runs once for each string from ValidComments; each one, as the write-off reason for this
		/// payment type, must be accepted.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource("ValidComments")]
		public void AddPaymentItem_WithoutProceedsPaymentType(string reasonText)
		{
			// Arrange
			var order = CreateOrder();

			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.ForActorsPaymentTypeId);
			var reason = new WriteoffPaymentItemAdditionalData
			{
				Reason = reasonText
			};

			// Act
			operationService.AddPaymentItem(100.50m, reason, paymentType, order, adminCredentials);

			// Assert nothing
		}

		/// <summary>
		/// For this payment type, passing no additional data at all is a null argument and raises
		/// ArgumentNullException, which differs from the configuration error raised for bad reason
		/// text.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_WithoutProceedsPaymentType_CommentIsNull()
		{
			// Arrange
			var order = CreateOrder();

			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.ForActorsPaymentTypeId);

			// Act, Assert
			Assert.Throws<ArgumentNullException>(() => operationService.AddPaymentItem(100.50m, null, paymentType, order, adminCredentials));
		}

		/// <summary>
		/// Runs once for each string from InvalidComments; each must be rejected with
		/// PaymentTypeConfigurationException rather than an argument exception.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource("InvalidComments")]
		public void AddPaymentItem_WithoutProceedsPaymentType_InvalidComment(string reasonText)
		{
			// Arrange
			var order = CreateOrder();

			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.ForActorsPaymentTypeId);
			var reason = new WriteoffPaymentItemAdditionalData
			{
				Reason = reasonText
			};

			// Act, Assert
			Assert.Throws<PaymentTypeConfigurationException>(() => operationService.AddPaymentItem(100.50m, reason, paymentType,
				order, adminCredentials));
		}

		/// <summary>
		/// Unlike the previous payment type, this one accepts write-off data whose Reason is null,
		/// so whether a reason is required depends on how the payment type is configured.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_CommentIsNotRequired()
		{
			// Arrange
			var order = CreateOrder();

			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.EmployeesFoodPaymentTypeId);
			var reason = new WriteoffPaymentItemAdditionalData
			{
				Reason = null
			};

			// Act
			operationService.AddPaymentItem(100.50m, reason, paymentType, order, adminCredentials);

			// Assert nothing
		}

		/// <summary>
		/// The write-off certificate payment type is refused by AddPaymentItem with
		/// EntityUsingException; AddExternalPaymentItem_DocumentsCirculationPaymentType expects the
		/// same for the external path.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_DocumentsCirculationPaymentType()
		{
			// Arrange
			var order = CreateOrder();

			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.WriteOffCertificatePaymentTypeId);

			// Act, Assert
			Assert.Throws<EntityUsingException>(() => operationService.AddPaymentItem(50m, null, paymentType, order, adminCredentials));
		}

		/// <summary>
		/// The order exists but has no payment item, and the null item must raise
		/// ArgumentNullException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePaymentItem_PaymentItemIsNull()
		{
			// Arrange
			var order = CreateOrder();

			// Act, Assert
			Assert.Throws<ArgumentNullException>(() => operationService.DeletePaymentItem(null, operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePaymentItem_OrderIsNull()
		{
			// Arrange
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			// AddPaymentItem returns the created item, which the later Delete calls need as their
			// first argument.
			var paymentItem = operationService.AddPaymentItem(100m, null, paymentType, order, adminCredentials);

			// Act, Assert
			Assert.Throws<ArgumentNullException>(() => operationService.DeletePaymentItem(paymentItem, null, adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePaymentItem_CredentialsAreNull()
		{
			// Arrange
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentItem = operationService.AddPaymentItem(100m, null, paymentType, order, adminCredentials);

			// Act, Assert
			Assert.Throws<ArgumentNullException>(() => operationService.DeletePaymentItem(paymentItem, operationService.GetOrderById(order.Id), null));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePaymentItem_UserWithoutPermission()
		{
			// Arrange
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentItem = operationService.AddPaymentItem(100m, null, paymentType, order, adminCredentials);

			// Act, Assert
			Assert.Throws<PermissionDeniedException>(() => operationService.DeletePaymentItem(paymentItem, operationService.GetOrderById(order.Id), waiterCredentials));
		}

		/// <summary>
		/// The full round trip of add and then delete with admin rights must complete without an
		/// exception.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePaymentItem()
		{
			// Arrange
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentItem = operationService.AddPaymentItem(100m, null, paymentType, order, adminCredentials);

			// Act
			operationService.DeletePaymentItem(paymentItem, operationService.GetOrderById(order.Id), adminCredentials);

			// Assert nothing
		}

		/// <summary>
		/// A second delete of the same item object must raise EntityNotFoundException, so the first
		/// delete really removes the item.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePaymentItem_PaymentItemIsAlreadyDeleted()
		{
			// Arrange
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentItem = operationService.AddPaymentItem(100m, null, paymentType, order, adminCredentials);
			// The order is read again between the two deletes so that the second call sees the
			// order without the item.
			operationService.DeletePaymentItem(paymentItem, operationService.GetOrderById(order.Id), adminCredentials);

			// Act, Assert
			Assert.Throws<EntityNotFoundException>(() => operationService.DeletePaymentItem(paymentItem, operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Ignore("")] // NOTE 20.06.2016 [RMS-35078] Ошибка еще не исправлена
		[Description("Проверяет ошибку RMS-35078, которая еще не исправлена")]
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePaymentItem_PaymentItemFromOtherOrder()
		{
			// Arrange
			var order = CreateOrder();
			var orderSecond = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentItem = operationService.AddPaymentItem(100m, null, paymentType, order, adminCredentials);

			// Act, Assert
			Assert.Throws<Exception>(() => operationService.DeletePaymentItem(paymentItem, orderSecond, adminCredentials));
		}

		/// <summary>
		/// AddExternalPaymentItem takes the sum, a flag (named isProcessed in the delete tests), a
		/// null argument in every call here, the payment type, the order and the credentials. This
		/// test and the next three check its null, negative-sum and permission guards.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddExternalPaymentItem_PaymentTypeIsNull()
		{
			// Arrange
			var order = CreateOrder();

			// Act, Assert
			Assert.Throws<ArgumentNullException>(() => operationService.AddExternalPaymentItem(100m, false, null, null, order,
				adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddExternalPaymentItem_OrderIsNull()
		{
			// Arrange
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			// Act, Assert
			Assert.Throws<ArgumentNullException>(() => operationService.AddExternalPaymentItem(50, true, null, paymentType, null, adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddExternalPaymentItem_CredentialsAreNull()
		{
			// Arrange
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			// Act, Assert
			Assert.Throws<ArgumentNullException>(() => operationService.AddExternalPaymentItem(50, false, null, paymentType, order, null));
		}

		/// <summary>
		/// -0.1 is expected to fail with ConstraintViolationException, the same exception as the
		/// negative sum in AddPaymentItem.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddExternalPaymentItem_PaymentSumIsNegative()
		{
			// Arrange
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			// Act, Assert
			Assert.Throws<ConstraintViolationException>(() => operationService.AddExternalPaymentItem(-0.1m, false, null, paymentType, order, adminCredentials));
		}

		/// <summary>
		/// Like AddPaymentItem, an external payment by the waiter must raise
		/// PermissionDeniedException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddExternalPaymentIten_UserWithoutPermission()
		{
			// Arrange
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			// Act, Assert
			Assert.Throws<PermissionDeniedException>(() => operationService.AddExternalPaymentItem(50, true, null, paymentType, order, waiterCredentials));
		}

		/// <summary>
		/// Two different payment types on one order are allowed: a processed cash item with a sum
		/// from PaymentSums, then an unprocessed 1.23 item of the Diners type.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource("PaymentSums")]
		public void AddExternalPaymentItem(decimal paymentSum)
		{
			// Arrange
			var order = CreateOrder();
			var paymentTypeFirst = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentTypeSecond = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

			// Act
			operationService.AddExternalPaymentItem(paymentSum, true, null, paymentTypeFirst, order, adminCredentials);
			// The order is read again so that the second item is added to an order that already
			// holds the first.
			operationService.AddExternalPaymentItem(1.23m, false, null, paymentTypeSecond, operationService.GetOrderById(order.Id), adminCredentials);

			// Assert nothing
		}

		/// <summary>
		/// The duplicate rule also holds for external items. The first cash item is unprocessed and
		/// the second is processed, and the second is still expected to fail, so the processed flag
		/// does not exempt it.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddExternalPaymentItem_TwoEqualTypes()
		{
			// Arrange
			var order = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			operationService.AddExternalPaymentItem(100, false, null, paymentType, order, adminCredentials);

			// Act, Assert
			Assert.Throws<ConstraintViolationException>(() => operationService.AddExternalPaymentItem(100, true, null, paymentType, operationService.GetOrderById(order.Id),
				adminCredentials));
		}

		/// <summary>
		/// The write-off certificate payment type is refused by the external path too.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddExternalPaymentItem_DocumentsCirculationPaymentType()
		{
			// Arrange
			var order = CreateOrder();

			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.WriteOffCertificatePaymentTypeId);

			// Act, Assert
			Assert.Throws<EntityUsingException>(() => operationService.AddExternalPaymentItem(123.45m, true, null, paymentType, order, adminCredentials));
		}

		[Ignore("")] // NOTE 17.06.2016 [RMS-35041] Тест нерабочий, ошибка еще не исправлена
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddExternalPaymentItem_OrderIsPaid()
		{
			// Arrange
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(1, sausage, order, orderGuest, null, adminCredentials);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			operationService.AddExternalPaymentItem(100m, true, null, paymentType, operationService.GetOrderById(order.Id),
				adminCredentials);
			operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id));

			// Act, Assert
			Assert.Throws<ConstraintViolationException>(() => operationService.AddExternalPaymentItem(100m, true, null, paymentType,
				operationService.GetOrderById(order.Id), adminCredentials));
		}

		[Ignore("")]
		[Test]
		[Category("EnvironmentSpecific")]
		public void PayOrder_PaymentItemIsProcessed()
		{
			// Arrange
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(1, sausage, order, orderGuest, null, adminCredentials);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			var paymentItem = operationService.AddExternalPaymentItem(100m, true, null, paymentType,
				operationService.GetOrderById(order.Id), adminCredentials);

			// Act
			operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id));

			// Assert
			Assert.AreEqual(operationService.GetOrderById(order.Id).ProcessedPaymentsSum, paymentItem.Sum);
			Assert.AreEqual(operationService.GetOrderById(order.Id).Status, OrderStatus.Closed);
		}

		[Ignore("")] // NOTE 17.06.2016 [RMS-35126] Ошибка исправлена, но проверку нужно доделать
		[Test]
		[Category("EnvironmentSpecific")]
		public void PayOrder_SeveralPaymentItems()
		{
			// Arrange
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(1, sausage, order, orderGuest, null, adminCredentials);
			var paymentTypeFirst = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			var paymentTypeSecond = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentTypeThird = operationService.GetPaymentTypeById(EnvironmentSpecificValues.MaestroPaymentTypeId);

			// Act
			operationService.AddExternalPaymentItem(25m, true, null, paymentTypeFirst, operationService.GetOrderById(order.Id),
				adminCredentials);
			operationService.AddExternalPaymentItem(50m, true, null, paymentTypeSecond,
				operationService.GetOrderById(order.Id), adminCredentials);
			operationService.AddExternalPaymentItem(25m, true, null, paymentTypeThird, operationService.GetOrderById(order.Id),
				adminCredentials);
			operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id));

			// Assert nothing
		}

		/// <summary>
		/// One sausage and a single processed 100 Diners external item; PayOrder on this order is
		/// expected to fail with PaymentActionFailedException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void PayOrder_OrderIsPaid()
		{
			// Arrange
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(1, sausage, order, orderGuest, null, adminCredentials);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			operationService.AddExternalPaymentItem(100m, true, null, paymentType, operationService.GetOrderById(order.Id),
				adminCredentials);

			// Act, Assert
			Assert.Throws<PaymentActionFailedException>(() => operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id)));
		}

		/// <summary>
		/// The only external item is left unprocessed (flag false), and PayOrder is expected to
		/// fail with PaymentActionFailedException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void PayOrder_PaymentItemIsNotProcessed()
		{
			// Arrange
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(1, sausage, order, orderGuest, null, adminCredentials);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			operationService.AddExternalPaymentItem(100m, false, null, paymentType,
				operationService.GetOrderById(order.Id), adminCredentials);

			// Act, Assert
			Assert.Throws<PaymentActionFailedException>(() => operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id)));
		}

		/// <summary>
		/// A processed 100 cash item against one sandwich; PayOrder must throw
		/// PaymentActionFailedException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void PayOrder_PaymentSumIsLargerThanOrderSum()
		{
			// Arrange
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var sandwich = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			operationService.AddOrderProductItem(1, sandwich, order, orderGuest, null, adminCredentials);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			operationService.AddExternalPaymentItem(100m, true, null, paymentType, operationService.GetOrderById(order.Id),
				adminCredentials);

			// Act, Assert
			Assert.Throws<PaymentActionFailedException>(() => operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id)));
		}

		/// <summary>
		/// Only 50 is covered by a processed item for a one-sandwich order, and PayOrder is
		/// expected to fail.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void PayOrder_PaymentSumIsLessThanOrderSum()
		{
			// Arrange
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var sandwich = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			operationService.AddOrderProductItem(1, sandwich, order, orderGuest, null, adminCredentials);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			operationService.AddExternalPaymentItem(50, true, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);

			// Act, Assert
			Assert.Throws<PaymentActionFailedException>(() => operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id)));
		}

		/// <summary>
		/// A time-billed service item is added to the order next to the sandwich, with a processed
		/// 70 Diners item, and PayOrder is expected to fail with PaymentActionFailedException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void PayOrder_OrderWithTimePayService()
		{
			// Arrange
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var sandwich = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var timePayService = operationService.GetProductById(EnvironmentSpecificValues.TimePayServiceId);
			operationService.AddOrderProductItem(1, sandwich, order, orderGuest, null, adminCredentials);
			// The service item is added to the order read again by id, so it lands on the order
			// that already holds the sandwich.
			operationService.AddOrderServiceItem(timePayService, operationService.GetOrderById(order.Id), orderGuest, adminCredentials);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			operationService.AddExternalPaymentItem(70, true, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);

			// Act, Assert
			Assert.Throws<PaymentActionFailedException>(() => operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id)));
		}

		/// <summary>
		/// The waiter's call is expected to fail with PaymentActionFailedException, not
		/// PermissionDeniedException, so PayOrder reports the refusal through its own exception
		/// type.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void PayOrder_UserWithoutPermission()
		{
			// Arrange
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var sandwich = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			operationService.AddOrderProductItem(1, sandwich, order, orderGuest, null, adminCredentials);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			operationService.AddExternalPaymentItem(70m, true, null, paymentType, operationService.GetOrderById(order.Id),
				adminCredentials);

			// Act, Assert
			Assert.Throws<PaymentActionFailedException>(() => operationService.PayOrder(waiterCredentials, operationService.GetOrderById(order.Id)));
		}

		/// <summary>
		/// The order is turned into a banquet for a newly created client before a sandwich and a
		/// processed 70 cash item are added, and PayOrder is then expected to fail.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void PayOrder_OrderIsBanquet()
		{
			// Arrange
			var order = CreateOrder();
			// The estimated guest count is raised to two before any products are added, and the
			// first guest of the reloaded order receives the sandwich.
			operationService.ChangeEstimatedOrderGuestsCount(2, order, adminCredentials);
			var orderGuest = operationService.GetOrderById(order.Id).Guests.First();

			var sandwich = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			var clientPhoneDto = new Brarovo.Front.Api.Data.Brd.PhoneDto
			{
				PhoneValue = "+79991112233",
				IsMain = true
			};

			var clientPhoneDtoAdditional = new Brarovo.Front.Api.Data.Brd.PhoneDto
			{
				PhoneValue = "+79991114455",
				IsMain = false
			};

			// CreateClient in an edit session returns a stub; SubmitChanges(...).Get(clientStub)
			// maps it to the stored client that CreateBanquet needs.
			var editSession = operationService.CreateEditSession();
			var clientStub = editSession.CreateClient(Guid.NewGuid(), "Jonathan", new List<Brarovo.Front.Api.Data.Brd.PhoneDto>
			{
				clientPhoneDto,
				clientPhoneDtoAdditional
			}, null, DateTime.Now);
			var client = operationService.SubmitChanges(adminCredentials, editSession).Get(clientStub);

			// The banquet is set three hours after the current local time, so it always lies in
			// the future when the test runs.
			operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(3), client, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.AddOrderProductItem(1, sandwich, operationService.GetOrderById(order.Id), orderGuest, null, adminCredentials);
			operationService.AddExternalPaymentItem(70, true, null, paymentType, operationService.GetOrderById(order.Id), adminCredentials);

			// Act, Assert
			Assert.Throws<PaymentActionFailedException>(() => operationService.PayOrder(adminCredentials, operationService.GetOrderById(order.Id)));
		}

		/// <summary>
		/// An item created through AddExternalPaymentItem cannot be removed with the ordinary
		/// DeletePaymentItem; it is expected to raise ConstraintViolationException, and
		/// DeleteExternalPaymentItem must be used instead.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePaymentItem_PaymentItemIsExternal()
		{
			// Arrange
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(1, sausage, order, orderGuest, null, adminCredentials);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentItem = operationService.AddExternalPaymentItem(100m, true, null, paymentType,
				operationService.GetOrderById(order.Id), adminCredentials);

			// Act, Assert
			Assert.Throws<ConstraintViolationException>(() => operationService.DeletePaymentItem(paymentItem, operationService.GetOrderById(order.Id), adminCredentials));
		}

		/// <summary>
		/// Runs twice, once with a processed item and once with an unprocessed one, and in both
		/// cases ProcessedPaymentsSum must be 0 after deletion.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteExternalPaymentItem([Values(true, false)] bool isProcessed)
		{
			// Arrange
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(1, sausage, order, orderGuest, null, adminCredentials);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentItem = operationService.AddExternalPaymentItem(100m, isProcessed, null, paymentType,
				operationService.GetOrderById(order.Id), adminCredentials);

			// Act
			operationService.DeleteExternalPaymentItem(paymentItem, operationService.GetOrderById(order.Id), adminCredentials);

			// Assert
			Assert.AreEqual(operationService.GetOrderById(order.Id).ProcessedPaymentsSum, 0m);
		}

		/// <summary>
		/// Runs for both values of the processed flag, and in both cases the waiter's delete is
		/// expected to raise PermissionDeniedException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteExternalPaymentItem_UserWithoutPermission([Values(true, false)] bool isProcessed)
		{
			// Arrange
			var order = CreateOrder();
			var orderGuest = order.Guests.Single();

			var sausage = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			operationService.AddOrderProductItem(1, sausage, order, orderGuest, null, adminCredentials);
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentItem = operationService.AddExternalPaymentItem(100m, isProcessed, null, paymentType,
				operationService.GetOrderById(order.Id), adminCredentials);

			// Act, Assert
			Assert.Throws<PermissionDeniedException>(() => operationService.DeleteExternalPaymentItem(paymentItem, operationService.GetOrderById(order.Id), waiterCredentials));
		}

		[Ignore("")] // NOTE 17.06.2016 [RMS-35078] Ошибка еще не исправлена
		[Description("Проверяет ошибку RMS-35078, которая еще не исправлена")]
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteExternalPaymentItem_OrderWithoutPaymentItem()
		{
			// Arrange
			var order = CreateOrder();
			var orderSecond = CreateOrder();
			var paymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentItem = operationService.AddExternalPaymentItem(100m, false, null,
				paymentType, order, adminCredentials);

			// Act
			operationService.DeleteExternalPaymentItem(paymentItem, orderSecond, adminCredentials);

			// Assert nothing
		}

		/// <summary>
		/// Builds a new order on a random table taken from all restaurant sections whose Name is
		/// "Бар", adds one guest and submits with the admin credentials. At least one such table
		/// must exist in the environment. Because exactly one guest is added, callers can use
		/// Guests.Single().
		/// </summary>
		private IOrder CreateOrder()
		{
			var table = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));

			var editSession = operationService.CreateEditSession();
			var order = editSession.CreateOrder(table);
			editSession.AddOrderGuest(null, order);
			// The order created in the session is a stub; Get maps it to the stored order returned
			// by the submit, which the tests then use.
			return operationService.SubmitChanges(adminCredentials, editSession).Get(order);
		}

		/// <summary>
		/// Used through TestCaseSource by name, so renaming it breaks the two tests that reference
		/// it; 0 covers the lower bound and 123.45 covers a sum with fractional digits.
		/// </summary>
		private static readonly decimal[] PaymentSums = {
			0m,
			100m,
			123.45m
		};

		/// <summary>
		/// Reason texts the service must accept: a single character, leading or trailing spaces,
		/// and a random Latin-1 string of exactly 255 characters, which is the longest length
		/// tested as valid.
		/// </summary>
		private static IEnumerable<string> ValidComments()
		{
			yield return ".";
			yield return "TestComment";
			yield return "     Comment";
			yield return "Comment     ";
			yield return Brarovo.Framework.Testing.Rand.GetRandomStringLatin1(255);
		}

		/// <summary>
		/// Reason texts the service must reject: 256 characters, one more than the longest valid
		/// length, a single space and the empty string, so whitespace-only text counts as no
		/// reason.
		/// </summary>
		private static IEnumerable<string> InvalidComments()
		{
			yield return Brarovo.Framework.Testing.Rand.GetRandomStringLatin1(256);
			yield return " ";
			yield return string.Empty;
		}
	}
}
