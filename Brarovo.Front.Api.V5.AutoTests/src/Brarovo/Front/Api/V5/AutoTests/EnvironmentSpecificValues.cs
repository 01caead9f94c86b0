/*
 * Holds the identifiers, names, prices, tax percents, PINs and card numbers that the tests use to
 * find and check objects configured on one particular server. The values are grouped by object: a
 * Guid names the entity, and the constants after it give the name, price, percent or amount the
 * tests expect. Nothing is computed, so every value must match that server's configuration, and
 * moving the tests to another server means editing them here. Most members are const or static
 * readonly. Several tax percents, the card numbers, LargeCoffeeId and the phone list are plain
 * mutable statics, so an assignment in one test carries over to every later test in the same
 * process.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.DataTransferObjects;

namespace Brarovo.Front.Api.V5.AutoTests
{
	// Этот файл содержит в себе значения, которые варьируются от сервера к серверу, т.е. задаются индивидуально в конфигурации RMS.
	// Например, GUID'ы и имена продуктов, модификаторов, бульонов, акций.
	// Если на сервере для проведения автотестов необходимо что-то задать индивидуально - делаем это здесь. 

	/// <summary>
	/// Значения, специфичные для конкретного сервера
	/// </summary>
	internal static class EnvironmentSpecificValues
	{
		/// <summary>
		/// PINs are strings, not numbers, so their exact text is what the tests use. Only the admin
		/// and waiter PINs have a matching name here.
		/// </summary>
		public const string AdminPin = "777";
		public const string AdminName = "7 Админ";
		public const string WaiterPin = "111";
		public const string WaiterName = "1 Официант";
		public const string ManagerPin = "444";
		public const string Manager2Pin = "333";

		/// <summary>
		/// Only the first supplier has a name. The second is known by its Guid alone.
		/// </summary>
		public static readonly Guid FirstSupplierId = new Guid("E1A16DC5-59FB-4B13-9F87-374A2582E1C5");
		public const string FirstSupplierName = "Поставщик1";
		public static readonly Guid SecondSupplierId = new Guid("59326AA8-EB57-480F-A1A0-16B711416966");

		public const string VipGuestName = "Vip гость";

		/// <summary>
		/// Sections are given by display name only, with no Guid.
		/// </summary>
		public const string RoomSection = "Зал";
		public const string BarSection = "Бар";
		public const string VerandahSection = "Веранда";

		public static readonly Guid SausageId = new Guid("1F1730E8-A2C9-4E3E-B239-E38B28B1D0A5");
		public const string SausageName = "Товар Колбаса";
		/// <summary>
		/// The m suffix makes this a decimal literal. Prices written without it, such as
		/// MashedPotatoesPrice = 50, are int literals that convert implicitly to decimal with the
		/// same value.
		/// </summary>
		public const decimal SausagePrice = 100m;
		/// <summary>
		/// A null percent keeps "no rate set" apart from a real 0 percent rate. The products below
		/// carry 10 and 20 percent.
		/// </summary>
		public static decimal? SausageTaxPercent = null;

		public static readonly Guid Nds10ProductId = new Guid("46B256EF-DAE6-4D71-BD94-D849FC506781");
		public static decimal? Nds10ProductTaxPercent = 10m;

		public static readonly Guid Nds20ProductId = new Guid("E4143694-E0C6-4F81-86C8-6F65FF5B1670");
		public static decimal? Nds20ProductTaxPercent = 20m;

		/// <summary>
		/// Several dishes below have only a Guid, because the tests need no name or price for them.
		/// </summary>
		public static readonly Guid SandwichId = new Guid("57CDBCE4-BEF0-4D4B-8741-5C152D321DB7");

		public static readonly Guid BaguetteId = new Guid("A8A4ECB2-E92D-4309-B67C-A3E04D08C630");

		public static readonly Guid HamburgerId = new Guid("EE6E0678-F316-4D68-AF84-9278F20D696B");

		public static readonly Guid CheeseburgerId = new Guid("594AFAA1-56C6-4AC6-8C56-35D26666CAB6");


		public static readonly Guid MashedPotatoesId = new Guid("9C01C5F0-3A7A-4172-B576-E26F8C13AA86");
		public const decimal MashedPotatoesPrice = 50;
		public static readonly Guid PizzaMargheritaId = new Guid("88270A97-950B-4996-9916-2413864803B1");
		public static readonly Guid FlyerDishId = new Guid("2CA14091-DBD7-4D3B-825E-5F66A9F29F03");

		public static readonly Guid MayonnaiseId = new Guid("04B9FB02-5758-4FA8-8EB9-2DBF12B60184");
		public const string MayonnaiseName = "Мод. Майонез";
		public const decimal MayonnaisePrice = 10;

		public static readonly Guid KetchupId = new Guid("6525AB17-C46D-442F-B027-7C02FD540FAC");

		public static readonly Guid ContainerId = new Guid("31193748-1A2A-4E16-B865-EB0E9E297679");
		public const decimal ContainerPrice = 15;
		public static readonly Guid PaperNapkinId = new Guid("FA08A989-9C5A-4B37-BF72-316C8DBE5604");
		public const string PaperNapkinName = "Бумажная салфетка";
		public const decimal PaperNapkinPrice = 3;
		
		/// <summary>
		/// The bar-section modifier has an id, a name, a price of 20 and no tax percent.
		/// </summary>
		public static readonly Guid ModifierFromBarSectionId = new Guid("6FF96086-D307-4163-B043-5B1625BF4D33");
		public const string ModifierFromBarSectionName = "модификатор из бара";
		public const decimal ModifierFromBarSectionPrice = 20m;
		/// <summary>
		/// This percent is readonly, unlike the product tax percents above, which can be
		/// reassigned.
		/// </summary>
		public static readonly decimal? ModifierFromBarSectionTaxPercent = null;

		/// <summary>
		/// The kitchen-section modifier is known only by its name and price. It has no Guid here.
		/// </summary>
		public const string ModifierFromKitchenSectionName = "модификатор из кухни";
		public const decimal ModifierFromKitchenSectionPrice = 30m;

		public static readonly Guid ModifierWithNdsId = new Guid("543CF2E1-CB83-4559-8E96-6A9F7B22CCCE");
		public static readonly decimal? ModifierWithNdsTaxPercent = 10;

		public static readonly Guid BilliardsId = new Guid("27CABABA-4B6E-4AB8-9200-A620E4620955");
		public const decimal BilliardsPrice = 1000;
		public static decimal? BilliardsTaxPercent = null;

		public static readonly Guid TimePayServiceId = new Guid("97CDAF62-7D1F-46D4-BAA2-51C173973133");
		public static decimal? TimePayServiceTaxPercent = 20;

		public static readonly Guid TimePayServiceWithAutoprintId = new Guid("2DAF82A2-AB86-4899-BE30-2D4EE71D2C48");
		public static decimal? TimePayServiceWithAutoprintTaxPercent = null;

		public static readonly Guid DishIsNotOnSaleId = new Guid("8B1220C7-E3D9-423A-8111-13366D8B1834");

		public static readonly Guid AutoPrintedDishId = new Guid("8FA6B0D6-ABD4-4CEE-92E9-309AD9A5AC27");

		public static readonly Guid DeletedDishId = new Guid("B6972E34-5074-41B8-9A99-1E508AD0E940");

		public static readonly Guid OpenPriceDishId = new Guid("74d2a105-95c6-478c-b26f-a5f6c174576b");
		/// <summary>
		/// A default price of 0 means a test has to supply the price itself for this dish.
		/// </summary>
		public const decimal OpenPriceDishDefaultPrice = 0;

		public static readonly Guid RateId = new Guid("A7CB2B69-473F-411A-91D0-08EC94D7E9C5");

		public static readonly Guid MeatPizzaId = new Guid("9A332764-D27D-45F7-90D6-D9EC6C34F4A2");

		public static decimal? MeatPizzaTaxPercent = 10;

		public static readonly Guid CoffeeId = new Guid("5DCCD9DC-9FDD-44E7-9101-5483D6FF3AF5");
		public const string CoffeeName = "Кофе";

		public static readonly Guid VegetarianPizzaId = new Guid("DCDAAF54-8A3E-4B8A-A984-87555D26D715");
		/// <summary>
		/// There is one price per size, 230, 240 and 250, from small to large. These line up with
		/// the size names SmallSize, MiddleSize and LargeSize further down.
		/// </summary>
		public const decimal VegetarianPizzaSmallPrice = 230;
		public const decimal VegetarianPizzaMiddlePrice = 240;
		public const decimal VegetarianPizzaLargePrice = 250;
		public static decimal? VegetarianPizzaTaxPercent = null;

		public static readonly Guid ThinPastryId = new Guid("50A06A41-8723-451D-A7FE-C22AC894266B");
		public const string ThinPastryName = "Тонкое";
		/// <summary>
		/// Default amounts are 1 for every topping here except TomatoesDefaultAmount, which is 2.
		/// </summary>
		public const int ThinPastryDefaultAmount = 1;

		public static readonly Guid StandardCheeseId = new Guid("91114594-E238-410B-98C3-D39EF752A48B");
		public const string StandardCheeseName = "Стандартный сыр";

		/// <summary>
		/// Double cheese, onion, olives, pepper and tomatoes have a name and default amount but no
		/// Guid.
		/// </summary>
		public const string DoubleCheeseName = "Двойной сыр";
		public const int DoubleCheeseDefaultAmount = 1;

		public static readonly Guid CervelatId = new Guid("CEEF4678-3C73-4F75-95B5-F72CF5228982");
		public const string CervelatName = "Сервелат";

		public const string OnionName = "Лук";
		public const int OnionDefaultAmount = 1;

		public const string OlivesName = "Маслины";
		public const int OlivesDefaultAmount = 1;

		public const string PepperName = "Перец болгарский";
		public const int PepperDefaultAmount = 1;

		public const string TomatoesName = "Помидоры";
		public const int TomatoesDefaultAmount = 2;

		/// <summary>
		/// These product groups pair each Guid with the group name the server holds for it.
		/// </summary>
		public static readonly Guid ModifiersProductGroupId = new Guid("718A8093-4985-4985-9339-00CAA9CAB7EB");
		public const string ModifiersProductGroupName = "Модификаторы";

		public static readonly Guid CheeseGroupId = new Guid("658A005D-C3FB-445B-AB0C-E346B80535DF");
		public const string CheeseGroupName = "Сыр";

		public static readonly Guid PastryGroupId = new Guid("17D75336-5402-4A13-AAE1-509FF00F84F2");
		public const string PastryGroupName = "Тесто";

		public static readonly Guid MeatToppingsForPizzaId = new Guid("9D5C0B22-F3F0-4AE3-93BA-582BE3969788");
		public const string MeatToppingsForPizzaName = "Топпинги пиццы мясные";

		/// <summary>
		/// The size names are shared by the vegetarian pizza prices above.
		/// </summary>
		public const string SmallSize = "Малая";
		public const string MiddleSize = "Средняя";
		public const string LargeSize = "Большая";

		/// <summary>
		/// Unlike the other Guids, this one is not readonly, so any code can replace it at run
		/// time.
		/// </summary>
		public static Guid LargeCoffeeId = new Guid("F250CA67-4708-4BB2-8AC9-298F27A59E8D");
		/// <summary>
		/// The large coffee has its own size name, separate from the pizza sizes.
		/// </summary>
		public const string LargeCoffeeSize = "Большой";

		/// <summary>
		/// These three type ids come without names or amounts.
		/// </summary>
		public static readonly Guid WithoutWritingOffTypeId = new Guid("471E15A1-B635-A7B1-8886-1514364D11A8");
		public static readonly Guid WithWritingOffTypeId = new Guid("3F578008-81F7-ACE3-2462-4360CA311B43");
		public static readonly Guid ByFlyerTypeId = new Guid("BBF56132-B205-4F05-A800-39CF2393A0C1");

		public static readonly Guid DiscountFiftyId = new Guid("185CC26E-93D1-4E41-8A8F-67E2BF165921");
		/// <summary>
		/// This is a percent, not a sum. Applied to SausagePrice, 50 percent of 100 gives 50 off.
		/// </summary>
		public const decimal DiscountFiftyPercent = 50;

		public static readonly Guid DiscountForPizzaId = new Guid("4A750795-60A3-49BE-8592-55D22A283160");
		public const decimal DiscountForPizzaPercent = 30;

		public static readonly Guid FixDiscountFiftyRubId = new Guid("b202214c-b1b3-4062-9254-f28ae8d62e6d");
		/// <summary>
		/// This value is a fixed sum of 50 rather than a percent. FixIncreaseHundredRubSum works
		/// the same way, as a sum of 100.
		/// </summary>
		public const decimal FixDiscountFiftyRubSum = 50;

		/// <summary>
		/// The free discount and the free increase further down have no preset percent or sum.
		/// </summary>
		public static readonly Guid FreeDiscountId = new Guid("96595fb2-1506-4f29-8a7a-966d809f3dbe");

		public static readonly Guid SelectiveDiscountId = new Guid("24BA0F0A-BF6C-4B48-8EF8-3588C910B1E9");
		public const decimal SelectiveDiscountPercent = 25;

		public static readonly Guid FlyerId = new Guid("84780DE5-B0C7-48A8-8013-89C0A1DBF21C");

		public static readonly Guid IncreaseHundredId = new Guid("A45610B7-ACB7-40EC-9797-50ED3A984C10");
		/// <summary>
		/// Increases use the same id-and-percent pattern as discounts. A 100 percent increase on a
		/// price of 100 gives 100 more.
		/// </summary>
		public const decimal IncreaseHundredPercent = 100;

		public static readonly Guid IncreaseSixtyId = new Guid("FC134EA0-A49C-49FF-9711-C501F566237F");
		public const decimal IncreaseSixtyPercent = 60;

		public static readonly Guid FixIncreaseHundredRubId = new Guid("8baa4e66-d188-439e-bdec-89497b49c01e");
		public const decimal FixIncreaseHundredRubSum = 100;

		public static readonly Guid FreeIncreaseId = new Guid("a9c0768a-70eb-4249-9cd7-6365af0e43cc");

		public static readonly Guid SelectiveIncreaseId = new Guid("0531D85A-9923-48D0-818B-A2ED72929B8E");
		public const decimal SelectiveIncreasePercent = 30;

		public static readonly Guid HallDiscountId = new Guid("973064a2-8c9b-4d57-914f-454a4241397f");
		public const decimal HallDiscountPercent = 10;

		/// <summary>
		/// The deleted and disabled discounts still keep their percents, 15 and 20, next to their
		/// ids.
		/// </summary>
		public static readonly Guid DeletedDiscountId = new Guid("4ADC49D7-6DE2-42EC-9E99-4766B1FD5488");
		public const decimal DeletedDiscountPercent = 15;

		public static readonly Guid DisableDiscountId = new Guid("C71CA754-4B36-4904-929E-3A07866BB0E3");
		public const decimal DisableDiscountPercent = 20;

		public static readonly Guid OnlyDeliveryDiscountId = new Guid("9E3327A3-CB55-4C2D-9362-71315BAFA2DB");
		/// <summary>
		/// This constant's name drops the "Discount" word that the matching id carries.
		/// </summary>
		public const decimal OnlyDeliveryPercent = 5;

		// прибавки
		public static readonly Guid IncreaseTenId = new Guid("85a0b8b0-3b99-498d-a834-4604e509552a");
		/// <summary>
		/// This 10 percent increase belongs with the "прибавки" group above.
		/// </summary>
		public const decimal IncreaseTenPercent = 10;

		public static readonly Guid DiscountCardAutoTestId = new Guid("A1030BAA-32A7-4594-A47C-97499727F01D");
		/// <summary>
		/// Card numbers are mutable static strings paired with readonly card Guids.
		/// </summary>
		public static string DiscountCardAutoTestNumber = "3454";

		public static readonly Guid DiscountCardPriceCategoryId = new Guid("BAECCC7B-2FC5-43CE-A4B4-766DAAC9BF21");
		public static string DiscountCardPriceCategoryNumber = "4454";

		public static readonly Guid DiscountCardAsteriskAndQuestionSymbolId = new Guid("5D823F7F-E20C-4288-A1AB-186B18668352");
		/// <summary>
		/// The value contains a literal '*' and '?' as ordinary characters. C# gives them no
		/// special meaning in a string.
		/// </summary>
		public static string DiscountCardAsteriskAndQuestionSymboNumber = "4*47?6";

		/// <summary>
		/// Only the common order type has a name here. The other order types below are known by
		/// Guid alone.
		/// </summary>
		public static readonly Guid CommonOrderTypeId = new Guid("BBBEF4DC-5A02-7EA3-81D3-826F4E8BB3E0");
		public const string CommonOrderTypeName = "Обычный заказ";

		public static readonly Guid DeletedOrderTypeId = new Guid("DD74A998-FE37-43DF-A790-914A3D4ADB81");

		public static readonly Guid DeliveryByCourierOrderTypeId = new Guid("76067EA3-356F-EB93-9D14-1FA00D082C4E");

		public static readonly Guid PreferentialVatOrderTypeId = new Guid("DCFE12FF-CA5F-4AB0-8286-A6E844EEE8A1");

		/// <summary>
		/// Payment types are identified only by Guid and have no names in this class.
		/// </summary>
		public static readonly Guid CashPaymentTypeId = new Guid("09322F46-578A-D210-ADD7-EEC222A08871");

		public static readonly Guid DinersPaymentTypeId = new Guid("97AEFC0E-FE69-0739-A547-406128BA2D43");

		public static readonly Guid MasterElectronPaymentTypeId = new Guid("5F4C28BD-0843-9023-60E6-AFDACDA8F76B");

		public static readonly Guid MaestroPaymentTypeId = new Guid("59581E19-A2A6-B14F-2F06-E3CB78FE7311");

		public static readonly Guid InCreditPaymentTypeId = new Guid("193CEF86-B6BD-287D-8363-5BDEAA1C7630");

		public static readonly Guid SuppliersPaymentTypeId = new Guid("0C711ECC-5D27-4D77-A719-7DAD6D166D93");

		public static readonly Guid EmployeesPaymentTypeId = new Guid("DC8D79D6-210E-4211-991B-88F6F9D7AFC9");

		public static readonly Guid ForActorsPaymentTypeId = new Guid("31A49B50-57A0-4FB6-9870-6BDA474E4DF9");

		public static readonly Guid EmployeesFoodPaymentTypeId = new Guid("70336BD6-39F8-49B3-B359-30A54A960BA8");

		public static readonly Guid WriteOffCertificatePaymentTypeId = new Guid("D6E904DF-B5E4-46ED-AD49-B80E6AAB855E");

		/// <summary>
		/// One client record is split across several members: an id, first name with patronymic,
		/// surname, card, email and phones.
		/// </summary>
		public static readonly Guid TrofimovId = new Guid("65B8855B-36F4-4C19-BEE0-582ABC718CEE");
		public const string TrofimovName = "Петр Сергеевич";
		public const string TrofimovSurname = "Трофимов";
		public const string TrofimovCard = "1357";
		public const string TrofimovEmail = "client_one@mail.example";

		/// <summary>
		/// This list instance is shared and mutable. It holds two phones, and exactly one of them
		/// is marked IsMain. A test that edits, adds or removes entries changes the list for every
		/// other test.
		/// </summary>
		public static List<PhoneDto> TrofimovPhones = new List<PhoneDto>()
		{
			new PhoneDto { PhoneValue = "+71231237979", IsMain = true},
			new PhoneDto { PhoneValue = "+712312390987", IsMain = false}
		};

		/// <summary>
		/// A street is given by its Guid and display name.
		/// </summary>
		public static readonly Guid BolshayaKrasnayaStreetId = new Guid("83C8AB82-47A7-48A0-9AD9-E2BA111247CE");
		public const string BolshayaKrasnayaStreet = "Большая Красная";

		/// <summary>
		/// These two names come without Guids.
		/// </summary>
		public const string ClientRejectionName = "Отказ клиента";
		public const string InternetName = "Internet";
	}
}
