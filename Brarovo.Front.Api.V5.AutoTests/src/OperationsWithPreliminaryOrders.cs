/*
 * Automated tests that create, read, change and delete preliminary orders through
 * IOperationService, fetched once per test in SetUp. Most tests build a one-item product list from
 * EnvironmentSpecificValues ids, so they need a database holding those products. They then check
 * either that a call throws a given exception type or that it completes. Some re-read a stored
 * order by Id to compare it with what creation returned. The static sources at the end supply the
 * order numbers and names for the parameterized cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.V5.Data.PreliminaryOrders;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.DataTransferObjects;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
	/// <summary>
	/// Тестирует работу класса <see cref = "Brarovo.Front.Api.V5.IOperationService" />
	/// </summary>
	[TestFixture]
	public sealed class OperationsWithPreliminaryOrders : TestFixtureBase
	{
		/// <summary>
		/// Filled in SetUp from ServiceProvider.Instance; every test calls the service only through
		/// this field.
		/// </summary>
		private IOperationService operationService;

		protected override void SetUp()
		{
			this.operationService = ServiceProvider.Instance.GetService<IOperationService>();
		}

		#region CreatePreliminaryOrder

		/// <summary>
		/// Обработка создания пустого предзаказа
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CreateEmptyPreliminaryOrder()
		{
			// Number and name here are values other tests accept, so the null product list alone
			// is what must raise ArgumentNullException.
			Assert.Throws<ArgumentNullException>(
				() => this.operationService.CreatePreliminaryOrder("1", "Name", null));
		}

		/// <summary>
		/// Обработка создания предзаказа
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CreatePreliminaryOrder()
		{
			// The product is looked up by an id that depends on the test database, which is why
			// these tests carry the EnvironmentSpecific category.
			IProduct item = this.operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			// Modifiers is set to an empty list, not left null, so a list with no modifiers
			// reaches the service.
			var orderProductItem = new PreliminaryOrderItemProduct
			                       	{
			                       		Dish = item,
			                       		Amount = 1M,
			                       		Modifiers = new List<PreliminaryOrderItemModifier>(),
			                       	};

			var products = new List<PreliminaryOrderItemProduct> { orderProductItem };
			// The returned order is kept so its Id can be used to read the stored copy back.
			IPreliminaryOrder createdPreliminaryOrder = this.operationService.CreatePreliminaryOrder("852", "OrderName", products);

			IPreliminaryOrder requestPreliminaryOrder = this.operationService.GetPreliminaryOrderById(createdPreliminaryOrder.Id);

			// Comparing the returned order with a fresh read checks that number, origin name and
			// dish were stored, not just echoed back.
			Assert.AreEqual(requestPreliminaryOrder.Number, createdPreliminaryOrder.Number);
			Assert.AreEqual(requestPreliminaryOrder.OriginName, createdPreliminaryOrder.OriginName);
			// The list holds one product, so Last() on each side picks that single item.
			Assert.AreEqual(requestPreliminaryOrder.Products.Last().Dish.Name, createdPreliminaryOrder.Products.Last().Dish.Name);

			// Both results are discarded; the test only needs these lookups, one with an empty
			// Guid and one with a real id, to return without throwing.
			this.operationService.TryGetPreliminaryOrderById(Guid.Empty);
			this.operationService.TryGetPreliminaryOrderById(createdPreliminaryOrder.Id);
		}

		/// <summary>
		/// Обработка создания предзаказа с некорректным номером
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CreatePreliminaryOrder_InvalidNumber()
		{
			IProduct item = this.operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderProductItem = new PreliminaryOrderItemProduct
			                       	{
			                       		Dish = item,
			                       		Amount = 1M,
			                       		Modifiers = new List<PreliminaryOrderItemModifier>(),
			                       	};

			var products = new List<PreliminaryOrderItemProduct> { orderProductItem };
			// 51 Latin characters is one past the 50-character number that ValidNumbers accepts.
			string number = Rand.GetRandomStringLatin1(51);

			// A too-long number is expected to fail as ConstraintViolationException, not as an
			// argument exception.
			Assert.Throws<ConstraintViolationException>(
				() => this.operationService.CreatePreliminaryOrder(number, "Name", products));
		}

		/// <summary>
		/// Обработка создания предзаказа с корректным номером
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource("ValidNumbers")]
		public void CreatePreliminaryOrder_ValidNumber(string number)
		{
			IProduct item = this.operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderProductItem = new PreliminaryOrderItemProduct
			{
				Dish = item,
				Amount = 1M,
				Modifiers = new List<PreliminaryOrderItemModifier>(),
			};

			var products = new List<PreliminaryOrderItemProduct> { orderProductItem };

			// No assertion follows; each case passes if creation does not throw.
			this.operationService.CreatePreliminaryOrder(number, "Name", products);
		}

		/// <summary>
		/// Обработка создания предзаказа с некорректным именем
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource("InvalidNames")]
		public void CreatePreliminaryOrder_InvalidName(string name)
		{
			IProduct item = this.operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderProductItem = new PreliminaryOrderItemProduct
			                       	{
			                       		Dish = item,
			                       		Amount = 1M,
			                       		Modifiers = new List<PreliminaryOrderItemModifier>(),
			                       	};

			var products = new List<PreliminaryOrderItemProduct> { orderProductItem };

			// Bad names are expected to raise ConstraintViolationException, the same type as an
			// over-long number.
			Assert.Throws<ConstraintViolationException>(
				() => this.operationService.CreatePreliminaryOrder("1", name, products));
		}

		/// <summary>
		/// Обработка создания предзаказа с корректным именем
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource("ValidNames")]
		public void CreatePreliminaryOrder_ValidName(string name)
		{
			IProduct item = this.operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderProductItem = new PreliminaryOrderItemProduct
			{
				Dish = item,
				Amount = 1M,
				Modifiers = new List<PreliminaryOrderItemModifier>(),
			};

			var products = new List<PreliminaryOrderItemProduct> { orderProductItem };
			// Passes as long as creation with the given name does not throw.
			this.operationService.CreatePreliminaryOrder("1", name, products);
		}

		/// <summary>
		/// Обработка удаления предзаказа
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePreliminaryOrder()
		{
			IProduct item = this.operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderProductItem = new PreliminaryOrderItemProduct
			{
				Dish = item,
				Amount = 1M,
				Modifiers = new List<PreliminaryOrderItemModifier>(),
			};

			var products = new List<PreliminaryOrderItemProduct> { orderProductItem };
			// Creation goes first because DeletePreliminaryOrder takes an existing order object,
			// not an id.
			IPreliminaryOrder preliminaryOrder = this.operationService.CreatePreliminaryOrder("1", "Name", products);

			// Nothing is read back afterwards; the test only checks that deletion does not throw.
			this.operationService.DeletePreliminaryOrder(preliminaryOrder);
		}

		/// <summary>
		/// Обработка удаления позиций предзаказа
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePreliminaryOrderDishes()
		{
			IProduct item = this.operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			var orderProductItem = new PreliminaryOrderItemProduct
			{
				Dish = item,
				Amount = 1M,
				Modifiers = new List<PreliminaryOrderItemModifier>(),
			};

			var products = new List<PreliminaryOrderItemProduct> { orderProductItem };
			IPreliminaryOrder preliminaryOrder = this.operationService.CreatePreliminaryOrder("1", "Name", products);

			// Changing an existing order with a null product list must raise
			// ArgumentNullException, just as creation does with null products.
			Assert.Throws<ArgumentNullException>(
				() => this.operationService.ChangePreliminaryOrder(preliminaryOrder, "1", "Name", null));
		}

		#endregion

		#region ChangePreliminaryOrder

		/// <summary>
		/// Обработка изменения предзаказа
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void PreliminaryOrderEdit()
		{
			IProduct firstProductModel = this.operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			IProduct secondProductModel = this.operationService.GetProductById(EnvironmentSpecificValues.HamburgerId);

			var orderFirstProductItem = new PreliminaryOrderItemProduct
			                            	{
			                            		Dish = firstProductModel,
			                            		Amount = 1M,
			                            		Modifiers = new List<PreliminaryOrderItemModifier>(),
			                            	};

			var products = new List<PreliminaryOrderItemProduct>
			               	{
			               		orderFirstProductItem,
			               	};

			// Created with one sausage item, number "1" and name "Name".
			IPreliminaryOrder preliminaryOrder = this.operationService.CreatePreliminaryOrder("1", "Name", products);

			var orderSecondProductItem = new PreliminaryOrderItemProduct
			                             	{
			                             		Dish = secondProductModel,
			                             		Amount = 1M,
			                             		Modifiers = new List<PreliminaryOrderItemModifier>(),
			                             	};

			// The original item object is reused beside the new one, so the change sends the
			// existing sausage plus a hamburger and also changes number and name.
			var productsWithTwoItems = new List<PreliminaryOrderItemProduct> { orderFirstProductItem, orderSecondProductItem };
			this.operationService.ChangePreliminaryOrder(preliminaryOrder, "2", "Name2", productsWithTwoItems);
		}

		/// <summary>
		/// Обработка изменения Модификатора в предзаказе
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void PreliminaryOrderEditModifier()
		{
			IProduct cheeseBurgerProductModel = this.operationService.GetProductById(EnvironmentSpecificValues.CheeseburgerId);
			IProduct mayonnaiseModifierProductModel = this.operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

			// Marked as a child modifier so it is attached under the cheeseburger in the item's
			// Modifiers list.
			var mayonnaiseModifierOrderItem = new PreliminaryOrderItemModifier
			                                  {
			                                  	Dish = mayonnaiseModifierProductModel,
			                                  	Amount = 1,
			                                  	IsChildModifier = true,
			                                  };

			var cheeseburgerWithMayonnaiseOrderItem = new PreliminaryOrderItemProduct
			                                          {
			                                          	Dish = cheeseBurgerProductModel,
			                                          	Amount = 1M,
			                                          	Modifiers = new List<PreliminaryOrderItemModifier>
			                                          	            	{
			                                          	            		mayonnaiseModifierOrderItem,
			                                          	            	}
			                                          };

			var products = new List<PreliminaryOrderItemProduct> { cheeseburgerWithMayonnaiseOrderItem };

			IPreliminaryOrder preliminaryOrder = this.operationService.CreatePreliminaryOrder("1", "Name", products);

			IProduct ketchupModifierProductModel = this.operationService.GetProductById(EnvironmentSpecificValues.KetchupId);

			var ketchupModifierOrderItem = new PreliminaryOrderItemModifier
											{
												Dish = ketchupModifierProductModel,
												Amount = 1,
												IsChildModifier = true,
											};

			var cheeseburgerWithKetchupOrderItem = new PreliminaryOrderItemProduct
													{
														Dish = cheeseBurgerProductModel,
														Amount = 1M,
														Modifiers = new List<PreliminaryOrderItemModifier>
																	{
																		ketchupModifierOrderItem,
																	}
													};

			var productsWithCheeseburgerWithKetchup = new List<PreliminaryOrderItemProduct> { cheeseburgerWithKetchupOrderItem };
			// Number and name stay the same; only the product list is replaced, swapping the
			// mayonnaise modifier for ketchup.
			this.operationService.ChangePreliminaryOrder(preliminaryOrder, "1", "Name", productsWithCheeseburgerWithKetchup);

			IPreliminaryOrder requestPreliminaryOrder = this.operationService.GetPreliminaryOrderById(preliminaryOrder.Id);

			// The new list has one product with one modifier, so Last().Modifiers.Last() is that
			// modifier; ketchup there shows the stored order took the new list.
			Assert.AreEqual(
				ketchupModifierProductModel.Name,
				requestPreliminaryOrder.Products.Last().Modifiers.Last().Dish.Name);
		}

		#endregion

		/// <summary>
		/// Numbers that creation must accept, read by CreatePreliminaryOrder_ValidNumber through
		/// TestCaseSource.
		/// </summary>
		private static IEnumerable<string> ValidNumbers()
		{
			/* RMS-46988: max length = 50, min length = 0 */
			yield return "*";
			yield return "Number";
			// Leading and trailing spaces are covered separately to show padding is not rejected.
			yield return "    Number";
			yield return "Number     ";
			// Empty and null numbers are both valid, unlike names, where an empty string is
			// rejected.
			yield return "";
			yield return null;
			// A number made of one space is also accepted, while a one-space name is in
			// InvalidNames.
			yield return " ";
			// 50 characters is the longest accepted number; one more character is the failing case
			// in CreatePreliminaryOrder_InvalidNumber.
			yield return Rand.GetRandomStringLatin1(50);
		}

		/// <summary>
		/// Names that creation must reject with ConstraintViolationException: empty, one space, and
		/// 21 characters.
		/// </summary>
		private static IEnumerable<string> InvalidNames()
		{
			/* RMS-46988: max length = 20, min length = 1 */
			yield return "";
			yield return " ";
			// 21 characters is one past the 20-character name accepted in ValidNames.
			yield return Rand.GetRandomStringLatin1(21);
		}

		/// <summary>
		/// Names that creation must accept, read by CreatePreliminaryOrder_ValidName through
		/// TestCaseSource.
		/// </summary>
		private static IEnumerable<string> ValidNames()
		{
			/* RMS-46988: max length = 20, min length = 1 */
			yield return "*";
			yield return "Number";
			yield return "    Number";
			yield return "Number     ";
			// Null is accepted as a name even though an empty string and a single space are
			// rejected by InvalidNames.
			yield return null;
			// 20 characters is the longest accepted name.
			yield return Rand.GetRandomStringLatin1(20);
		}
	}
}
