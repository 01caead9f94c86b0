/*
 * Tests how the operation service handles modifiers against a live environment. They add simple
 * and group modifiers to order product items, change their amounts, change the parent item's
 * amount and delete modifiers. Each test builds a new order through CreateOrder and adds a product
 * item. It then either calls the service directly or queues changes in an edit session that
 * SubmitChanges applies. Product and group ids come from EnvironmentSpecificValues, so the
 * expected sums depend on that environment's menu and prices. Most steps reload the order with
 * GetOrderById before the next service call.
 */
using System;
using System.Linq;

using NUnit.Framework;

using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;
using Brarovo.Front.Api.V6.AutoTests;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;

// ReSharper disable once CheckNamespace
namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
  [TestFixture]
  public sealed class OperationsWithModifiers : TestFixtureBase
  {
    /// <summary>
    /// Shared by every test and by CreateOrder; assigned in SetUp, so tests must not touch it
    /// before SetUp has run.
    /// </summary>
    private IOperationService operationService;
    /// <summary>
    /// Credentials from the PIN login in SetUp, passed to every service call that changes or prints
    /// an order.
    /// </summary>
    private ICredentials credentials;


    /// <summary>
    /// Resolves the service from the global provider, then authenticates with a fixed PIN; both
    /// fields depend on this order because authentication needs the service.
    /// </summary>
    protected override void SetUp()
    {
      this.operationService = ServiceProvider.Instance.GetService<IOperationService>();
      this.credentials = this.operationService.AuthenticateByPin("777");
    }


    /// <summary>
    /// Runs three times, once per value: zero, a negative amount and a large one; each must be
    /// rejected with ArgumentOutOfRangeException before anything is added.
    /// </summary>
    [Test]
    [Category(TestCategories.EnvironmentSpecific)]
    public void AddOrderModifierItem_WrongAmount([Values(0, -1, 1000)]int amount)
    {
      var orderItemProductId = Guid.NewGuid();
      var orderItemModifierId = Guid.NewGuid();

      var order = this.CreateOrder();
      var orderGuestItem = order.Guests.Single();
      var product = this.operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
      var orderItemProduct = this.operationService.AddOrderProductItem(
        orderItemProductId,
        1,
        product,
        order,
        orderGuestItem,
        null,
        this.credentials);

      // A random pick means each run may use a different simple modifier, so this relies on every
      // available simple modifier rejecting these amounts alike.
      var modifier = Rand.GetRandom(orderItemProduct.AvailableSimpleModifiers);

      // Only the modifier call sits inside the assertion, so the product item setup above must
      // succeed for the test to reach it.
      Assert.Throws<ArgumentOutOfRangeException>(() => this.operationService.AddOrderModifierItem(
        orderItemModifierId,
        amount,
        modifier.Product,
        null,
        order,
        orderItemProduct,
        this.credentials));
    }


    [Test]
    [Category(TestCategories.EnvironmentSpecific)]
    public void AddOrderModifierItem()
    {
      var firstModifierId = Guid.NewGuid();
      var secondModifierId = Guid.NewGuid();

      var order = this.CreateOrder();
      var guest = order.Guests.Single();
      var product = this.operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
      // The generated id passed here becomes the product item's id; the id checked later is the
      // second one, given to the modifier.
      var orderItemProduct = this.operationService.AddOrderProductItem(
        firstModifierId,
        1,
        product,
        order,
        guest,
        null,
        this.credentials);

      var orderId = order.Id;
      var randModifier = Rand.GetRandom(orderItemProduct.AvailableSimpleModifiers);
      // The order is reloaded so the service sees it with the product item already added, not the
      // copy returned by CreateOrder.
      var orderModifierItem = this.operationService.AddOrderModifierItem(
        secondModifierId,
        1,
        randModifier.Product,
        null,
        this.operationService.GetOrderById(orderId),
        orderItemProduct,
        this.credentials);

      // Checks that the service keeps the caller-supplied id for the new modifier item instead of
      // assigning its own.
      Assert.AreEqual(secondModifierId, orderModifierItem.Id);
    }


    [Test]
    [Category(TestCategories.EnvironmentSpecific)]
    public void AddOrderModifierItemTwice()
    {
      var orderItemProductId = Guid.NewGuid();
      var modifierFirstId = Guid.NewGuid();
      var modifierSecondId = Guid.NewGuid();

      var order = this.CreateOrder();
      var orderGuestItem = order.Guests.Single();
      // Uses a fixed modifier product rather than a random one so that both additions below target
      // the same modifier.
      var product = this.operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
      var orderItemProduct = this.operationService.AddOrderProductItem(
        orderItemProductId,
        1,
        product,
        order,
        orderGuestItem,
        null,
        this.credentials);

      var orderId = order.Id;
      var simpleModifierProduct = this.operationService.GetProductById(EnvironmentSpecificValues.ContainerId);

      // First addition of the modifier; it must succeed for the second, identical addition to be
      // the one that fails.
      this.operationService.AddOrderModifierItem(
        modifierFirstId,
        1,
        simpleModifierProduct,
        null,
        this.operationService.GetOrderById(orderId),
        orderItemProduct,
        this.credentials);

      // Adding the same simple modifier product again to the same product item is expected to
      // break a constraint, even with a new item id.
      Assert.Throws<ConstraintViolationException>(() => this.operationService.AddOrderModifierItem(
        modifierSecondId,
        1,
        simpleModifierProduct,
        null,
        this.operationService.GetOrderById(orderId),
        orderItemProduct,
        this.credentials));
    }


    [Test]
    [Category(TestCategories.EnvironmentSpecific)]
    public void AddOrderModifierItem_AmountIsMoreThanMax()
    {
      var orderItemProductId = Guid.NewGuid();
      var orderItemModifierId = Guid.NewGuid();

      var order = this.CreateOrder();
      var guest = order.Guests.Single();
      var orderItemProductProduct = this.operationService.GetProductById(EnvironmentSpecificValues.HamburgerId);
      var orderItemModifierProduct = this.operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);
      // Queues the product and the modifier together in one edit session, so the amount limit is
      // checked when the batch is submitted.
      var editSession = this.operationService.CreateEditSession();

      var addedProductStub = editSession.AddOrderProductItem(
        orderItemProductId,
        2.55m,
        orderItemProductProduct,
        order,
        guest,
        null);

      // An amount of 2 for this modifier is the value expected to exceed its allowed maximum;
      // queuing it does not throw, only SubmitChanges does.
      editSession.AddOrderModifierItem(
        orderItemModifierId,
        2,
        orderItemModifierProduct,
        null,
        order,
        addedProductStub);

      // Only the submit is inside the assertion: the queuing calls above must not throw, or the
      // test fails before reaching it.
      Assert.Throws<ConstraintViolationException>(() => this.operationService.SubmitChanges(this.credentials, editSession));
    }


    /// <summary>
    /// Group modifier counterpart of the simple-modifier range check, again run once for each of
    /// zero, a negative amount and a large one.
    /// </summary>
    [Test]
    [Category(TestCategories.EnvironmentSpecific)]
    public void AddOrderItemGroupModifierPart_WrongAmount([Values(0, -1, 1000)]int modifierAmount)
    {
      var orderItemModifierId = Guid.NewGuid();
      var orderItemProductId = Guid.NewGuid();

      var order = this.CreateOrder();
      var guest = order.Guests.Single();
      var orderItemProductProduct = this.operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
      var orderItemProduct = this.operationService.AddOrderProductItem(
        orderItemProductId,
        1.25m,
        orderItemProductProduct,
        order,
        guest,
        null,
        this.credentials);

      // Picks a random group modifier and then a random part of it; the part's product and the
      // group's product group are both passed in.
      var availableModifier = Rand.GetRandom(orderItemProduct.AvailableGroupModifiers);
      var availableGroupModifierPart = Rand.GetRandom(availableModifier.Items);

      Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddOrderModifierItem(
        orderItemModifierId,
        modifierAmount,
        availableGroupModifierPart.Product,
        availableModifier.ProductGroup,
        order,
        orderItemProduct,
        this.credentials));
    }


    /// <summary>
    /// Runs once per amount; the product item amount of 1.25 makes the scaling of the modifier
    /// amount visible in the result.
    /// </summary>
    [Test]
    [Category(TestCategories.EnvironmentSpecific)]
    public void AddOrderItemGroupModifierPart([Values(1, 5, 10)] int modifierAmount)
    {
      var firstModifierId = Guid.NewGuid();
      var secondModifierId = Guid.NewGuid();

      var order = this.CreateOrder();
      var guest = order.Guests.Single();
      var orderItemProductProduct = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
      var orderItemProduct = this.operationService.AddOrderProductItem(
        secondModifierId,
        1.25m,
        orderItemProductProduct,
        order,
        guest,
        null,
        this.credentials);

      var orderId = order.Id;
      var availableModifier = Rand.GetRandom(orderItemProduct.AvailableGroupModifiers);
      var availableGroupModifierPart = Rand.GetRandom(availableModifier.Items);
      // Passing the product group marks this as a group modifier part rather than a simple
      // modifier.
      var orderModifierItem = this.operationService.AddOrderModifierItem(
        firstModifierId,
        modifierAmount,
        availableGroupModifierPart.Product,
        availableModifier.ProductGroup,
        this.operationService.GetOrderById(orderId),
        orderItemProduct,
        this.credentials);

      // The test expects a group modifier's stored amount to be multiplied by the parent item's
      // amount: for modifierAmount 5, amount = 1.25 × 5 = 6.25.
      var expectedAmount = 1.25m * modifierAmount;
      // Cost is that scaled amount times the modifier's own price, e.g. 6.25 × price for
      // modifierAmount 5; decimal arithmetic keeps the comparison exact.
      var expectedCost = 1.25m * modifierAmount * orderModifierItem.Price;

      Assert.AreEqual(firstModifierId, orderModifierItem.Id);
      Assert.AreEqual(expectedAmount, orderModifierItem.Amount);
      Assert.AreEqual(expectedCost, orderModifierItem.Cost);
    }


    [Test]
    [Category(TestCategories.EnvironmentSpecific)]
    public void AddOrderItemGroupModifierPart_AmountIsMoreThanMax()
    {
      var orderItemModifierId = Guid.NewGuid();
      var orderItemProductId = Guid.NewGuid();

      var order = this.CreateOrder();
      var guest = order.Guests.Single();
      var orderItemProductProduct = this.operationService.GetProductById(EnvironmentSpecificValues.CheeseburgerId);
      // The group and the modifier product are fixed so that the amount limit under test applies
      // to this specific part of this group.
      var groupModifierMayonnaise = this.operationService.GetProductGroupById(EnvironmentSpecificValues.ModifiersProductGroupId);
      var orderItemModifierProduct = this.operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);
      var editSession = this.operationService.CreateEditSession();

      var addedProductStub = editSession.AddOrderProductItem(
        orderItemProductId,
        1.25m,
        orderItemProductProduct,
        order,
        guest,
        null);

      // Same as the simple-modifier maximum test, but the product group is passed, so the group's
      // limit is the one that is checked on submit.
      editSession.AddOrderModifierItem(
        orderItemModifierId,
        2,
        orderItemModifierProduct,
        groupModifierMayonnaise,
        order,
        addedProductStub);

      Assert.Throws<ConstraintViolationException>(() => this.operationService.SubmitChanges(this.credentials, editSession));
    }


    [Test]
    [Description("Воспроизводит ошибку RMS-34791")]
    [Category(TestCategories.EnvironmentSpecific)]
    public void AddOrderModifierItem_OrderItemProductIsPrinted()
    {
      // Uses the overloads without explicit ids, so the item ids come from the service and are
      // read back from the returned objects.
      var order = this.CreateOrder();
      var orderItemProductProduct = this.operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
      var orderItemProduct = this.operationService.AddOrderProductItem(
        2.22m,
        orderItemProductProduct,
        order,
        order.Guests.Single(),
        null,
        this.credentials);

      // Printing the product item first is the precondition: once printed, the item is expected to
      // refuse new modifiers.
      this.operationService.PrintOrderItems(
        this.credentials,
        this.operationService.GetOrderById(order.Id),
        new[]
        {
          orderItemProduct
        });

      var simpleModifier = Rand.GetRandom(orderItemProduct.AvailableSimpleModifiers);

      // The order is reloaded after printing so the service checks the item's printed state rather
      // than the copy from before the print.
      Assert.Throws<ConstraintViolationException>(
        () => operationService.AddOrderModifierItem(
            1,
            simpleModifier.Product,
            null,
            this.operationService.GetOrderById(order.Id),
            orderItemProduct,
            this.credentials));
    }


    [Test]
    [Category(TestCategories.EnvironmentSpecific)]
    public void ChangeOrderModifierItemAmount()
    {
      var firstModifierId = Guid.NewGuid();
      var firstModifierIdAmount = 1;
      var firstProductId = Guid.NewGuid();
      var firstProductIdAmount = 2.55m;
      // The modifier's amount changes from 1 to this value while the parent item amount stays
      // 2.55.
      var secondModifierAmount = 3;

      var order = this.CreateOrder();
      var orderItemProductProduct = this.operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
      var orderItemProduct = this.operationService.AddOrderProductItem(
        firstProductId,
        firstProductIdAmount,
        orderItemProductProduct,
        order,
        order.Guests.Single(),
        null,
        this.credentials);

      var simpleModifier = Rand.GetRandom(orderItemProduct.AvailableSimpleModifiers);
      var orderItemModifier = this.operationService.AddOrderModifierItem(
        firstModifierId,
        firstModifierIdAmount,
        simpleModifier.Product,
        null,
        this.operationService.GetOrderById(order.Id),
        orderItemProduct,
        this.credentials);

      this.operationService.ChangeOrderModifierItemAmount(
        secondModifierAmount,
        this.operationService.GetOrderById(order.Id),
        orderItemProduct,
        orderItemModifier,
        this.credentials);

      // Reads the item back from a newly loaded order so that the assertions check the persisted
      // state, not the objects returned earlier.
      var firstOrderItemProduct = (IOrderProductItem)this.operationService.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id);
      var addedModifier = firstOrderItemProduct.AssignedModifiers.Single(m => m.Id == orderItemModifier.Id);
      // Unlike the group modifier case, this cost is not scaled by the parent's 2.55 amount: with
      // new amount 3 and price p the expected cost is 3p.
      var expectedCost = secondModifierAmount * addedModifier.Price;

      Assert.AreEqual(orderItemModifier.Id, addedModifier.Id);
      Assert.AreEqual(orderItemModifier.Product, addedModifier.Product);
      Assert.AreEqual(secondModifierAmount, addedModifier.Amount);
      Assert.AreEqual(expectedCost, addedModifier.Cost);
    }


    [Test]
    [Category(TestCategories.EnvironmentSpecific)]
    public void ChangeOrderModifierItemAmount_AmountIsZero()
    {
      var order = this.CreateOrder();
      var orderGuestItem = order.Guests.Single();
      var orderItemProductProduct = this.operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
      var orderItemProduct = this.operationService.AddOrderProductItem(
        1,
        orderItemProductProduct,
        order,
        orderGuestItem,
        null,
        this.credentials);

      var randomModifier = Rand.GetRandom(orderItemProduct.AvailableSimpleModifiers);

      var modifier1 = this.operationService.AddOrderModifierItem(
        1,
        randomModifier.Product,
        null,
        this.operationService.GetOrderById(order.Id),
        orderItemProduct,
        this.credentials);

      // Changing an existing modifier to zero is rejected with ArgumentOutOfRangeException, the
      // same as adding one with zero.
      Assert.Throws<ArgumentOutOfRangeException>(() => this.operationService.ChangeOrderModifierItemAmount(
        0,
        this.operationService.GetOrderById(order.Id),
        orderItemProduct,
        modifier1,
        this.credentials));
    }


    [Test]
    [Category(TestCategories.EnvironmentSpecific)]
    public void ChangeOrderItemGroupModifierPartAmount_AmountIsZero()
    {
      var order = this.CreateOrder();
      var orderGuestItem = order.Guests.Single();
      var orderItemProductProduct = this.operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
      var orderProductItem = this.operationService.AddOrderProductItem(
        1,
        orderItemProductProduct,
        order,
        orderGuestItem,
        null,
        this.credentials);

      // Fixed group and part, so the modifier is added as a group modifier part before its amount
      // is set to zero.
      var availableGroupModifier = this.operationService.GetProductGroupById(EnvironmentSpecificValues.ModifiersProductGroupId);
      var availableGroupModifierPart = this.operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

      var modifier = this.operationService.AddOrderModifierItem(
        1,
        availableGroupModifierPart,
        availableGroupModifier,
        this.operationService.GetOrderById(order.Id),
        orderProductItem,
        this.credentials);

      Assert.Throws<ArgumentOutOfRangeException>(() => this.operationService.ChangeOrderModifierItemAmount(
        0,
        this.operationService.GetOrderById(order.Id),
        orderProductItem,
        modifier,
        this.credentials));
    }


    /// <summary>
    /// Sequential pairs the values by position, giving two runs, (5, 400) and (123.45, 9876),
    /// instead of all four combinations.
    /// </summary>
    [Test]
    [Category(TestCategories.EnvironmentSpecific)]
    [Sequential]
    public void ChangeOrderItemProduct_DependentModifierAmount([Values(5, 123.45)] decimal productNewAmount, [Values(400, 9876)] decimal totalSum)
    {
      var modifierId = Guid.NewGuid();
      var productId = Guid.NewGuid();
      var order = this.CreateOrder();
      var orderItemProductProduct = this.operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
      var orderItemProduct = this.operationService.AddOrderProductItem(
        productId,
        1,
        orderItemProductProduct,
        order,
        order.Guests.Single(),
        null,
        this.credentials);

      var modifierProduct = this.operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);
      this.operationService.AddOrderModifierItem(
        modifierId,
        1,
        modifierProduct,
        null,
        this.operationService.GetOrderById(order.Id),
        orderItemProduct,
        this.credentials);

      // Only the parent item's amount changes; the modifier added above must follow it for the
      // order's full sum to reach the expected total.
      this.operationService.ChangeOrderCookingItemAmount(
        productNewAmount,
        orderItemProduct,
        this.operationService.GetOrderById(order.Id),
        this.credentials);
      
      var firstOrderItemProduct = (IOrderProductItem)this.operationService.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id);

      // The item's own cost is its new amount times its price, e.g. 5 × price in the first run;
      // modifier cost is covered only by the full-sum check.
      var expectedCost = productNewAmount * firstOrderItemProduct.Price;
      // Reloaded so FullSum reflects the amount change made above.
      order = this.operationService.GetOrderById(order.Id);

      Assert.AreEqual(orderItemProduct.Id, firstOrderItemProduct.Id);
      Assert.AreEqual(orderItemProduct.Product, firstOrderItemProduct.Product);
      Assert.AreEqual(expectedCost, firstOrderItemProduct.Cost);
      Assert.AreEqual(totalSum, order.FullSum);
    }


    /// <summary>
    /// Same flow with a different product and modifier; the expected totals differ from the
    /// previous test, so the modifier's amount is expected to react differently to the parent's
    /// change.
    /// </summary>
    [Test]
    [Category(TestCategories.EnvironmentSpecific)]
    [Sequential]
    public void ChangeOrderItemProduct_IndependentModifierAmount([Values(5, 123.45)] decimal productNewAmount, [Values(280, 6202.5)] decimal totalSum)
    {
      var modifierId = Guid.NewGuid();
      var productId = Guid.NewGuid();
      var order = this.CreateOrder();
      var orderItemProductProduct = this.operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
      var orderItemProduct = this.operationService.AddOrderProductItem(
        productId,
        1,
        orderItemProductProduct,
        order,
        order.Guests.Single(),
        null,
        this.credentials);

      var modifierProduct = this.operationService.GetProductById(EnvironmentSpecificValues.ContainerId);
      // The modifier is added with amount 2 here, which feeds into the expected full sums 280 and
      // 6202.5.
      this.operationService.AddOrderModifierItem(
        modifierId,
        2,
        modifierProduct,
        null,
        this.operationService.GetOrderById(order.Id),
        orderItemProduct,
        this.credentials);

      this.operationService.ChangeOrderCookingItemAmount(
        productNewAmount,
        orderItemProduct,
        this.operationService.GetOrderById(order.Id),
        this.credentials);

      var firstOrderItemProduct = (IOrderProductItem)this.operationService.GetOrderById(order.Id).Items.Single(p => p.Id == orderItemProduct.Id);

      var expectedCost = productNewAmount * firstOrderItemProduct.Price;
      order = this.operationService.GetOrderById(order.Id);

      Assert.AreEqual(orderItemProduct.Id, firstOrderItemProduct.Id);
      Assert.AreEqual(orderItemProduct.Product, firstOrderItemProduct.Product);
      Assert.AreEqual(expectedCost, firstOrderItemProduct.Cost);
      Assert.AreEqual(totalSum, order.FullSum);
    }


    [Test]
    [Category(TestCategories.EnvironmentSpecific)]
    public void DeleteOrderModifierItem()
    {
      var modifierId = Guid.NewGuid();
      var productId = Guid.NewGuid();
      var order = this.CreateOrder();
      var guest = order.Guests.Single();
      var product = this.operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
      var orderItemProduct = this.operationService.AddOrderProductItem(
        productId,
        1,
        product,
        order,
        guest,
        null,
        this.credentials);

      var randModifier = Rand.GetRandom(orderItemProduct.AvailableSimpleModifiers);
      var orderItemModifier = this.operationService.AddOrderModifierItem(
        modifierId,
        2,
        randModifier.Product,
        null,
        this.operationService.GetOrderById(order.Id),
        orderItemProduct,
        this.credentials);

      // Confirms the modifier was stored with amount 2 and that the order total includes it before
      // deletion.
      Assert.AreEqual(2, orderItemModifier.Amount);
      Assert.AreEqual(80, this.operationService.GetOrderById(order.Id).FullSum);

      // The order is reloaded so deletion works on the state that includes the new modifier.
      var savedOrder = this.operationService.GetOrderById(order.Id);
      this.operationService.DeleteOrderModifierItem(savedOrder, orderItemProduct, orderItemModifier, this.credentials);
      Assert.IsEmpty(order.Items.Where(mod => mod.Id == EnvironmentSpecificValues.ContainerId));
      // After deletion the full sum is expected to fall from 80 to 50, the total without the
      // modifier.
      Assert.AreEqual(50, this.operationService.GetOrderById(order.Id).FullSum);
    }


    [Test]
    [Category(TestCategories.EnvironmentSpecific)]
    public void DeleteOrderModifierItem_MandatoryModifier()
    {
      var productId = Guid.NewGuid();
      var modifierId = Guid.NewGuid();
      var order = this.CreateOrder();
      var guest = order.Guests.Single();
      var product = this.operationService.GetProductById(EnvironmentSpecificValues.HamburgerId);
      var modifierProduct = this.operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);
      var editSession = this.operationService.CreateEditSession();

      // Builds the item and its modifier through an edit session, then submits; the stubs are
      // mapped to created entities afterwards.
      var productStub = editSession.AddOrderProductItem(
        productId,
        1m,
        product,
        order,
        guest,
        null);

      var modifierStub = editSession.AddOrderModifierItem(
        modifierId,
        1,
        modifierProduct,
        null,
        order,
        productStub);

      // SubmitChanges returns the created entities, and Get translates each stub into the stored
      // item that the delete call needs.
      var createdEntities = this.operationService.SubmitChanges(this.credentials, editSession);

      // Deleting this modifier from the submitted item is expected to be refused as a constraint
      // violation.
      Assert.Throws<ConstraintViolationException>(() => this.operationService.DeleteOrderModifierItem(
        this.operationService.GetOrderById(order.Id),
        createdEntities.Get(productStub),
        createdEntities.Get(modifierStub),
        this.credentials));
    }


    [Test]
    [Category(TestCategories.EnvironmentSpecific)]
    public void AddOrderModifierItemWithEmptyGuid()
    {
      var order = this.CreateOrder();
      var product = this.operationService.GetProductById(EnvironmentSpecificValues.Nds10ProductId);
      var guest = order.Guests.First();

      // Both the product item addition and the modifier addition run inside the delegate; the
      // modifier call with Guid.Empty as its id is the call expected to throw.
      Assert.Throws<ArgumentOutOfRangeException>(() =>
      {
        var orderItemProduct = this.operationService.AddOrderProductItem(
          1.17m,
          product,
          order,
          guest,
          null,
          this.credentials);

        this.operationService.AddOrderModifierItem(
          Guid.Empty,
          1,
          product,
          null,
          this.operationService.GetOrderById(order.Id),
          orderItemProduct,
          this.credentials);
      });
    }


    /// <summary>
    /// Builds a new order on a random table in sections matching the fixed name, with one guest
    /// added. Every test relies on that single guest through Guests.Single(). The order stub and
    /// guest are queued in one edit session and submitted together, and Get maps the stub to the
    /// created order that is returned.
    /// </summary>
    private IOrder CreateOrder()
    {
      var table = Rand.GetRandom(this.operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));
      var editSession = this.operationService.CreateEditSession();
      var orderStub = editSession.CreateOrder(table);
      editSession.AddOrderGuest(null, orderStub);
      var addedEntities = this.operationService.SubmitChanges(this.credentials, editSession);
      var order = addedEntities.Get(orderStub);

      return order;
    }
  }
}
