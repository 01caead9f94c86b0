/*
 * NUnit tests drive the discount-card operations of the IOperationService resolved in SetUp: they
 * check that creation rejects a missing number or owner, and a card with neither or both of a
 * price category and a discount type, then create, update and search cards. Card numbers are a
 * fixed prefix plus OperationsWithClients.ApiVersion, and update tests look up the card that a
 * create test with the same prefix made, so they depend on that test having run first. The search
 * and update-with-discount tests poll SearchDiscountCardByNumber until the card is returned.
 */
namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;

	using NUnit.Framework;

	using Brarovo.Front.Api.Data.Orders;
	using Brarovo.Framework.Common;
	using Brarovo.Framework.Testing;

	/// <summary>
	/// Тестирование работы с дисконтными картами
	/// </summary>
	[TestFixture]
	public sealed class OperationsWithDiscountCards : TestFixtureBase
	{
		private IOperationService operationService;
		private Api.Data.Security.ICredentials credentials;

		/// <summary>
		/// Every test dereferences operationService, so each relies on this assignment having run
		/// before it.
		/// </summary>
		protected override void SetUp()
		{
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
		}

		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithoutCardNumber()
		{
			// Takes the first discount type that is not deleted, is active and can be applied by a
			// discount card; the result is null if none matches.
			var cardDiscountType = operationService.GetDiscountTypes().FirstOrDefault(x =>
				!x.Deleted && x.IsActive && x.CanApplyByDiscountCard);
			Assert.Throws<ArgumentNullException>(() =>
				operationService.CreateDiscountCard(null, "John", null, cardDiscountType));
		}

		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithoutOwner()
		{
			var cardDiscountType = operationService.GetDiscountTypes().FirstOrDefault(x =>
				!x.Deleted && x.IsActive && x.CanApplyByDiscountCard);
			Assert.Throws<ArgumentNullException>(() =>
				operationService.CreateDiscountCard("101010", null, null, cardDiscountType));
		}

		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithoutDiscountAndPriceCategory()
		{
			// With neither a price category nor a discount type, creation must fail; the cast
			// gives the null literal the discount-type parameter type.
			Assert.Throws<InvalidOperationException>(() =>
				operationService.CreateDiscountCard("101010", "John", null, (IDiscountType)null));
		}

		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithDiscountAndPriceCategory()
		{
			var priceCategory = operationService.GetPriceCategories().FirstOrDefault();
			var cardDiscountType = operationService.GetDiscountTypes().FirstOrDefault(x =>
				!x.Deleted && x.IsActive && x.CanApplyByDiscountCard);
			// Supplying both a price category and a discount type is also expected to throw, so a
			// card carries one or the other.
			Assert.Throws<InvalidOperationException>(() =>
				operationService.CreateDiscountCard("101010", "John", priceCategory, cardDiscountType));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeDiscountCardToDiscountAndPriceCategory()
		{
			var cardNumber = "010104" + OperationsWithClients.ApiVersion;
			var cardDiscountType = operationService.GetDiscountTypes().FirstOrDefault(x =>
				!x.Deleted && x.IsActive && x.CanApplyByDiscountCard);
			var priceCategory = operationService.GetPriceCategories().FirstOrDefault();
			// The card is first created with only a price category, so the later update is what
			// tries to add the discount type on top of it.
			var discountCard = operationService.CreateDiscountCard(cardNumber, "John", priceCategory, null);
			Assert.Throws<InvalidOperationException>(() => operationService.UpdateDiscountCard(discountCard.Id, cardNumber, "John", priceCategory, cardDiscountType));
		}

		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithDiscount()
		{
			// Appending ApiVersion makes the number differ for each version value;
			// UpdateDiscountCardWithDiscount reuses this same number.
			var cardNumber = "101013" + OperationsWithClients.ApiVersion;
			var cardDiscountType = operationService.GetDiscountTypes().FirstOrDefault(x =>
				!x.Deleted && x.IsActive && x.CanApplyByDiscountCard);
			
			var discountCard = operationService.CreateDiscountCard(cardNumber, "Jonathan", null, cardDiscountType);
			Assert.AreEqual(cardNumber, discountCard.CardNumber);
			Assert.AreEqual(cardDiscountType, discountCard.DiscountType);
		}

		[Test]
		[Category("Universal")]
		public void UpdateDiscountCardWithDiscount()
		{
			var cardNumber = "101013" + OperationsWithClients.ApiVersion;
			var cardDiscountType = operationService.GetDiscountTypes().FirstOrDefault(x =>
				!x.Deleted && x.IsActive && x.CanApplyByDiscountCard);
			IDiscountCard discountCard = null;
			// Up to 180 attempts one second apart, so the wait can last about three minutes before
			// giving up.
			for (int i = 0; i < 180; i++)
			{
				discountCard = operationService.SearchDiscountCardByNumber(cardNumber);
				if (discountCard != null)
				{
					break;
				}
				Thread.Sleep(1000);
			}
			// If the card was never found, discountCard is still null here and this line throws
			// NullReferenceException instead of a test assertion failing.
			var newDiscountCard = operationService.UpdateDiscountCard(discountCard.Id, cardNumber, "Jonathan", null, cardDiscountType);
			
			Assert.AreEqual(cardNumber, newDiscountCard.CardNumber);
			Assert.AreEqual(cardDiscountType, newDiscountCard.DiscountType);
		}

		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithPriceCategory()
		{
			var cardNumber = "101014" + OperationsWithClients.ApiVersion;
			var priceCategory = operationService.GetPriceCategories().FirstOrDefault();
			var discountCard = operationService.CreateDiscountCard(cardNumber, "Janette", priceCategory, null);
			Assert.AreEqual(cardNumber, discountCard.CardNumber);
		}

		[Test]
		[Category("Universal")]
		public void UpdateDiscountCardWithPriceCategory()
		{
			var cardNumber = "101014" + OperationsWithClients.ApiVersion;
			var priceCategory = operationService.GetPriceCategories().FirstOrDefault();
			// There is no polling here, and when the search returns null the test ends without any
			// assertion and passes.
			var discountCard = operationService.SearchDiscountCardByNumber(cardNumber);
			if (discountCard != null)
			{
				var updatedDiscountCard = operationService.UpdateDiscountCard(discountCard.Id, cardNumber, "Janette", priceCategory, null);
				Assert.AreEqual(cardNumber, updatedDiscountCard.CardNumber);
			}
		}

		[Ignore("")]
		[Description("RMS-44017")]
		[Test]
		[Category("Universal")]
		[TestCaseSource("InvalidCardNumbers")]
		public void CreateDiscountCard_InvalidCardNumbers(string invalidCardNumber)
		{
			var cardDiscountType = operationService.GetDiscountTypes().FirstOrDefault(x =>
				!x.Deleted && x.IsActive && x.CanApplyByDiscountCard);
			Assert.Throws<ArgumentOutOfRangeException>(() =>
				operationService.CreateDiscountCard(invalidCardNumber, "Shannon", null, cardDiscountType));
		}

		[Test]
		[Category("Universal")]
		public void SearchDiscountCardWithDiscount()
		{
			var cardNumber = "101015" + OperationsWithClients.ApiVersion;
			var cardDiscountType = operationService.GetDiscountTypes().FirstOrDefault(x =>
				!x.Deleted && x.IsActive && x.CanApplyByDiscountCard);
			IDiscountCard discountCard = null;
			// The created card is not kept; the test checks what search returns, not what creation
			// returns.
			operationService.CreateDiscountCard(cardNumber, "Jonathan", null, cardDiscountType);
			for (int i = 0; i < 180; i++)
			{
				discountCard = operationService.SearchDiscountCardByNumber(cardNumber);
				if (discountCard != null)
				{
					break;
				}
				Thread.Sleep(1000);
			}
			// NotNull comes first so that a card that never appeared reports as a failed assertion
			// rather than a null dereference on the next lines.
			Assert.NotNull(discountCard);
			Assert.AreEqual(cardDiscountType, discountCard.DiscountType);
			Assert.AreEqual("Jonathan", discountCard.OwnerName);
		}

		[Test]
		[Category("Universal")]
		public void SearchDiscountCardWithPriceCategory()
		{
			var cardNumber = "101016" + OperationsWithClients.ApiVersion;
			var priceCategory = operationService.GetPriceCategories().FirstOrDefault();
			operationService.CreateDiscountCard(cardNumber, "Jonathan", priceCategory, null);
			IDiscountCard discountCard = null;
			for (int i = 0; i < 180; i++)
			{
				discountCard = operationService.SearchDiscountCardByNumber(cardNumber);
				if (discountCard != null)
				{
					break;
				}
				Thread.Sleep(1000);
			}
			Assert.NotNull(discountCard);
			Assert.AreEqual(priceCategory, discountCard.PriceCategory);
			Assert.AreEqual("Jonathan", discountCard.OwnerName);
		}

		[Test]
		[Category("Universal")]
		[TestCase("%101012")]
		[TestCase("Jonathan")]
		[TestCase("John")]
		[TestCase("$101012")]
		[TestCase("10101")]
		[TestCase("")]
		[TestCase(" ")]
		public void SearchNotExistDiscountCard(string searchString)
		{
			// Each case, including the empty and whitespace strings, must make the search return
			// null.
			var cardNumber = searchString;
			Assert.IsNull(operationService.SearchDiscountCardByNumber(cardNumber));
		}

		[Test]
		[Category("Universal")]
		public void SearchInvalidDiscountCard()
		{
			// The bare prefix without the ApiVersion suffix is expected to match no card.
			var cardNumber = "101017";
			Assert.IsNull(operationService.SearchDiscountCardByNumber(cardNumber));
		}

		/// <summary>
		/// Supplies the cases for CreateDiscountCard_InvalidCardNumbers: empty, a single space, and
		/// two random strings produced by Rand with arguments 61 and 7; the random values change on
		/// every run.
		/// </summary>
		private static IEnumerable<string> InvalidCardNumbers()
		{
			yield return "";
			yield return " ";
			yield return Rand.GetRandomStringNumber(61);
			yield return Rand.GetRandomStringLatin1(7);
		}
	}
}
