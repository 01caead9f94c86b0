/*
 * Runs tests against a live operation service for compound order items (a dish built from a
 * primary component, an optional secondary component and modifiers). Most tests first create an
 * order on a table from the "Бар" section. They then queue a compound item, its components and its
 * modifiers as stubs in one edit session and submit them. They check the resolved entities, or
 * re-read the order after a follow-up service call such as a resize, move, print, discount or
 * delete. SetUp fills the shared service and credential fields, and each test reassigns the shared
 * order field. Negative tests expect a particular exception type from the submit or from the
 * follow-up call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
    /// <summary>
    /// Тесты операций с составными блюдами
    /// </summary>
    [TestFixture]
    public sealed class OperationsWithCompoundItems : TestFixtureBase
    {
        /// <summary>
        /// Amounts the compound item is set to in ChangeCompoundOrderItemAmount, one test case
        /// each. They include fractions down to three decimal places (1.555) as well as a whole
        /// number, so the amount is not limited to integers.
        /// </summary>
        private static readonly decimal[] CorrectProductAmounts = { 0.1m, 1.555m, 10.02m, 15 };
        /// <summary>
        /// Amounts that ChangeCompoundOrderItemAmount_WrongAmount expects the submit to reject.
        /// Zero is in this set along with both negatives, so the rule being checked is that an
        /// amount must be strictly positive.
        /// </summary>
        private static readonly decimal[] WrongProductAmounts = { -1, -0.1m, 0 };

        /// <summary>
        /// Size names fed to ChangeCompoundOrderItemSize, which always starts from "Средняя". One
        /// case therefore resizes to the size the item already has. Each name must also be a key in
        /// GetVegetarianPizzaPrice, which returns 0 for any other name and would make the expected
        /// price 0.
        /// </summary>
        private static readonly string[] CompoundOrderItemSizes = { "Малая", "Средняя", "Большая" };

        /// <summary>
        /// Courses fed to ChangeCompoundOrderItemCourse, which starts every item on Dessert. The
        /// Dessert case therefore sets the course the item already holds, and the other two cases
        /// are real changes.
        /// </summary>
        private static readonly OrderItemCourse[] Courses = { OrderItemCourse.Main, OrderItemCourse.AfterMain, OrderItemCourse.Dessert };

        /// <summary>
        /// Filled by SetUp and used by every test and helper. It is the single entry point for
        /// lookups, edit sessions, submits and direct operations such as resizing or moving an
        /// item.
        /// </summary>
        private IOperationService operationService;
        /// <summary>
        /// Credentials from a PIN login in SetUp. Every SubmitChanges call and every direct
        /// operation passes them, so a test that ran without SetUp would have none to send.
        /// </summary>
        private ICredentials adminCredentials;

        /// <summary>
        /// Shared slot for the order under test. Most tests overwrite it with CreateOrder at the
        /// start, and later code uses its Id to re-read the current state with GetOrderById.
        /// </summary>
        private IOrder order;

        /// <summary>
        /// Метод точки входа теста
        /// </summary>
        protected override void SetUp()
        {
            // The service comes from the global ServiceProvider, so it must be registered before
            // this runs. Authentication on the next line needs it.
            operationService = ServiceProvider.Instance.GetService<IOperationService>();
            // Logs in by a fixed PIN and keeps the credentials for the whole fixture. Tests and
            // the CreateOrder helper read this field, so SetUp must run before any of them.
            adminCredentials = operationService.AuthenticateByPin("777");
        }

        /// <summary>
        /// Добавление составного блюда со всеми обязательными модификаторами и без дополнительных
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddCompoundOrderItem()
        {
            // A fresh order on a bar table with exactly one guest, so the Single() call below
            // holds.
            order = CreateOrder();

            // Single() throws unless the order has exactly one guest. That holds here because
            // CreateOrder adds only one guest.
            var guest = order.Guests.Single();

            // The product is looked up by an environment-specific id, and its Template supplies
            // the size scale and the modifier sets used below. These tests only pass against an
            // environment holding this data, hence the EnvironmentSpecific category.
            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            // Picks the size by display name from the template's scale. Single throws if the scale
            // has no size with that name or has more than one.
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            // Common group modifiers belong to the compound item as a whole. This picks the group
            // named "Тесто" and then one product inside it. Dough and cheese are the two groups
            // the negative tests treat as required.
            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            // The same lookup is called again for the cheese group rather than reusing the earlier
            // result. Each call filters one group by name, so both groups must exist exactly once
            // on the template.
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

            // Price of the whole product at the chosen size for today, with no price category. The
            // assertion below expects a lone primary component to carry exactly this price.
            decimal productPrice = operationService.GetPrice(vegetarianPizza, vegetarianPizzaSize, priceCategory: null, dateTime: DateTime.Today);

            // All additions below are queued in this session and only sent on SubmitChanges. Each
            // Add call returns a stub that later calls use as a parent. The compound item stub
            // must exist before its components, and components before the modifiers attached to
            // them.
            var editSession = operationService.CreateEditSession();
            // Creates the compound item stub with its size and course. Common modifiers attach to
            // this stub through the orderCompoundItem argument.
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            // The primary component uses the same product as the compound item. No secondary
            // component is added, so this component alone makes up the dish.
            var primaryComponentstub = editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            // Group modifiers need their product group as well as the product. Dough and cheese
            // both attach to the compound item, not to a component, because they come from the
            // common set.
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            // Submits the whole session at once. The returned map turns every stub into the saved
            // entity through Get, which is how the assertions reach real ids, guests and costs.
            var entities = operationService.SubmitChanges(adminCredentials, editSession);

            Assert.AreEqual(guest, entities.Get(orderCompoundItemStub).Guest);
            Assert.AreEqual(vegetarianPizza, entities.Get(primaryComponentstub).Product);
            // With a single primary component the expected cost is the full product price from
            // GetPrice. Compare the two-component tests, where each component is expected to carry
            // half.
            Assert.AreEqual(productPrice, entities.Get(primaryComponentstub).Cost);
        }

        /// <summary>
        /// Добавление составного блюда с двумя компонентами
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddCompoundOrderItemWithTwoComponents()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var meatPizza = operationService.GetProductById(EnvironmentSpecificValues.MeatPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            // The "Большая" size is used for both pizzas and for every modifier price below.
            // Prices are looked up per size, so this one size drives the whole expected total.
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Большая");

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");
            // Splittable modifiers attach to an individual component rather than to the whole
            // item. This group's product is later put on the secondary component.
            var sourceModifierGroup = operationService.GetSplittableGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Модификаторы");
            var sourceModifier = sourceModifierGroup.Items.Single(m => m.Product.Name == "Мод. Майонез");
            // A common simple modifier has no product group. It is later added at its
            // MaximumAmount to the compound item.
            var commonSimpleModifier = operationService.GetCommonSimpleModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.Product.Name == "модификатор из бара");
            // A splittable simple modifier, also without a group, later added at its MaximumAmount
            // to the primary component.
            var splittableSimpleModifier = operationService.GetSplittableSimpleModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.Product.Name == "Бумажная салфетка");

            decimal vegetarianPizzaPrice = operationService.GetPrice(vegetarianPizza, vegetarianPizzaSize, priceCategory: null, dateTime: DateTime.Today);
            decimal meatPizzaPrice = operationService.GetPrice(meatPizza, vegetarianPizzaSize, priceCategory: null, dateTime: DateTime.Today);
            decimal sourceModifierPrice = operationService.GetPrice(sourceModifier.Product, vegetarianPizzaSize, priceCategory: null, dateTime: DateTime.Today);
            decimal commonSimpleModifierPrice = operationService.GetPrice(commonSimpleModifier.Product, vegetarianPizzaSize, priceCategory: null, dateTime: DateTime.Today);
            decimal splittableSimpleModifierPrice = operationService.GetPrice(splittableSimpleModifier.Product, vegetarianPizzaSize, priceCategory: null, dateTime: DateTime.Today);
            // Expected total of all seven costs: half of each pizza price, half the source price,
            // 2.5 times the common simple price and 3 times the splittable simple price. Dough and
            // cheese add nothing. For example, pizzas at 250 and 270, source 20, common 10 and
            // splittable 5 give 125 + 135 + 10 + 5 + 20 + 15 = 310.
            decimal productPrice = vegetarianPizzaPrice / 2m + meatPizzaPrice / 2m + sourceModifierPrice / 2m + commonSimpleModifierPrice / 2m + commonSimpleModifierPrice * 2m + splittableSimpleModifierPrice * 3m;

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            var primaryComponentstub = editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            // Adding a second component of a different product makes this a half-and-half item.
            // Each component's cost is expected to be half of its own product's price at the item
            // size.
            var secondaryComponentStub = editSession.AddSecondaryComponent(meatPizza, order, orderCompoundItemStub);
            var doughModifierStub = editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            var cheeseModifierStub = editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup,  order: order, orderCompoundItem: orderCompoundItemStub);
            // The source modifier goes on the secondary component through
            // orderCompoundItemComponent. That is the attachment a splittable group modifier
            // accepts.
            var sourceModifierStub = editSession.AddOrderModifierItem(amount: 1, product: sourceModifier.Product, productGroup: sourceModifierGroup.ProductGroup, order: order, orderCompoundItemComponent: secondaryComponentStub);
            // Passes the modifier's own MaximumAmount, so the amount sits exactly at the upper
            // limit that AddCompoundOrderItem_ModifiersAmountIsMoreThanMax pushes past.
            var commonSimpleModifierStub = editSession.AddOrderModifierItem(amount: commonSimpleModifier.MaximumAmount, product: commonSimpleModifier.Product, productGroup: null, order: order, orderCompoundItem: orderCompoundItemStub);
            var splittableSimpleModifierStub = editSession.AddOrderModifierItem(amount: splittableSimpleModifier.MaximumAmount, product: splittableSimpleModifier.Product, productGroup: null, order: order, orderCompoundItemComponent: primaryComponentstub);

            var entities = operationService.SubmitChanges(adminCredentials, editSession);

            Assert.AreEqual(guest, entities.Get(orderCompoundItemStub).Guest);
            Assert.AreEqual(vegetarianPizza, entities.Get(primaryComponentstub).Product);
            Assert.AreEqual(meatPizza, entities.Get(secondaryComponentStub).Product);
            // Sums the costs of every saved stub, components and all five modifiers. Only the
            // combined figure has to match the expected total, not each part on its own.
            Assert.AreEqual(productPrice,
                entities.Get(primaryComponentstub).Cost +
                entities.Get(secondaryComponentStub).Cost +
                entities.Get(doughModifierStub).Cost +
                entities.Get(cheeseModifierStub).Cost +
                entities.Get(sourceModifierStub).Cost +
                entities.Get(commonSimpleModifierStub).Cost +
                entities.Get(splittableSimpleModifierStub).Cost);
        }

        /// <summary>
        /// Добавление составного блюда без компонентов
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddCompoundOrderItemWithoutComponents()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");
            var editSession = operationService.CreateEditSession();
            // Only the compound item is queued, with no component and no modifier. More than one
            // constraint could therefore trigger the expected exception at submit.
            editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            // Only the submit is inside Assert.Throws, so the edit session must accept the
            // incomplete item and the rejection has to come from SubmitChanges.
            Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Добавление составного блюда, не добавлен основной компонент
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddCompoundOrderItemWithoutPrimaryComponent()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            // A secondary component without a primary one. The submit is expected to reject this
            // even though both modifiers required elsewhere are also absent.
            editSession.AddSecondaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Добавление второго основного компонента
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddCompoundOrderItemPrimaryComponentTwice()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            // The same primary component is queued twice on one compound item. The session is
            // expected to accept both calls, because only the submit is wrapped in Assert.Throws.
            editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Добавление модификатора без указания группы
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddCompoundOrderItem_GroupModifierWithoutGroupName()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            // Reads the dough product through its group, but the group itself is not passed on.
            // Only the product goes to the modifier below.
            var doughModifier = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто").Items.Single(m => m.Product.Name == "Тонкое");

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            // A group modifier with productGroup set to null. The submit is expected to fail with
            // EntityNotFoundException rather than a constraint error, so the lookup that includes
            // the group finds nothing.
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: null, order: order, orderCompoundItem: orderCompoundItemStub);

            Assert.Throws<EntityNotFoundException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Добавление общего модификатора вместо дополнительного
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddCompoundOrderItem_CoommonModifierInsteadOfSplittable()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            var primaryComponentstub = editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            // A common group modifier attached to the primary component instead of to the compound
            // item. The template has no such modifier at component level, and
            // EntityNotFoundException is expected.
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItemComponent: primaryComponentstub);

            Assert.Throws<EntityNotFoundException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Добавление дополнительного модификатора вместо обычного
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddCompoundOrderItem_SplittableModifierInsteadOfCommon()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var splittableSimpleModifier = operationService.GetSplittableSimpleModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.Product.Name == "Бумажная салфетка");

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            // The reverse of the previous test: a splittable simple modifier put on the compound
            // item instead of a component. It also ends in EntityNotFoundException.
            editSession.AddOrderModifierItem(amount: 1, product: splittableSimpleModifier.Product, productGroup: null, order: order, orderCompoundItem: orderCompoundItemStub);

            Assert.Throws<EntityNotFoundException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Добавление составного блюда без обязательных модификоторов
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddCompoundOrderItemWithoutRequiredModifiers()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            // A valid primary component but none of the dough and cheese modifiers. The
            // ConstraintViolationException shows that those groups are required.
            editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Добавление составного блюда, количество модификаторов превышает максимальное число
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddCompoundOrderItem_ModifiersAmountIsMoreThanMax()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");
            var commonSimpleModifier = operationService.GetCommonSimpleModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.Product.Name == "модификатор из бара");

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            // Amount 4 for the common simple modifier, which AddCompoundOrderItemWithTwoComponents
            // added at its MaximumAmount. The test relies on 4 exceeding that maximum in this
            // environment, so the submit raises a constraint violation.
            editSession.AddOrderModifierItem(amount: 4, product: commonSimpleModifier.Product, productGroup: null, order: order, orderCompoundItem: orderCompoundItemStub);
            Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Добавление компонентов и обязательных модификаторов по умолчанию
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddCompoundOrderItemWithDefaultModifiers()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            var primaryComponentstub = editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);

            // Per-product overrides of modifier default amounts, fetched once and passed to
            // GetDefaultModifierAmount in all four loops. Any modifier without an override falls
            // back to the template's DefaultAmount.
            var modifiersParams = operationService.GetTemplatedModifiersParamsByProduct(vegetarianPizza);
            // The four loops walk the common group, common simple, splittable group and splittable
            // simple modifiers in turn. Common ones attach to the compound item and splittable
            // ones to the primary component.
            foreach (var modifierGroup in compoundItemTemplate.GetCommonGroupModifiers(operationService))
            {
                foreach (var modifier in modifierGroup.Items)
                {
                    var amountModifier = GetDefaultModifierAmount(modifiersParams, modifierGroup.ProductGroup, modifier.Product, modifier.DefaultAmount);
                    // A default of zero means the modifier is not selected by default, so nothing
                    // is queued for it. A negative value is skipped the same way.
                    if (amountModifier > 0)
                    {
                        editSession.AddOrderModifierItem(amount: amountModifier, product: modifier.Product, productGroup: modifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
                    }
                }
            }

            foreach (var simpleModifier in compoundItemTemplate.GetCommonSimpleModifiers(operationService))
            {
                // Simple modifiers have no group, so null is passed as the group. The override
                // lookup then only matches entries whose ProductGroup is also null.
                var amountModifier = GetDefaultModifierAmount(modifiersParams, null, simpleModifier.Product, simpleModifier.DefaultAmount);
                if (amountModifier > 0)
                {
                    editSession.AddOrderModifierItem(amount: amountModifier, product: simpleModifier.Product, productGroup: null, order: order, orderCompoundItem: orderCompoundItemStub);
                }
            }

            foreach (var modifierGroup in compoundItemTemplate.GetSplittableGroupModifiers(operationService))
            {
                foreach (var modifier in modifierGroup.Items)
                {
                    var amountModifier = GetDefaultModifierAmount(modifiersParams, modifierGroup.ProductGroup, modifier.Product, modifier.DefaultAmount);
                    if (amountModifier > 0)
                    {
                        // Splittable group defaults go on the primary component, the only
                        // component in this item.
                        editSession.AddOrderModifierItem(amount: amountModifier, product: modifier.Product, productGroup: modifierGroup.ProductGroup, order: order, orderCompoundItemComponent: primaryComponentstub);
                    }
                }
            }

            foreach (var splittabelSimpleModifier in compoundItemTemplate.GetSplittableSimpleModifiers(operationService))
            {
                var amountModifier = GetDefaultModifierAmount(modifiersParams, null, splittabelSimpleModifier.Product, splittabelSimpleModifier.DefaultAmount);
                if (amountModifier > 0)
                {
                    // Splittable simple defaults also go on the primary component with no group.
                    editSession.AddOrderModifierItem(amount: amountModifier, product: splittabelSimpleModifier.Product, productGroup: null, order: order, orderCompoundItemComponent: primaryComponentstub);
                }
            }

            // Succeeds only if the defaults alone satisfy every constraint the negative tests
            // check, including the required dough and cheese.
            var entities = operationService.SubmitChanges(adminCredentials, editSession);

            Assert.AreEqual(vegetarianPizza, entities.Get(primaryComponentstub).Product);
            // A lone primary component at "Средняя" is expected to cost 240. That is the same
            // figure GetVegetarianPizzaPrice gives for that size.
            Assert.AreEqual(240, entities.Get(primaryComponentstub).Cost);
            Assert.NotNull(entities.Get(orderCompoundItemStub).CommonModifiers.Single(m => m.Product.Name == "Тонкое"));
            Assert.AreEqual(1, entities.Get(orderCompoundItemStub).CommonModifiers.Single(m => m.Product.Name == "Тонкое").Amount);
            // The default cheese is "Двойной сыр", not the "Стандартный сыр" the other tests pick
            // by hand. This checks that the defaults come from the template and overrides and not
            // from those fixed choices.
            Assert.NotNull(entities.Get(orderCompoundItemStub).CommonModifiers.Single(m => m.Product.Name == "Двойной сыр"));
            Assert.AreEqual(1, entities.Get(orderCompoundItemStub).CommonModifiers.Single(m => m.Product.Name == "Двойной сыр").Amount);
            Assert.NotNull(entities.Get(primaryComponentstub).Modifiers.Single(m => m.Product.Name == "Лук"));
            Assert.AreEqual(1, entities.Get(primaryComponentstub).Modifiers.Single(m => m.Product.Name == "Лук").Amount);
            Assert.NotNull(entities.Get(primaryComponentstub).Modifiers.Single(m => m.Product.Name == "Маслины"));
            Assert.AreEqual(1, entities.Get(primaryComponentstub).Modifiers.Single(m => m.Product.Name == "Маслины").Amount);
            Assert.NotNull(entities.Get(primaryComponentstub).Modifiers.Single(m => m.Product.Name == "Перец болгарский"));
            Assert.AreEqual(1, entities.Get(primaryComponentstub).Modifiers.Single(m => m.Product.Name == "Перец болгарский").Amount);
            Assert.NotNull(entities.Get(primaryComponentstub).Modifiers.Single(m => m.Product.Name == "Помидоры"));
            // "Помидоры" is the one default expected with amount 2. It checks that an amount above
            // 1 passes through GetDefaultModifierAmount unchanged.
            Assert.AreEqual(2, entities.Get(primaryComponentstub).Modifiers.Single(m => m.Product.Name == "Помидоры").Amount);
        }

        /// <summary>
        /// Изменения количества составного блюда
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        [TestCaseSource(nameof(CorrectProductAmounts))]
        public void ChangeCompoundOrderItemAmount(decimal newAmount)
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");
            var commonSimpleModifier = operationService.GetCommonSimpleModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.Product.Name == "модификатор из кухни");
            var splittableSimpleModifier = operationService.GetSplittableSimpleModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.Product.Name == "Бумажная салфетка");

            decimal vegetarianPizzaPrice = operationService.GetPrice(vegetarianPizza, vegetarianPizzaSize, priceCategory: null, dateTime: DateTime.Today);
            decimal commonSimpleModifierPrice = operationService.GetPrice(commonSimpleModifier.Product, vegetarianPizzaSize, priceCategory: null, dateTime: DateTime.Today);
            decimal splittableSimpleModifierPrice = operationService.GetPrice(splittableSimpleModifier.Product, vegetarianPizzaSize, priceCategory: null, dateTime: DateTime.Today);
            // Expected total: both halves and the common simple modifier scale with the new
            // amount, while the splittable simple modifier stays at one. For example, with
            // newAmount 1.555, pizza 240, common 10 and splittable 5: 1.555 × (120 + 120 + 10) + 5
            // = 388.75 + 5 = 393.75.
            decimal productPrice = newAmount * (vegetarianPizzaPrice / 2m + vegetarianPizzaPrice / 2m + commonSimpleModifierPrice) + splittableSimpleModifierPrice;

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            var primaryComponentstub = editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            // Both components use the same product, so each half costs the same and the two halves
            // add up to one full price at the item size.
            var secondaryComponentStub = editSession.AddSecondaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            var doughModifierStub = editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            var cheeseModifierStub = editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            var commonSimpleModifierStub = editSession.AddOrderModifierItem(amount: 1, product: commonSimpleModifier.Product, productGroup: null, order: order, orderCompoundItem: orderCompoundItemStub);
            var splittableSimpleModifierStub = editSession.AddOrderModifierItem(amount: 1, product: splittableSimpleModifier.Product, productGroup: null, order: order, orderCompoundItemComponent: primaryComponentstub);
            // The amount change is queued in the same session after all modifiers and before
            // submit, so the saved costs already reflect it.
            editSession.ChangeOrderCookingItemAmount(newAmount, orderCompoundItemStub, order);
            var entities = operationService.SubmitChanges(adminCredentials, editSession);

            Assert.AreEqual(guest, entities.Get(orderCompoundItemStub).Guest);
            Assert.AreEqual(vegetarianPizza, entities.Get(primaryComponentstub).Product);
            Assert.AreEqual(vegetarianPizza, entities.Get(secondaryComponentStub).Product);
            Assert.AreEqual(productPrice,
                entities.Get(primaryComponentstub).Cost +
                entities.Get(secondaryComponentStub).Cost +
                entities.Get(doughModifierStub).Cost +
                entities.Get(cheeseModifierStub).Cost +
                entities.Get(commonSimpleModifierStub).Cost +
                entities.Get(splittableSimpleModifierStub).Cost);
        }

        /// <summary>
        /// Попытка смены количества составного блюда на неверное значение
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        [TestCaseSource(nameof(WrongProductAmounts))]
        public void ChangeCompoundOrderItemAmount_WrongAmount(decimal newAmount)
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddSecondaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            // The bad amount is applied in the session without error. The rejection is expected
            // only from the submit in the next line.
            editSession.ChangeOrderCookingItemAmount(newAmount, orderCompoundItemStub, order);
            Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Изменение размера составного блюда
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        [TestCaseSource(nameof(CompoundOrderItemSizes))]
        public void ChangeCompoundOrderItemSize(string newSizeName)
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");
            // Looks the target size up by name in the same scale as the original size, so every
            // case is a size the template allows.
            var newSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == newSizeName);

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

            // Expected primary plus secondary cost after the resize, taken from the fixed price
            // table rather than from GetPrice.
            decimal newPrice = GetVegetarianPizzaPrice(newSizeName);

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddSecondaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            // The item is saved at "Средняя" first, so the resize below acts on an item that
            // already exists.
            var entities = operationService.SubmitChanges(adminCredentials, editSession);
            // The resize goes straight to the service rather than through an edit session. It
            // receives a freshly loaded copy of the order so it works on the current saved state.
            operationService.ChangeOrderCookingItemSize(newSize, entities.Get(orderCompoundItemStub), operationService.GetOrderById(order.Id), adminCredentials);
            // Used only for its Id. The checks below re-read the order after the resize, because
            // this entity was resolved before the change.
            var compoundItem = entities.Get(orderCompoundItemStub);

            // Re-reads the order and finds the item by Id. The cast to IOrderCookingItem gives
            // access to Size and throws if the item is of another type.
            Assert.AreEqual(newSize, ((IOrderCookingItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id)).Size);
            // Sums both component costs of the re-read item. The component costs must be
            // recalculated from the new size for this to equal the table price.
            Assert.AreEqual(newPrice, ((IOrderCompoundItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id)).PrimaryComponent.Cost + ((IOrderCompoundItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id)).SecondaryComponent.Cost);
        }

        /// <summary>
        /// Изменение размера составного блюда на размер по умолчанию
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void ChangeCompoundOrderItemSize_DefaultSize()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            // Starts from "Большая" so that moving to the scale's default size is a real change in
            // this environment.
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Большая");

            // The target size is the default of the template scale, taken from the product rather
            // than by name.
            var newSize = vegetarianPizza.Template.Scale.DefaultSize;

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddSecondaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            var entities = operationService.SubmitChanges(adminCredentials, editSession);
            operationService.ChangeOrderCookingItemSize(newSize, entities.Get(orderCompoundItemStub), operationService.GetOrderById(order.Id), adminCredentials);
            var compoundItem = entities.Get(orderCompoundItemStub);

            Assert.AreEqual(newSize, ((IOrderCookingItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id)).Size);
            // Expects 240, the same figure GetVegetarianPizzaPrice gives for "Средняя", so the
            // test depends on the scale default being priced that way.
            Assert.AreEqual(240, ((IOrderCompoundItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id)).PrimaryComponent.Cost + ((IOrderCompoundItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id)).SecondaryComponent.Cost);
        }

        /// <summary>
        /// Попытка изменения размера составного блюда на недоступный
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void ChangeCompoundOrderItemSize_UnavailableSize()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            // This size is found among all product sizes by an environment-specific id, not within
            // the pizza template's scale. The resize below is expected to refuse it.
            var newSize = operationService.GetProductSizes().Single(s => s.Id == EnvironmentSpecificValues.LargeCoffeeId);

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

            var editSession = operationService.CreateEditSession();
            var compoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            editSession.AddPrimaryComponent(vegetarianPizza, order, compoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: compoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: compoundItemStub);
            var entities = operationService.SubmitChanges(adminCredentials, editSession);

            // The exception must come from the resize call itself. The item was saved normally
            // first.
            Assert.Throws<ConstraintViolationException>(() => operationService.ChangeOrderCookingItemSize(newSize, entities.Get(compoundItemStub), operationService.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// Попытка изменения размера составного блюда на неопределенный
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void ChangeCompoundOrderItemSize_NullSize()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

            var editSession = operationService.CreateEditSession();
            var compoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            editSession.AddPrimaryComponent(vegetarianPizza, order, compoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: compoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: compoundItemStub);
            var entities = operationService.SubmitChanges(adminCredentials, editSession);
            // A null size is expected to be rejected with ArgumentNullException before any
            // constraint check.
            Assert.Throws<ArgumentNullException>(() => operationService.ChangeOrderCookingItemSize(null, entities.Get(compoundItemStub), operationService.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// Добавление составного блюда, в котором есть компонент с модификатором только с одним возможным размером - RMS-43044
        /// </summary>
        [Ignore("")]
        [Description("RMS-43044")]
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddCompoundOrderItemWithOneSizeModifier()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var meatPizza = operationService.GetProductById(EnvironmentSpecificValues.MeatPizzaId);
            var compoundItemTemplate = meatPizza.Template;
            // The template comes from the second pizza product, so its scale and modifier sets may
            // differ from those used elsewhere.
            var meatPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");
            // A splittable group from this template, whose "Сервелат" product goes on the primary
            // component below.
            var sourceModifierGroup = operationService.GetSplittableGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Топпинги пиццы мясные");
            var sourceModifier = sourceModifierGroup.Items.Single(m => m.Product.Name == "Сервелат");

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(meatPizza, order, guest, meatPizzaSize, OrderItemCourse.Main);
            var primaryComponentStub = editSession.AddPrimaryComponent(meatPizza, order, orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: sourceModifier.Product, productGroup: sourceModifierGroup.ProductGroup, order: order, orderCompoundItemComponent: primaryComponentStub);

            // Nothing is asserted. The test passes only if this submit completes without an
            // exception.
            operationService.SubmitChanges(adminCredentials, editSession);
        }

        /// <summary>
        /// Изменения приготовления составного блюда
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        [TestCaseSource(nameof(Courses))]
        public void ChangeCompoundOrderItemCourse(OrderItemCourse newCourse)
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

            var editSession = operationService.CreateEditSession();
            // The item starts on Dessert, so the Dessert case from Courses sets the course the
            // item already has.
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Dessert);
            editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddSecondaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            var entities = operationService.SubmitChanges(adminCredentials, editSession);
            // Changes the course directly through the service on the saved item, with a freshly
            // loaded order.
            operationService.ChangeOrderCookingItemCourse(newCourse, entities.Get(orderCompoundItemStub), operationService.GetOrderById(order.Id), adminCredentials);
            var compoundItem = entities.Get(orderCompoundItemStub);

            // Re-reads the order and compares the Course of the item found by Id.
            Assert.AreEqual(newCourse, ((IOrderCookingItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id)).Course);
        }

        /// <summary>
        /// Пропечатка составного блюда
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void PrintCompoundOrderItem()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddSecondaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            var entities = operationService.SubmitChanges(adminCredentials, editSession);
            var compoundItem = entities.Get(orderCompoundItemStub);

            // A newly submitted item has no print time yet. This check makes sure the later
            // PrintTime value comes from the print call.
            Assert.IsFalse(operationService.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id).PrintTime.HasValue);

            // Prints only this item. The order is reloaded first so the print acts on the saved
            // state.
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { compoundItem });

            // After printing, the re-read item must carry a print time.
            Assert.IsTrue(operationService.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id).PrintTime.HasValue);
        }

        /// <summary>
        /// Пропечатка в пречек составного блюда
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void PrintBillChequeCompoundOrderItem()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddSecondaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            var entities = operationService.SubmitChanges(adminCredentials, editSession);
            var compoundItem = entities.Get(orderCompoundItemStub);

            // The item is printed before the bill is produced, so the bill is taken on an order
            // whose items are already printed.
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { compoundItem });
            operationService.PrintBillCheque(adminCredentials, operationService.GetOrderById(order.Id), PrinterSelectionMode.UserMode);

            // Producing the bill is expected to move the order to Bill status, checked on a
            // reloaded copy.
            Assert.AreEqual(OrderStatus.Bill, operationService.GetOrderById(order.Id).Status);
        }

        /// <summary>
        /// Перемещение составного блюда на другой заказ
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void MoveCompoundOrderItemToAnotherOrder()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

            // A second order built the same way, giving a target order with its own guest.
            var destinationOrder = CreateOrder();
            // First() is used instead of Single() here, so the target order may hold any number of
            // guests but needs at least one.
            var destinationGuest = destinationOrder.Guests.First();

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddSecondaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            var entities = operationService.SubmitChanges(adminCredentials, editSession);
            var compoundItem = entities.Get(orderCompoundItemStub);
            // Moves the saved item to the other order and guest. The source order is reloaded
            // before the call.
            operationService.MoveOrderItemToAnotherOrder(compoundItem, operationService.GetOrderById(order.Id), destinationGuest, destinationOrder, adminCredentials);

            // The compound item was the only item on the source order, so the move must leave that
            // order with no items.
            Assert.IsEmpty(operationService.GetOrderById(order.Id).Items);
            // On the target order the item keeps its Id and now belongs to the destination guest.
            Assert.AreEqual(destinationGuest, operationService.GetOrderById(destinationOrder.Id).Items.Single(p => p.Id == compoundItem.Id).Guest);
        }

        /// <summary>
        /// Перемещение составного блюда на другого гостя
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void MoveCompoundOrderItemToAnotherGuest()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

            var editSession = operationService.CreateEditSession();
            // The second guest is queued in the same session as the item, so both exist after the
            // submit. The move below needs the saved guest, resolved through entities.
            var destinationGuestStub = editSession.AddOrderGuest(anonymousName: null, order: order);
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddSecondaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            var entities = operationService.SubmitChanges(adminCredentials, editSession);
            var compoundItem = entities.Get(orderCompoundItemStub);
            // Moves the item within the same order to the guest created in this session.
            operationService.MoveOrderItemToAnotherGuest(compoundItem, entities.Get(destinationGuestStub), operationService.GetOrderById(order.Id), adminCredentials);

            Assert.AreEqual(entities.Get(destinationGuestStub), operationService.GetOrderById(order.Id).Items.Single(p => p.Id == compoundItem.Id).Guest);
        }

        /// <summary>
        /// Добавление скидки на составное блюдо на чек
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddCompoundOrderItemDiscount()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");
            // The discount type is looked up by an environment-specific id. The assertion below
            // treats it as halving the sum.
            var discount = operationService.GetDiscountTypeById(EnvironmentSpecificValues.DiscountFiftyId);

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddSecondaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            // The amount is set to 0.15 before submit. The expected sum below scales with it.
            editSession.ChangeOrderCookingItemAmount(0.15m, orderCompoundItemStub, order);
            var entities = operationService.SubmitChanges(adminCredentials, editSession);
            // The discount is applied after the submit, directly to the reloaded order.
            operationService.AddDiscount(discount, operationService.GetOrderById(order.Id), adminCredentials);
            var compoundItem = entities.Get(orderCompoundItemStub);

            // Expected order result: half of each component price, times the amount 0.15, times
            // 0.5 for the discount. For example, with both component prices at 240: (120 + 120) ×
            // 0.15 × 0.5 = 18.
            Assert.AreEqual(((compoundItem.PrimaryComponent.Price / 2m + compoundItem.SecondaryComponent.Price / 2m) * 0.15m * 0.5m), operationService.GetOrderById(order.Id).ResultSum);
            Assert.IsNotNull(operationService.GetOrderById(order.Id).Discounts);
        }

        /// <summary>
        /// Удаление составного блюда
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void DeleteCompoundOrderItem()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddSecondaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            var entities = operationService.SubmitChanges(adminCredentials, editSession);
            var compoundItem = entities.Get(orderCompoundItemStub);
            // The item is deleted unprinted through the plain delete call. No assertion follows,
            // so the test only checks that the delete does not throw.
            operationService.DeleteOrderItem(operationService.GetOrderById(order.Id), compoundItem, adminCredentials);
        }

        /// <summary>
        /// Удаление напечатанного составного блюда
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void DeletePrintedCompoundOrderItem()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Средняя");

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

            // Despite the variable name, this is a removal type. It is wrapped below in
            // WithoutWriteoff options for deleting a printed item.
            var discount = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Dessert);
            editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddSecondaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            var entities = operationService.SubmitChanges(adminCredentials, editSession);
            var compoundItem = entities.Get(orderCompoundItemStub);
            // The item is printed first, so deleting it goes through DeletePrintedOrderItem, which
            // takes a comment and write-off options instead of the plain delete.
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new [] { compoundItem });
            operationService.DeletePrintedOrderItem(comment: "Test Comment", writeoffOptions: WriteoffOptions.WithoutWriteoff(discount), order: operationService.GetOrderById(order.Id), orderItemToDelete: compoundItem, credentials: adminCredentials);
        }

        /// <summary>
        /// Удаление модификатора составного блюда
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void DeleteCompoundOrderItemModifier()
        {
            order = CreateOrder();

            var guest = order.Guests.Single();

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var meatPizza = operationService.GetProductById(EnvironmentSpecificValues.MeatPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Большая");
            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");
            var sourceModifierGroup = operationService.GetSplittableGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Модификаторы");
            var sourceModifier = sourceModifierGroup.Items.Single(m => m.Product.Name == "Мод. Майонез");

            decimal vegetarianPizzaPrice = operationService.GetPrice(vegetarianPizza, vegetarianPizzaSize, priceCategory: null, dateTime: DateTime.Today);
            decimal meatPizzaPrice = operationService.GetPrice(meatPizza, vegetarianPizzaSize, priceCategory: null, dateTime: DateTime.Today);
            // Expected total after the modifier is removed: just half of each pizza price at
            // "Большая".
            decimal productPrice = vegetarianPizzaPrice / 2m + meatPizzaPrice / 2m;

            var editSession = operationService.CreateEditSession();
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, vegetarianPizzaSize, OrderItemCourse.Main);
            var primaryComponentstub = editSession.AddPrimaryComponent(vegetarianPizza, order, orderCompoundItemStub);
            var secondaryComponentStub = editSession.AddSecondaryComponent(meatPizza, order, orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: order, orderCompoundItem: orderCompoundItemStub);
            // The only modifier removed later. It sits on the secondary component, so deleting it
            // needs both that component and the modifier.
            var sourceModifierStub = editSession.AddOrderModifierItem(amount: 1, product: sourceModifier.Product, productGroup: sourceModifierGroup.ProductGroup, order: order, orderCompoundItemComponent: secondaryComponentStub);
            var entities = operationService.SubmitChanges(adminCredentials, editSession);

            // Removes one modifier from a saved component, passing the reloaded order, the
            // resolved component and the resolved modifier.
            operationService.DeleteOrderModifierItem(operationService.GetOrderById(order.Id), entities.Get(secondaryComponentStub), entities.Get(sourceModifierStub), adminCredentials);
            var updatedItem = (IOrderCompoundItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == entities.Get(orderCompoundItemStub).Id);
            Assert.AreEqual(vegetarianPizza, updatedItem.PrimaryComponent.Product);
            Assert.AreEqual(meatPizza, updatedItem.SecondaryComponent.Product);
            // The sum includes the common modifiers and both components' modifiers. The assertion
            // passes only if that whole sum equals the two pizza halves after the removal.
            Assert.AreEqual(productPrice, updatedItem.PrimaryComponent.Cost + updatedItem.SecondaryComponent.Cost + updatedItem.CommonModifiers.Sum(m => m.Cost) + updatedItem.PrimaryComponent.Modifiers.Sum(m => m.Cost) + updatedItem.SecondaryComponent.Modifiers.Sum(m => m.Cost));
        }

        /// <summary>
        /// Доставка составного блюда
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void CreateDeliveryWithCompoundOrderItem()
        {
            // Takes the last active street and the last region, and uses Guid.Empty for the region
            // when no region exists. Last() on the streets throws if there are none.
            var destinationStreet = operationService.GetActiveStreets().Last();
            var destinationRegion = operationService.GetRegions().LastOrDefault();
            // The last user returned by the service serves as the delivery manager.
            var deliveryManager = operationService.GetUsers().Last();
            var destinationAddress = new AddressDto { StreetId = destinationStreet.Id, RegionId = destinationRegion == null ? Guid.Empty : destinationRegion.Id, House = "125A", Building = "1/2", Flat = "149" };
            var phone = new PhoneDto { PhoneValue = "+79991112233", IsMain = true };

            // Last with a predicate throws if no order type has the courier delivery service type,
            // so the environment must define one.
            var orderType = operationService.GetOrderTypes().Last(type => type.OrderServiceType == OrderServiceTypes.CourierDelivery);

            // One timestamp feeds the order open time, the client's birthday field and, one hour
            // later, the expected delivery time.
            var orderBeginTime = DateTime.Now;

            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var meatPizza = operationService.GetProductById(EnvironmentSpecificValues.MeatPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var vegetarianPizzaSize = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Большая");

            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var doughModifier = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var cheeseModifier = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");

            decimal vegetarianPizzaPrice = operationService.GetPrice(vegetarianPizza, vegetarianPizzaSize, priceCategory: null, dateTime: DateTime.Today);
            decimal meatPizzaPrice = operationService.GetPrice(meatPizza, vegetarianPizzaSize, priceCategory: null, dateTime: DateTime.Today);
            decimal productPrice = vegetarianPizzaPrice / 2m + meatPizzaPrice / 2m;

            var editSession = operationService.CreateEditSession();
            // The client, order, guest, compound item, components and modifiers are all queued in
            // one session. Each stub refers to the ones before it, so this order of calls is
            // required.
            var clientStub = editSession.CreateClient(id: Guid.NewGuid(), name: "Jenny", phones: new List<PhoneDto> { phone }, email: null, birthday: orderBeginTime);
            var deliveryExpectedTime = orderBeginTime.AddHours(1);
            // The delivery order stub replaces CreateOrder here. All following stubs use it as
            // their order rather than the shared order field.
            var orderStub = editSession.CreateDeliveryOrder(number: 1149, openTime: orderBeginTime, phone: phone.PhoneValue, customerAddress: destinationAddress, deliveryExpectedTime: deliveryExpectedTime, orderType: orderType, customerId: clientStub, deliveryManager: deliveryManager, cookingDuration: TimeSpan.FromMinutes(60));
            var guestStub = editSession.AddOrderGuest("Alex", orderStub);
            var orderCompoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, orderStub, guestStub, vegetarianPizzaSize, OrderItemCourse.Main);
            var primaryComponentstub = editSession.AddPrimaryComponent(vegetarianPizza, orderStub, orderCompoundItemStub);
            var secondaryComponentStub = editSession.AddSecondaryComponent(meatPizza, orderStub, orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: doughModifier.Product, productGroup: doughModifierGroup.ProductGroup, order: orderStub, orderCompoundItem: orderCompoundItemStub);
            editSession.AddOrderModifierItem(amount: 1, product: cheeseModifier.Product, productGroup: cheeseModifierGroup.ProductGroup, order: orderStub, orderCompoundItem: orderCompoundItemStub);
            var entities = operationService.SubmitChanges(adminCredentials, editSession);
            // Only the guest queued below the order is expected on it, so creating a delivery
            // order adds no guest of its own.
            Assert.AreEqual(1, entities.Get(orderStub).Guests.Count);
            Assert.AreEqual(entities.Get(guestStub), entities.Get(orderCompoundItemStub).Guest);
            Assert.AreEqual(vegetarianPizza, entities.Get(primaryComponentstub).Product);
            Assert.AreEqual(meatPizza, entities.Get(secondaryComponentStub).Product);
            // Only the two component costs are compared, with half of each pizza price at
            // "Большая".
            Assert.AreEqual(productPrice, entities.Get(primaryComponentstub).Cost + entities.Get(secondaryComponentStub).Cost);
        }

        /// <summary>
        /// Добавление составного блюда с предустановленным guid
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddOrderCompoundItemWithEmptyGuid()
        {
            order = CreateOrder();
            var editSession = operationService.CreateEditSession();
            // An environment-specific product, used in every remaining test only to give the calls
            // a valid product.
            var product = operationService.GetProductById(EnvironmentSpecificValues.Nds10ProductId);
            Assert.Throws<ArgumentOutOfRangeException>(() =>
            {
                // The overload that takes an explicit id is given Guid.Empty. Both the add and the
                // submit are inside Assert.Throws, so ArgumentOutOfRangeException may come from
                // either.
                editSession.AddOrderCompoundItem(Guid.Empty, product, order, new NewOrderGuestItemStub(0, 0));
                operationService.SubmitChanges(adminCredentials, editSession);
            });
        }

        /// <summary>
        /// Добавление модификатора к составному блюду с предустановленным guid
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddOrderModifierItemToCompoundItemWithEmptyGuid()
        {
            order = CreateOrder();
            var editSession = operationService.CreateEditSession();
            var product = operationService.GetProductById(EnvironmentSpecificValues.Nds10ProductId);
            var guest = order.Guests.First();
            Assert.Throws<ArgumentOutOfRangeException>(() =>
            {
                // The short overload without size or course, created inside the asserted block
                // along with the modifier.
                var compoundItem = editSession.AddOrderCompoundItem(product, order, guest);
                // Only the modifier gets Guid.Empty, so this case isolates the rule for a
                // modifier's explicit id on a compound item.
                editSession.AddOrderModifierItem(product: product, order: operationService.GetOrderById(order.Id), orderCompoundItem: compoundItem, guid: Guid.Empty);
                operationService.SubmitChanges(adminCredentials, editSession);
            });
        }

        /// <summary>
        /// Добавление модификатора к компоненту составного блюда с предустановленным guid
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddOrderModifierItemToCompoundItemComponentWithEmptyGuid()
        {
            order = CreateOrder();
            var editSession = operationService.CreateEditSession();
            var product = operationService.GetProductById(EnvironmentSpecificValues.Nds10ProductId);
            var guest = order.Guests.First();
            Assert.Throws<ArgumentOutOfRangeException>(() =>
            {
                var compoundItem = editSession.AddOrderCompoundItem(product, order, guest);
                // The primary component also receives Guid.Empty here, so the expected exception
                // may arise from the component or from the modifier given Guid.Empty below.
                var primaryComponent = editSession.AddPrimaryComponent(Guid.Empty, product, order, compoundItem);
                editSession.AddOrderModifierItem(product: product, order: operationService.GetOrderById(order.Id), orderCompoundItemComponent: primaryComponent, guid: Guid.Empty);
                operationService.SubmitChanges(adminCredentials, editSession);
            });
        }

        /// <summary>
        /// Добавление первичного компонента составного блюда с предустановленным guid
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddPrimaryComponentWithEmptyGuid()
        {
            order = CreateOrder();
            var editSession = operationService.CreateEditSession();
            var product = operationService.GetProductById(EnvironmentSpecificValues.Nds10ProductId);
            Assert.Throws<ArgumentOutOfRangeException>(() =>
            {
                var compoundItem = editSession.AddOrderCompoundItem(product, order, new NewOrderGuestItemStub(0, 0));
                // The compound item gets a generated id, and only the primary component is given
                // Guid.Empty.
                editSession.AddPrimaryComponent(Guid.Empty, product, order, compoundItem);
                operationService.SubmitChanges(adminCredentials, editSession);
            });
        }

        /// <summary>
        /// Добавление вторичного компонента составного блюда с предустановленным guid
        /// </summary>
        [Test]
        [Category(TestCategories.EnvironmentSpecific)]
        public void AddSecondaryComponentWithEmptyGuid()
        {
            order = CreateOrder();
            var editSession = operationService.CreateEditSession();
            var product = operationService.GetProductById(EnvironmentSpecificValues.Nds10ProductId);
            Assert.Throws<ArgumentOutOfRangeException>(() =>
            {
                var compoundItem = editSession.AddOrderCompoundItem(product, order, new NewOrderGuestItemStub(0, 0));
                // Same as the primary case but for a secondary component given Guid.Empty.
                editSession.AddSecondaryComponent(Guid.Empty, product, order, compoundItem);
                operationService.SubmitChanges(adminCredentials, editSession);
            });
        }

        /// <summary>
        /// Builds and submits a fresh order in its own edit session, on a table drawn by
        /// Rand.GetRandom from the tables of all sections named "Бар", with one anonymous guest.
        /// The saved order is returned, so later sessions can refer to it directly and the tests'
        /// Guests.Single() holds.
        /// </summary>
        private IOrder CreateOrder()
        {
            var table = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));
            var editSession = operationService.CreateEditSession();
            var orderStub = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, orderStub);
            // The submit happens here, so the order already exists before a test opens its own
            // session.
            return operationService.SubmitChanges(adminCredentials, editSession).Get(orderStub);
        }

        /// <summary>
        /// Returns the default amount for one modifier. An override in modifierParams wins over the
        /// template's general default. SingleOrDefault throws if two overrides match the same group
        /// and product.
        /// </summary>
        private static int GetDefaultModifierAmount(IEnumerable<ITemplatedModifierParams> modifierParams, IProductGroup modifierGroup, IProduct modifier, int generalDefaultAmount)
        {
            // The static Equals treats two nulls as equal, so a simple modifier (group null)
            // matches only an override whose ProductGroup is null. For example, an entry for the
            // right product but another group is not used.
            var modifierModifierDefaultAmountInfo = modifierParams.SingleOrDefault(x => Equals(x.ProductGroup, modifierGroup) && Equals(x.Product, modifier));
            // No matching entry falls back to the template default. For example, an override of 2
            // returns 2, and no override with a general default of 1 returns 1.
            return modifierModifierDefaultAmountInfo == null ? generalDefaultAmount : modifierModifierDefaultAmountInfo.DefaultAmount;
        }

        /// <summary>
        /// A fixed price table by size name, used as the expected sum of both component costs after
        /// a resize, independent of GetPrice.
        /// </summary>
        private static decimal GetVegetarianPizzaPrice(string sizeName)
        {
            switch (sizeName)
            {
                case "Малая": return 230;
                case "Средняя": return 240;
                case "Большая": return 250;
                // A name outside the three sizes yields 0, so any new entry in
                // CompoundOrderItemSizes needs a matching case here.
                default: return 0;
            }
        }
    }
}
