/*
 * Exercises the discount card operations exposed by PluginContext.Operations: argument checks on
 * creation, creating and updating cards with either a discount type or a price category, and
 * looking cards up by number. The discount type is always the first one that is not deleted, is
 * active and can be applied by a discount card, and the price category is simply the first one
 * returned. Card numbers are a fixed prefix joined to OperationsWithClients.ApiVersion, so a
 * create test and its matching update test work on the same card. The update and search steps call
 * SearchDiscountCardByNumber once a second, up to 180 times, until the card can be found.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NUnit.Framework;

using Brarovo.Front.Api.Data.Orders;
using Brarovo.Framework.Testing;

// ReSharper disable once CheckNamespace
namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
	[TestFixture]
	public sealed class OperationsWithDiscountCards : TestFixtureBase
	{
		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithoutCardNumber()
		{
			// The card number is null while the owner and discount type are supplied, so the
			// ArgumentNullException can only come from the missing number.
			var cardDiscountType = PluginContext.Operations.GetDiscountTypes()
				.FirstOrDefault(x => !x.Deleted && x.IsActive && x.CanApplyByDiscountCard);

			Assert.Throws<ArgumentNullException>(() =>
				PluginContext.Operations.CreateDiscountCard(null, "John", null, cardDiscountType));

		}

		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithoutOwner()
		{
			var cardDiscountType = PluginContext.Operations.GetDiscountTypes()
				.FirstOrDefault(x => !x.Deleted && x.IsActive && x.CanApplyByDiscountCard);

			Assert.Throws<ArgumentNullException>(() =>
				PluginContext.Operations.CreateDiscountCard("101010", null, null, cardDiscountType));

		}

		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithoutDiscountAndPriceCategory()
		{
			// A card with neither a price category nor a discount type is expected to be refused
			// with InvalidOperationException.
			Assert.Throws<InvalidOperationException>(() =>
				PluginContext.Operations.CreateDiscountCard("101010", "John", null, null));

		}

		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithDiscountAndPriceCategory()
		{
			var priceCategory = PluginContext.Operations.GetPriceCategories().FirstOrDefault();
			var cardDiscountType = PluginContext.Operations.GetDiscountTypes()
				.FirstOrDefault(x => !x.Deleted && x.IsActive && x.CanApplyByDiscountCard);

			// The reverse rule also holds: supplying both a price category and a discount type on
			// one card is refused.
			Assert.Throws<InvalidOperationException>(() =>
				PluginContext.Operations.CreateDiscountCard("101010", "John", priceCategory, cardDiscountType));

		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeDiscountCardToDiscountAndPriceCategory()
		{
			// This prefix differs from the other tests' prefixes, so this card does not collide
			// with the cards they create and search for.
			const string cardNumber = "010104" + OperationsWithClients.ApiVersion;
			var cardDiscountType = PluginContext.Operations.GetDiscountTypes()
				.FirstOrDefault(x => !x.Deleted && x.IsActive && x.CanApplyByDiscountCard);
			var priceCategory = PluginContext.Operations.GetPriceCategories().FirstOrDefault();

			// The card is created with only a price category, which is allowed; only the later
			// update that adds a discount type as well is expected to throw.
			var discountCard = PluginContext.Operations.CreateDiscountCard(cardNumber, "John", priceCategory, null);

			Assert.Throws<InvalidOperationException>(() =>
				PluginContext.Operations.UpdateDiscountCard(discountCard.Id, "John", priceCategory, cardDiscountType));

		}

		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithDiscount()
		{
			const string cardNumber = "101013" + OperationsWithClients.ApiVersion;
			var cardDiscountType = PluginContext.Operations.GetDiscountTypes()
				.FirstOrDefault(x => !x.Deleted && x.IsActive && x.CanApplyByDiscountCard);

			var discountCard = PluginContext.Operations.CreateDiscountCard(cardNumber, "Jonathan", null, cardDiscountType);
			Assert.AreEqual(cardNumber, discountCard.CardNumber);
			Assert.AreEqual(cardDiscountType, discountCard.DiscountType);
		}

		[Test]
		[Category("Universal")]
		public void UpdateDiscountCardWithDiscount()
		{
			// The card number is the same one CreateDiscountCardWithDiscount creates, so this test
			// depends on that card already existing on the server.
			const string cardNumber = "101013" + OperationsWithClients.ApiVersion;
			var cardDiscountType = PluginContext.Operations.GetDiscountTypes()
				.FirstOrDefault(x => !x.Deleted && x.IsActive && x.CanApplyByDiscountCard);
 
			IDiscountCard discountCard = null;
			// Polls once a second for at most 180 attempts, about three minutes, breaking as soon
			// as the search returns a card.
			for (var i = 0; i < 180; i++)
			{
				discountCard = PluginContext.Operations.SearchDiscountCardByNumber(cardNumber);
				if (discountCard != null)
				{
					break;
				}
				System.Threading.Thread.Sleep(1000);
			}

			// Keeps the same owner name and swaps no fields other than the discount type, then
			// checks that the number and discount type come back unchanged.
			var updateDiscountCard = PluginContext.Operations.UpdateDiscountCard(discountCard.Id, "Jonathan", null, cardDiscountType);
			Assert.AreEqual(cardNumber, updateDiscountCard.CardNumber);
			Assert.AreEqual(cardDiscountType, updateDiscountCard.DiscountType);
		}

		[Test]
		[Category("Universal")]
		public void CreateDiscountCardWithPriceCategory()
		{
			const string cardNumber = "101014" + OperationsWithClients.ApiVersion;
			var priceCategory = PluginContext.Operations.GetPriceCategories().FirstOrDefault();

			var discountCard = PluginContext.Operations.CreateDiscountCard(cardNumber, "Janette", priceCategory, null);
			Assert.AreEqual(cardNumber, discountCard.CardNumber);
			
		}

		[Test]
		[Category("Universal")]
		public void UpdateDiscountCardWithPriceCategory()
		{
			const string cardNumber = "101014" + OperationsWithClients.ApiVersion;
			var priceCategory = PluginContext.Operations.GetPriceCategories().FirstOrDefault();

			// Only one lookup is made here, with no polling; if the card is not found, the block
			// is skipped and the test asserts nothing.
			var discountCard = PluginContext.Operations.SearchDiscountCardByNumber(cardNumber);
			if (discountCard != null)
			{
				var updateDiscountCard = PluginContext.Operations.UpdateDiscountCard(discountCard.Id, "Janette",
					priceCategory, null);
				Assert.AreEqual(cardNumber, updateDiscountCard.CardNumber);
			}
		}

		[Ignore("")]
		[Description("RMS-44017")]
		[Test]
		[Category("Universal")]
		[TestCaseSource(nameof(InvalidCardNumbers))]
		public void CreateDiscountCard_InvalidCardNumbers(string invalidCardNumber)
		{
			var cardDiscountType = PluginContext.Operations.GetDiscountTypes()
				.FirstOrDefault(x => !x.Deleted && x.IsActive && x.CanApplyByDiscountCard);

			// Each value from InvalidCardNumbers is expected to be rejected with
			// ArgumentOutOfRangeException; the Ignore attribute makes NUnit skip this test.
			Assert.Throws<ArgumentOutOfRangeException>(() =>
				PluginContext.Operations.CreateDiscountCard(invalidCardNumber, "Shannon", null, cardDiscountType));
		}

		[Test]
		[Category("Universal")]
		public void SearchDiscountCardWithDiscount()
		{
			const string cardNumber = "101015" + OperationsWithClients.ApiVersion;
			var cardDiscountType = PluginContext.Operations.GetDiscountTypes()
				.FirstOrDefault(x => !x.Deleted && x.IsActive && x.CanApplyByDiscountCard);

			IDiscountCard discountCard = null;
			// The returned card is not kept; the test instead checks that search finds the card
			// and reports the same discount type and owner.
			PluginContext.Operations.CreateDiscountCard(cardNumber, "Jonathan", null, cardDiscountType);

			for (var i = 0; i < 180; i++)
			{
				discountCard = PluginContext.Operations.SearchDiscountCardByNumber(cardNumber);
				if (discountCard != null)
				{
					break;
				}
				System.Threading.Thread.Sleep(1000);
			}
			
			// NotNull fails here if all 180 polls missed the card, before the property checks run.
			Assert.NotNull(discountCard);
			Assert.AreEqual(cardDiscountType, discountCard.DiscountType);
			Assert.AreEqual("Jonathan", discountCard.OwnerName);
		}

		[Test]
		[Category("Universal")]
		public void SearchDiscountCardWithPriceCategory()
		{
			const string cardNumber = "101016" + OperationsWithClients.ApiVersion;
			var priceCategory = PluginContext.Operations.GetPriceCategories().FirstOrDefault();

			PluginContext.Operations.CreateDiscountCard(cardNumber, "Jonathan", priceCategory, null);
			IDiscountCard discountCard = null;

			for (var i = 0; i < 180; i++)
			{
				discountCard = PluginContext.Operations.SearchDiscountCardByNumber(cardNumber);
				if (discountCard != null)
				{
					break;
				}
				System.Threading.Thread.Sleep(1000);
			}
			
			Assert.NotNull(discountCard);
			Assert.AreEqual(priceCategory, discountCard.PriceCategory);
			Assert.AreEqual("Jonathan", discountCard.OwnerName);
		}

		/// <summary>
		/// Covers strings with leading symbols, owner names, a five-digit number, an empty string
		/// and a single space, and expects every one to yield null rather than an exception.
		/// </summary>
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
			var searchText = searchString;
			var cardNumber = searchText;

			Assert.IsNull(PluginContext.Operations.SearchDiscountCardByNumber(cardNumber));
		}

		[Test]
		[Category("Universal")]
		public void SearchInvalidDiscountCard()
		{
			// This number has no ApiVersion suffix, unlike the numbers the other tests create, and
			// is expected not to match any card.
			const string cardNumber = "101017";
			Assert.IsNull(PluginContext.Operations.SearchDiscountCardByNumber(cardNumber));
		}

		/// <summary>
		/// Supplies the empty string, a single space, a random 61-character numeric string and a
		/// random 7-character Latin-1 string.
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
