/*
 * Integration tests that build compound order items (a compound product at a chosen size with
 * primary and secondary components and modifiers) in one edit session and submit them through the
 * operation service. Each test creates an order and looks up a product, its template's scale size
 * and modifiers by name, then queues additions on an edit session. It then submits the session
 * with admin credentials and checks either the submitted entities or the exception thrown. SetUp
 * runs before each test and supplies the service and credentials, while the order field is
 * reassigned by every test.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Api.V5.Exceptions;

namespace Brarovo.Front.Api.V5.AutoTests.Operations {
	[TestFixture]
	public sealed partial class OperationsWithCompoundItems : Framework.Testing.TestFixtureBase {
		private static readonly decimal[] CorrectProductAmounts = {.510m, .612m};
		private static readonly decimal[] WrongProductAmounts = {.210m, .612m};
		private static readonly string[] CompoundOrderItemSizes = {"Средняя", "Большая"};
		private static readonly OrderItemCourse[] Courses = {OrderItemCourse.First, OrderItemCourse.Second};

		/// <summary>
		/// Resolved from the shared service provider in SetUp and used by every test for lookups,
		/// prices, edit sessions and submission.
		/// </summary>
		private IOperationService operationService;
		/// <summary>
		/// Credentials from a PIN login, passed to every SubmitChanges call so the submission runs
		/// as that user.
		/// </summary>
		private ICredentials adminCredentials;
		/// <summary>
		/// Holds the order of the currently running test; each test overwrites it with a fresh
		/// CreateOrder result before use.
		/// </summary>
		private IOrder order;

		/// <summary>
		/// Runs before each test, so every test gets a freshly resolved service and a new
		/// authentication rather than state left by an earlier test.
		/// </summary>
		protected override void SetUp() {
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
			adminCredentials = operationService.AuthenticateByPin("777");
		}

		/// <summary>
		/// The EnvironmentSpecific category marks tests that depend on product ids and catalogue
		/// names existing in the target environment; each Single lookup below throws if a name
		/// matches zero or several entries.
		/// </summary>
		[Test] [Category("EnvironmentSpecific")]
		public void AddCompoundOrderItem() {
			order = CreateOrder();
			// Single requires the newly created order to have exactly one guest, who then owns the
			// compound item.
			var guest = order.Guests.Single();
			var compoundProduct = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundItemTemplate = compoundProduct.Template;
			var productSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

			// Group modifiers come from the template of the compound product, not from the product
			// itself, and each is picked by its group name.
			var testItemGroupModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
			var testItemChildModifier = testItemGroupModifier.Items.Single(m => m.Product.Name == "Тонкое");
			var cheeseGroupModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
			var cheeseChildModifier = cheeseGroupModifier.Items.Single(m => m.Product.Name == "Стандартный сыр");

			// The expected cost is read from the same pricing call the service exposes, dated
			// today, so the assertion follows whatever price list is active rather than a fixed
			// number.
			var compoundItemPrice = operationService.GetPrice(compoundProduct, productSize, null, DateTime.Today);

			var editSession = operationService.CreateEditSession();
			// The compound item carries the guest, size and course, and it is the parent that
			// components and modifiers attach to, so it must be added first.
			var newCompoundItem = editSession.AddOrderCompoundItem(compoundProduct, order, guest, productSize, OrderItemCourse.First);
			var compoundItemPrimaryComponent = editSession.AddPrimaryComponent(compoundProduct, order, newCompoundItem);
			editSession.AddOrderModifierItem(1, testItemChildModifier.Product, testItemGroupModifier.ProductGroup, order, newCompoundItem);
			editSession.AddOrderModifierItem(1, cheeseChildModifier.Product, cheeseGroupModifier.ProductGroup, order, newCompoundItem);
			// Nothing is persisted until this call; the returned set maps each session entity to
			// its submitted form through Get.
			var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);

			Assert.AreEqual(guest, submittedEntities.Get(newCompoundItem).Guest);
			Assert.AreEqual(compoundProduct, submittedEntities.Get(compoundItemPrimaryComponent).Product);
			// Only the primary component's cost is checked; the modifiers added above are not part
			// of this price assertion.
			Assert.AreEqual(compoundItemPrice, submittedEntities.Get(compoundItemPrimaryComponent).Cost);
		}

		[Test] [Category("EnvironmentSpecific")]
		public void AddCompoundOrderItemWithTwoComponents() {
			order = CreateOrder();
			var guest = order.Guests.Single();
			var compoundProduct = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundProduct2 = operationService.GetProductById(EnvironmentSpecificValues.MeatPizzaId);
			var compoundItemTemplate = compoundProduct.Template;
			var productSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Большая");

			var testItemGroupModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
			var testItemChildModifier = testItemGroupModifier.Items.Single(m => m.Product.Name == "Тонкое");
			var cheeseGroupModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
			var cheeseChildModifier = cheeseGroupModifier.Items.Single(m => m.Product.Name == "Стандартный сыр");
			// Splittable modifiers are fetched through a separate service call from common ones;
			// this one is later attached to the secondary component rather than to the whole item.
			var splittableModifier = operationService.GetSplittableGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Модификаторы");
			var splittableChildModifier = splittableModifier.Items.Single(m => m.Product.Name == "Мод. Майонез");
			var simpleModifier = operationService.GetCommonSimpleModifiersByCompoundItemTemplate(compoundItemTemplate)
				.Single(m => m.Product.Name == "модификатор из бара");
			var splittableSimpleModifier = operationService.GetSplittableSimpleModifiersByCompoundItemTemplate(compoundItemTemplate)
				.Single(m => m.Product.Name == "Бумажная салфетка");

			var compoundItemPrice = operationService.GetPrice(compoundProduct, productSize, null, DateTime.Today);
			var compoundItemPrice2 = operationService.GetPrice(compoundProduct2, productSize, null, DateTime.Today);
			var splittableModifierItemPrice = operationService.GetPrice(splittableChildModifier.Product, productSize, null, DateTime.Today);
			var simpleModifierItemPrice = operationService.GetPrice(simpleModifier.Product, productSize, null, DateTime.Today);
			var splittableSimpleModifierItemPrice = operationService.GetPrice(splittableSimpleModifier.Product, productSize, null, DateTime.Today);
			// The expected total is half of each component price, plus half the splittable
			// modifier, plus half and twice the simple modifier, plus three times the splittable
			// simple modifier. For example, component prices 10 and 14, splittable 2, simple 1 and
			// splittable simple 0.5 give 5 + 7 + 1 + 0.5 + 2 + 1.5 = 17.
			var itemsPriceCorrectSum = compoundItemPrice / 2 + compoundItemPrice2 / 2 +
			                           splittableModifierItemPrice / 2 + simpleModifierItemPrice / 2 +
			                           simpleModifierItemPrice * 2 + splittableSimpleModifierItemPrice * 3;

			var editSession = operationService.CreateEditSession();
			var newCompoundItem = editSession.AddOrderCompoundItem(compoundProduct, order, guest, productSize, OrderItemCourse.First);
			var compoundItemPrimaryComponent = editSession.AddPrimaryComponent(compoundProduct, order, newCompoundItem);
			var compoundItemSecondaryComponent = editSession.AddSecondaryComponent(compoundProduct2, order, newCompoundItem);
			var orderItemModifier1 = editSession.AddOrderModifierItem(1, testItemChildModifier.Product, testItemGroupModifier.ProductGroup, order, newCompoundItem);
			var orderItemModifier2 = editSession.AddOrderModifierItem(1, cheeseChildModifier.Product, cheeseGroupModifier.ProductGroup, order, newCompoundItem);
			var orderItemModifier3 = editSession.AddOrderModifierItem(1, splittableChildModifier.Product, splittableModifier.ProductGroup, order, compoundItemSecondaryComponent);
			// Simple modifiers are added with a null product group and at the modifier's
			// MaximumAmount, unlike the group modifiers above, which pass their group and an
			// amount of 1.
			var orderItemSimple1 = editSession.AddOrderModifierItem(simpleModifier.MaximumAmount, simpleModifier.Product, null, order, newCompoundItem);
			var orderItemSimple2 = editSession.AddOrderModifierItem(splittableSimpleModifier.MaximumAmount, splittableSimpleModifier.Product, null, order, compoundItemPrimaryComponent);
			var submittedEntities = operationService.SubmitChanges(adminCredentials, editSession);

			Assert.AreEqual(guest, submittedEntities.Get(newCompoundItem).Guest);
			Assert.AreEqual(compoundProduct, submittedEntities.Get(compoundItemPrimaryComponent).Product);
			Assert.AreEqual(compoundProduct2, submittedEntities.Get(compoundItemSecondaryComponent).Product);
			// The sum of the seven submitted costs is compared, so an individual part may be
			// priced differently as long as the total matches the formula.
			Assert.AreEqual(itemsPriceCorrectSum, 
				submittedEntities.Get(compoundItemPrimaryComponent).Cost
				+ submittedEntities.Get(compoundItemSecondaryComponent).Cost
				+ submittedEntities.Get(orderItemModifier1).Cost
				+ submittedEntities.Get(orderItemModifier2).Cost
				+ submittedEntities.Get(orderItemModifier3).Cost
				+ submittedEntities.Get(orderItemSimple1).Cost
				+ submittedEntities.Get(orderItemSimple2).Cost
			);
		}

		[Test] [Category("EnvironmentSpecific")]
		public void AddCompoundOrderItemWithoutComponents() {
			order = CreateOrder();
			var guest = order.Guests.Single();
			var compoundProduct = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundItemTemplate = compoundProduct.Template;
			var productSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

			var editSession = operationService.CreateEditSession();
			// The return value is not needed, since the session alone is submitted and is expected
			// to fail.
			editSession.AddOrderCompoundItem(compoundProduct, order, guest, productSize, OrderItemCourse.First);

			Assert.Throws<ConstraintViolationException>(()=>operationService.SubmitChanges(adminCredentials, editSession));
		}

		[Test] [Category("EnvironmentSpecific")]
		public void AddCompoundOrderItemWithoutPrimaryComponent() {
			order = CreateOrder();
			var guest = order.Guests.Single();
			var compoundProduct = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundItemTemplate = compoundProduct.Template;
			var productSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

			var editSession = operationService.CreateEditSession();
			var newCompoundItem = editSession.AddOrderCompoundItem(compoundProduct, order, guest, productSize, OrderItemCourse.First);
			editSession.AddSecondaryComponent(compoundProduct, order, newCompoundItem);

			Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}

		[Test] [Category("EnvironmentSpecific")]
		public void AddCompoundOrderItemPrimaryComponentTwice() {
			order = CreateOrder();
			var guest = order.Guests.Single();
			var compoundProduct = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundItemTemplate = compoundProduct.Template;
			var productSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

			var editSession = operationService.CreateEditSession();
			var newCompoundItem = editSession.AddOrderCompoundItem(compoundProduct, order, guest, productSize, OrderItemCourse.First);
			editSession.AddPrimaryComponent(compoundProduct, order, newCompoundItem);
			// The second call is accepted by the edit session; the duplicate only surfaces as a
			// constraint violation in SubmitChanges.
			editSession.AddPrimaryComponent(compoundProduct, order, newCompoundItem);

			Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}

		[Test] [Category("EnvironmentSpecific")]
		public void AddCompoundOrderItem_GroupModifierWithoutGroupName() {
			order = CreateOrder();
			var guest = order.Guests.Single();
			var compoundProduct = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var compoundItemTemplate = compoundProduct.Template;
			var productSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");
			// The modifier list is fetched once here and searched, instead of being requested
			// again for each lookup as in the earlier tests.
			var commonGroupModifiers = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate);

			var testItemGroupModifier = commonGroupModifiers.Single(m => m.ProductGroup.Name == "Тесто");
			var testItemChildModifier = testItemGroupModifier.Items.Single(m => m.Product.Name == "Тонкое");

			var editSession = operationService.CreateEditSession();
			var newCompoundItem = editSession.AddOrderCompoundItem(compoundProduct, order, guest, productSize, OrderItemCourse.First);
			editSession.AddPrimaryComponent(compoundProduct, order, newCompoundItem);
			// The group is found above but deliberately replaced by null, so the child modifier is
			// submitted without the group it belongs to.
			editSession.AddOrderModifierItem(1, testItemChildModifier.Product, null, order, newCompoundItem);

			Assert.Throws<EntityNotFoundException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}
	}
}
