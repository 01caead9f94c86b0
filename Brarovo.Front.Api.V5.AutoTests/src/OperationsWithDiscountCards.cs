using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
	/// <summary>
	/// Тестирует работу класса <see cref = "Brarovo.Front.Api.V5.IOperationService" />
	/// </summary>
	/// <remarks>
	/// Требования к окружению
	/// - наличие в системе активных типов скидок, применяемых по дисконтной карте (они будут использоваться для создания новых дисконтных карт)
	/// </remarks>
	[TestFixture]
	public sealed class OperationsWithDiscountCards : TestFixtureBase
	{
		/// <summary>
		/// Resolved afresh in SetUp rather than at construction, so each test gets the service from
		/// the current ServiceProvider instance.
		/// </summary>
		private IOperationService operationService;

		protected override void SetUp()
		{
			this.operationService = ServiceProvider.Instance.GetService<IOperationService>();
		}
		
		#region CreateOrUpdateDiscountCard – благодаря именно этому методу можно создавать новую карты с типом скидки либо с категорией цен

		/// <summary>
		/// Обработка создания дисконтной карты без номера
		/// </summary>
		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithoutCardNumber()
		{
			// Picks the first discount type that is not deleted, is active and can be applied by
			// card; this relies on the fixture's environment requirement, otherwise the value is
			// null.
			IDiscountType cardDiscountType = this.operationService.GetDiscountTypes()
			                                     .FirstOrDefault(x => x.Deleted == false && x.IsActive && x.CanApplyByDiscountCard);

			// Only the missing number must trigger ArgumentNullException here; owner and discount
			// type are valid, so a null discount type from the environment would mask the intended
			// failure.
			Assert.Throws<ArgumentNullException>(
				() => this.operationService.CreateOrUpdateDiscountCard(null, "John", null, cardDiscountType));
		}

		/// <summary>
		/// Обработка создания дисконтной карты без владельца
		/// </summary>
		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithoutOwner()
		{
			IDiscountType cardDiscountType = this.operationService.GetDiscountTypes()
			                                     .FirstOrDefault(x => x.Deleted == false && x.IsActive && x.CanApplyByDiscountCard);

			// Card number is valid and the discount type is supplied, so the null owner is the
			// only cause for ArgumentNullException.
			Assert.Throws<ArgumentNullException>(
				() => this.operationService.CreateOrUpdateDiscountCard("101010", null, null, cardDiscountType));
		}

		/// <summary>
		/// Создание без указания категории цен и типа скидки
		/// </summary>
		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithoutDiscountAndPriceCategory()
		{
			// Neither a price category nor a discount type is given; the card needs exactly one of
			// them, so InvalidOperationException is expected.
			Assert.Throws<InvalidOperationException>(
				() => this.operationService.CreateOrUpdateDiscountCard("101010", "John", null, null));
		}

		/// <summary>
		/// Создание одновременно с категорией цен и типом скидки
		/// </summary>
		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithDiscountAndPriceCategory()
		{
			IPriceCategory priceCategory = this.operationService.GetPriceCategories().FirstOrDefault();
			IDiscountType cardDiscountType = this.operationService.GetDiscountTypes()
			                                     .FirstOrDefault(x => x.Deleted == false && x.IsActive && x.CanApplyByDiscountCard);

			// Supplying both a price category and a discount type is rejected just like supplying
			// neither.
			Assert.Throws<InvalidOperationException>(
				() => this.operationService.CreateOrUpdateDiscountCard("101010", "John", priceCategory, cardDiscountType));
		}

		/// <summary>
		/// Нормальное создания карточки без категории цен
		/// </summary>
		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithDiscount()
		{
			IDiscountType cardDiscountType = this.operationService.GetDiscountTypes()
			                                     .FirstOrDefault(x => x.Deleted == false && x.IsActive && x.CanApplyByDiscountCard);

			// Each success test uses its own card number, so cards created by other tests do not
			// collide with it.
			IDiscountCard card = this.operationService.CreateOrUpdateDiscountCard("101011", "Jonathan", null, cardDiscountType);

			Assert.AreEqual("101011", card.CardNumber);
			// Checks that the card keeps the discount type it was created with, not just its
			// number.
			Assert.AreEqual(cardDiscountType, card.DiscountType);
		}

		/// <summary>
		/// Нормальное создания карточки без типа скидки
		/// </summary>
		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithPriceCategory()
		{
			IPriceCategory priceCategory = this.operationService.GetPriceCategories().FirstOrDefault();

			// The first price category is used; if none exist, the null price category and null
			// discount type lead to the "neither" case instead.
			IDiscountCard card = this.operationService.CreateOrUpdateDiscountCard("101012", "Janette", priceCategory, null);

			Assert.AreEqual("101012", card.CardNumber);
		}

		/// <summary>
		/// Обработка создания и изменения дисконтной карты с некорректным номером
		/// </summary>
		/// <remarks>
		/// RMS-44017 - Неверная валидация номера дисконтной карты при изменении карты
		/// </remarks>
		[Ignore("")]
		[Description("RMS-44017")]
		[Test]
		[Category("Universal")]
		[TestCaseSource("InvalidCardNumbers")]
		public void CreateDiscountCard_InvalidCardNumbers(string invalidCardNumber)
		{
			IDiscountType cardDiscountType = this.operationService.GetDiscountTypes()
			                                     .FirstOrDefault(x => x.Deleted == false && x.IsActive && x.CanApplyByDiscountCard);

			// Each value from InvalidCardNumbers must be rejected with
			// ArgumentOutOfRangeException.
			Assert.Throws<ArgumentOutOfRangeException>(
				() => this.operationService.CreateOrUpdateDiscountCard(invalidCardNumber, "Shannon", null, cardDiscountType));
		}

		/// <summary>
		/// Bounds are 1 to 60 characters: the empty string is below the minimum, and 61 digits is
		/// one over the maximum.
		/// </summary>
		private static IEnumerable<string> InvalidCardNumbers()
		{
			/* RMS-44038: max length = 60, min length = 1 */
			yield return "";
			// A single space tests that a blank number counts as empty, not as one character.
			yield return " ";
			yield return Rand.GetRandomStringNumber(61);
			// Seven Latin characters are within the length bounds, so this case checks the allowed
			// characters rather than the length.
			yield return Rand.GetRandomStringLatin1(7);
		}

		#endregion
	}
}
