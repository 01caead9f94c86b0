using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;

namespace Brarovo.Front.Api.V6.AutoTests
{
    /// <summary>
    /// Класс, содержащий в себе значения, завязанные в окружении, в котором запускаются тесты.
    /// Если данные поменялись, то нужно только перезалить настройки в окружении, в котором прогоняются тесты
    /// и поменять значения, хранящиеся здесь.
    /// </summary>
    internal static class EnvironmentSpecificValues
    {
        #region Employees

        /// <summary>
        /// Staff PINs are kept as strings, matching the values typed into the till's PIN entry;
        /// change them only together with the test environment's staff settings.
        /// </summary>
        public const string AdminPin = "777";
        public const string AdminName = "7 Админ";
        public static readonly Guid AdminId = new Guid("5cbc877b-f382-4a07-8913-099a62e35faf");

        /*
         * Изначально в данном окружении существуют два официанта.
         * Благодаря такой разнице в состоянии с момента старта
         * возникают слчаи, когда проще использовать пин-код одного
         * официанта, нежели другого. Также по той же причине, что и
         * выше, проще оперировать идентификаторами и именами двух
         * одноимённых официантов, если сохранять порядок параметров
         * такими, какими они должны быть с момента старта в окружении.
         * Иными словами, если первоначальное положение изменить, то
         * могут появиться ошибки выполнения тестов, если им задавать
         * параметры в порядке, отличном от порядка, который имеет место
         * быть с момента старта.
        */

        /// <summary>
        /// Официант имя: 1 Официант
        /// </summary>
        public const string WaiterPin = "111";
        /// <summary>
        /// The waiter id and name below belong to the same employee as WaiterPin; tests rely on
        /// these three values being kept in step.
        /// </summary>
        public static readonly Guid WaiterId = new Guid("d1629df5-45ce-4499-bbec-52ba4627aa6c");
        public const string WaiterName = "1 Официант";

        /// <summary>
        /// Официант имя: 20 Официант D_CAD+D_MD+D_CD
        /// </summary>
        public const string Waiter20Pin = "7979";
        /// <summary>
        /// Only a PIN and a name are kept for this waiter; tests that need the id have to look it
        /// up by name.
        /// </summary>
        public const string Waiter20Name = "20 Официант D_CAD+D_MD+D_CD";

        /// <summary>
        /// Официант имя: 21 Официант c D_СD
        /// </summary>
        public const string Waiter21Pin = "9529";
        /// <summary>
        /// The name is compared as an exact string, so every character of it has to match the name
        /// stored in the environment.
        /// </summary>
        public const string Waiter21Name = "21 Официант c D_СD";

        /// <summary>
        /// ПИН менеджера.
        /// </summary>
        public const string ManagerPin = "444";

        /// <summary>
        /// ПИН-код второго менеджера.
        /// </summary>
        public const string Manager2Pin = "333";

        /// <summary>
        /// ПИН-код пользователя с включённым признаком "Разрешено доставляющим выполнять эти заказы".
        /// </summary>
        public const string UserForCentralizedDeliveryPin = "12344321";

        /// <summary>
        /// Two suppliers are kept so that tests can tell them apart; only the first one has a known
        /// name.
        /// </summary>
        public static readonly Guid FirstSupplierId = new Guid("E1A16DC5-59FB-4B13-9F87-374A2582E1C5");
        public const string FirstSupplierName = "Поставщик1";

        public static readonly Guid SecondSupplierId = new Guid("59326AA8-EB57-480F-A1A0-16B711416966");

        /// <summary>
        /// VIP-ГОСТЬ
        /// </summary>
        public const string VipGuestName = "Vip гость";

        #endregion

        #region Sections
        
        /// <summary>
        /// Section names are matched as plain text, so renaming a section in the environment means
        /// changing the constant here.
        /// </summary>
        public const string RoomSection = "Зал";
        public const string BarSection = "Бар";
        public const string VerandahSection = "Веранда";

        #endregion


        #region Dishes

        /// <summary>
        /// Блюдо "Колбаса"
        /// </summary>
        public static readonly Guid SausageId = new Guid("1F1730E8-A2C9-4E3E-B239-E38B28B1D0A5");
        /// <summary>
        /// The name and price below describe the same product as SausageId; a null tax percent
        /// means no tax rate is expected on it.
        /// </summary>
        public const string SausageName = "Товар Колбаса";
        public const decimal SausagePrice = 100;
        /// <summary>
        /// These tax percents are mutable static fields rather than constants, so one test can
        /// change a value that another test later reads.
        /// </summary>
        public static decimal? SausageTaxPercent = null;

        /// <summary>
        /// Блюдо "Блюдо со скидкой 10%"
        /// </summary>
        public static readonly Guid Nds10ProductId = new Guid("46B256EF-DAE6-4D71-BD94-D849FC506781");
        /// <summary>
        /// A value of 10 means a ten percent tax rate is expected on this product, while null
        /// elsewhere means no rate.
        /// </summary>
        public static decimal? Nds10ProductTaxPercent = 10;

        /// <summary>
        /// Блюдо "Блюдо со скидкой 20%"
        /// </summary>
        public static readonly Guid Nds20ProductId = new Guid("E4143694-E0C6-4F81-86C8-6F65FF5B1670");
        /// <summary>
        /// The expected rate for this product is 20 percent.
        /// </summary>
        public static decimal? Nds20ProductTaxPercent = 20;

        /// <summary>
        /// Only ids are kept for these dishes; their names and prices are not given here.
        /// </summary>
        public static readonly Guid SandwichId = new Guid("57CDBCE4-BEF0-4D4B-8741-5C152D321DB7");
        public static readonly Guid BaguetteId = new Guid("A8A4ECB2-E92D-4309-B67C-A3E04D08C630");
        public static readonly Guid HamburgerId = new Guid("EE6E0678-F316-4D68-AF84-9278F20D696B");
        public static readonly Guid CheeseburgerId = new Guid("594AFAA1-56C6-4AC6-8C56-35D26666CAB6");
        public static readonly Guid MashedPotatoesId = new Guid("9C01C5F0-3A7A-4172-B576-E26F8C13AA86");
        /// <summary>
        /// Prices are decimal constants in the environment currency, for example 100 for the
        /// sausage plus 50 for mashed potatoes gives 150.
        /// </summary>
        public const decimal MashedPotatoesPrice = 50;

        /// <summary>
        /// These two ids are kept without a name or price.
        /// </summary>
        public static readonly Guid PizzaMargheritaId = new Guid("88270A97-950B-4996-9916-2413864803B1");
        public static readonly Guid FlyerDishId = new Guid("2CA14091-DBD7-4D3B-825E-5F66A9F29F03");
        
        /// <summary>
        /// Mayonnaise has a known id, name and price, so its price can be added to a dish sum; with
        /// the sausage that gives 100 + 10 = 110.
        /// </summary>
        public static readonly Guid MayonnaiseId = new Guid("04B9FB02-5758-4FA8-8EB9-2DBF12B60184");
        public const string MayonnaiseName = "Мод. Майонез";
        public const decimal MayonnaisePrice = 10;

        /// <summary>
        /// Only the id is known for ketchup.
        /// </summary>
        public static readonly Guid KetchupId = new Guid("6525AB17-C46D-442F-B027-7C02FD540FAC");

        /// <summary>
        /// Блюдо "Контейнер для соуса к блюду"
        /// </summary>
        public static readonly Guid ContainerId = new Guid("31193748-1A2A-4E16-B865-EB0E9E297679");
        /// <summary>
        /// The container price of 15 is added on top of the dish it is ordered with.
        /// </summary>
        public const decimal ContainerPrice = 15;

        /// <summary>
        /// Блюдо "Бумажная салфетка"
        /// </summary>
        public static readonly Guid PaperNapkinId = new Guid("FA08A989-9C5A-4B37-BF72-316C8DBE5604");
        /// <summary>
        /// The name and price below belong to PaperNapkinId.
        /// </summary>
        public const string PaperNapkinName = "Бумажная салфетка";
        public const decimal PaperNapkinPrice = 3;
        
        /// <summary>
        /// Модификатор(99202) из ресторана "Бар" (первый цех)
        /// </summary>
        public static readonly Guid ModifierFromBarSectionId = new Guid("6FF96086-D307-4163-B043-5B1625BF4D33");
        /// <summary>
        /// The price and tax percent below go with ModifierFromBarSectionId; null means no tax rate
        /// is expected.
        /// </summary>
        public const string ModifierFromBarSectionName = "модификатор из бара";
        public const decimal ModifierFromBarSectionPrice = 20;
        /// <summary>
        /// This value is static readonly, unlike SausageTaxPercent, so tests cannot reassign it.
        /// </summary>
        public static readonly decimal? ModifierFromBarSectionTaxPercent = null;

        /// <summary>
        /// Модификатор(99209) из ресторана "Кухня" (второй цех)
        /// Id такой же, как у стандартного блюда
        /// </summary>
        public const string ModifierFromKitchenSectionName = "модификатор из кухни";
        /// <summary>
        /// The kitchen modifier has no id of its own here, only a name and a price of 30.
        /// </summary>
        public const decimal ModifierFromKitchenSectionPrice = 30;
        
        /// <summary>
        /// Модификатор(99211) с ндс 10%
        /// </summary>
        public static readonly Guid ModifierWithNdsId = new Guid("543CF2E1-CB83-4559-8E96-6A9F7B22CCCE");
        /// <summary>
        /// A 10 percent tax rate is expected on this modifier.
        /// </summary>
        public static readonly decimal? ModifierWithNdsTaxPercent = 10;

        /// <summary>
        /// Блюдо "Билльярд".
        /// Вызывает но-кейс оверфлоу из-за большого времени приготовления (так и задумывалось).
        /// Имеет кухненные модификаторы.
        /// </summary>
        public static readonly Guid BilliardsId = new Guid("27CABABA-4B6E-4AB8-9200-A620E4620955");
        /// <summary>
        /// The billiards price of 1000 is far above the other dish prices kept in this class.
        /// </summary>
        public const decimal BilliardsPrice = 1000;
        
        /// <summary>
        /// Блюдо "Почасовая оплата".
        /// </summary>
        public static readonly Guid TimePayServiceId = new Guid("97CDAF62-7D1F-46D4-BAA2-51C173973133");
        /// <summary>
        /// Hourly billing carries a 20 percent tax rate, while the variant with autoprint below
        /// carries none.
        /// </summary>
        public static decimal? TimePayServiceTaxPercent = 20;

        /// <summary>
        /// Блюдо "Почасовая оплата с автопечатью".
        /// </summary>
        public static readonly Guid TimePayServiceWithAutoprintId = new Guid("2DAF82A2-AB86-4899-BE30-2D4EE71D2C48");
        /// <summary>
        /// Null means that no tax rate is expected on this service.
        /// </summary>
        public static decimal? TimePayServiceWithAutoprintTaxPercent = null;

        /// <summary>
        /// Блюдо снятое с продаж
        /// </summary>
        public static readonly Guid DishIsNotOnSaleId = new Guid("8B1220C7-E3D9-423A-8111-13366D8B1834");

        /// <summary>
        /// Блюдо с применнёной функцией автопечати.
        /// </summary>
        public static readonly Guid AutoPrintedDishId = new Guid("8FA6B0D6-ABD4-4CEE-92E9-309AD9A5AC27");

        /// <summary>
        /// Блюдо, помеченное "На удаление"
        /// </summary>
        public static readonly Guid DeletedDishId = new Guid("B6972E34-5074-41B8-9A99-1E508AD0E940");

        /// <summary>
        /// Блюдо «ОЗВУЧКА/БЛЮДО ПО ОТКРЫТОЙ ЦЕНЕ» 
        /// </summary>
        public static readonly Guid OpenPriceDishId = new Guid("74d2a105-95c6-478c-b26f-a5f6c174576b");        
        /// <summary>
        /// A default of 0 means that the price has to be entered when the dish is added to an
        /// order.
        /// </summary>
        public const decimal OpenPriceDishDefaultPrice = 0;
        
        /// <summary>
        /// Блюдо «ОЗВУЧКА/НАПИТОК. БУТЫЛКА ЗАКУПКА»
        /// </summary>
        public static readonly Guid OpenPriceBottleForPuschaseId = new Guid("c226fd08-c480-4891-8fae-76497b04c8a8");
        /// <summary>
        /// The bottle for purchase also defaults to 0 and takes its price when it is added.
        /// </summary>
        public const decimal OpenPriceDishForPurchaseDefaultPrice = 0;

        /// <summary>
        /// Блюдо со ставкой 10%
        /// </summary>
        public static readonly Guid RateId = new Guid("A7CB2B69-473F-411A-91D0-08EC94D7E9C5");

        /// <summary>
        /// Блюдо 'Пицца мясная' со скидкой 10% или 20% в зависимости от продукции.
        /// </summary>
        public static readonly Guid MeatPizzaId = new Guid("9A332764-D27D-45F7-90D6-D9EC6C34F4A2");
        /// <summary>
        /// The expected tax rate for the meat pizza is 10 percent.
        /// </summary>
        public static decimal? MeatPizzaTaxPercent = 10;

        /// <summary>
        /// ID блюда со стоимостью. 
        /// </summary>
        public static readonly Guid CoffeeId = new Guid("5DCCD9DC-9FDD-44E7-9101-5483D6FF3AF5");
        /// <summary>
        /// Only the name of the coffee dish is kept; its prices depend on the size chosen.
        /// </summary>
        public const string CoffeeName = "Кофе";

        /// <summary>
        /// Блюдо 'Пицца вегетарианская'.
        /// </summary>
        public static readonly Guid VegetarianPizzaId = new Guid("DCDAAF54-8A3E-4B8A-A984-87555D26D715");
        /// <summary>
        /// The price follows the size chosen, for example the middle size costs 240, matching
        /// MiddleSize below.
        /// </summary>
        public const decimal VegetarianPizzaSmallPrice = 230;
        public const decimal VegetarianPizzaMiddlePrice = 240;
        public const decimal VegetarianPizzaLargePrice = 250;

        /// <summary>
        /// Null means that no tax rate is expected on the vegetarian pizza.
        /// </summary>
        public static decimal? VegetarianPizzaTaxPercent = null;
        
        /// <summary>
        /// The default amounts below give the quantity of each modifier that is added to the pizza
        /// on its own.
        /// </summary>
        public static readonly Guid ThinPastryId = new Guid("50A06A41-8723-451D-A7FE-C22AC894266B");
        public const string ThinPastryName = "Тонкое";
        /// <summary>
        /// With a default amount of 1, adding the pizza puts one portion of thin pastry into it.
        /// </summary>
        public const int ThinPastryDefaultAmount = 1;

        public static readonly Guid StandardCheeseId = new Guid("91114594-E238-410B-98C3-D39EF752A48B");
        /// <summary>
        /// Name of the standard cheese, for StandardCheeseId above.
        /// </summary>
        public const string StandardCheeseName = "Стандартный сыр";

        /// <summary>
        /// Double cheese is kept by name and default amount only.
        /// </summary>
        public const string DoubleCheeseName = "Двойной сыр";
        public const int DoubleCheeseDefaultAmount = 1;
 
        // Почти колбаса. Ни ДРМ, ни РМС не додумалось до этого. Колбаса любительская называется.
        public static readonly Guid CervelatId = new Guid("CEEF4678-3C73-4F75-95B5-F72CF5228982");
        /// <summary>
        /// Name of the cervelat, for CervelatId above.
        /// </summary>
        public const string CervelatName = "Сервелат";

        /// <summary>
        /// Onion is kept by name and default amount only.
        /// </summary>
        public const string OnionName = "Лук";
        public const int OnionDefaultAmount = 1;

        /// <summary>
        /// Olives are kept by name and default amount only.
        /// </summary>
        public const string OlivesName = "Маслины";
        public const int OlivesDefaultAmount = 1;

        /// <summary>
        /// Bell pepper is kept by name and default amount only.
        /// </summary>
        public const string PepperName = "Перец болгарский";
        public const int PepperDefaultAmount = 1;

        /// <summary>
        /// Tomatoes default to an amount of 2, while the other toppings default to 1.
        /// </summary>
        public const string TomatoesName = "Помидоры";
        public const int TomatoesDefaultAmount = 2;

        /// <summary>
        /// This dish changes its price with the price category: 3 under the bar category and 100
        /// under the default.
        /// </summary>
        public static readonly Guid PriceCategoryDishId = new Guid("1b78b9f1-183b-40ef-a8ef-e8de933b94c3");
        /// <summary>
        /// Name of the dish whose price depends on the price category.
        /// </summary>
        public const string DishPriceCategoryName = "Блюдо ЦК";
        /// <summary>
        /// Price of this dish under the bar price category.
        /// </summary>
        public const decimal PriceForPriceCategoryBar = 3;
        /// <summary>
        /// Price of this dish when no price category applies.
        /// </summary>
        public const decimal PriceForPriceCategoryDefault = 100;


        /// <summary>
        /// Группа продуктов "Модификаторы".
        /// Например, топпинги для пиццы.
        /// </summary>
        public static readonly Guid ModifiersProductGroupId = new Guid("718A8093-4985-4985-9339-00CAA9CAB7EB");
        /// <summary>
        /// Group names are matched as plain text, like the dish names above.
        /// </summary>
        public const string ModifiersProductGroupName = "Модификаторы";

        /// <summary>
        /// Группа продуктов "Сыр".
        /// </summary>
        public static readonly Guid CheeseGroupId = new Guid("658A005D-C3FB-445B-AB0C-E346B80535DF");
        /// <summary>
        /// Name of the cheese product group.
        /// </summary>
        public const string CheeseGroupName = "Сыр";

        /// <summary>
        /// Группа продуктов "Тесто".
        /// </summary>
        public static readonly Guid PastryGroupId = new Guid("17D75336-5402-4A13-AAE1-509FF00F84F2");
        /// <summary>
        /// Name of the pastry product group.
        /// </summary>
        public const string PastryGroupName = "Тесто";

        /// <summary>
        /// Группа продуктов "Топпинги пиццы мясные".
        /// </summary>
        public static readonly Guid MeatToppingsForPizzaId = new Guid("9D5C0B22-F3F0-4AE3-93BA-582BE3969788");
        /// <summary>
        /// Name of the meat pizza toppings group.
        /// </summary>
        public const string MeatToppingsForPizzaName = "Топпинги пиццы мясные";

        /// <summary>
        /// Size names are matched as plain text; the vegetarian pizza prices above line up with
        /// Small, Middle and Large in that order.
        /// </summary>
        public const string SmallSize = "Малая";
        /// <summary>
        /// The middle size, priced at 240 for the vegetarian pizza.
        /// </summary>
        public const string MiddleSize = "Средняя";
        /// <summary>
        /// The large size, priced at 250 for the vegetarian pizza.
        /// </summary>
        public const string LargeSize = "Большая";

        /// <summary>
        /// Блюдо "Кофе" из ресторана "Бар", размер со стоимостью "Большой"\>
        /// </summary>
        public static Guid LargeCoffeeId = new Guid("F250CA67-4708-4BB2-8AC9-298F27A59E8D");
        /// <summary>
        /// The coffee size uses its own name, so it does not match LargeSize above.
        /// </summary>
        public const string LargeCoffeeSize = "Большой";

        #endregion

        #region Discounts and increases type

        /// <summary>
        /// Тип "Без списания".
        /// </summary>
        public static readonly Guid WithoutWritingOffTypeId = new Guid("471E15A1-B635-A7B1-8886-1514364D11A8");

        /// <summary>
        /// Тип "Cписанная".
        /// </summary>
        public static readonly Guid WithWritingOffTypeId = new Guid("3F578008-81F7-ACE3-2462-4360CA311B43");

        /// <summary>
        /// Тип "По листовкам"
        /// </summary>
        public static readonly Guid ByFlyerTypeId = new Guid("BBF56132-B205-4F05-A800-39CF2393A0C1");
        #endregion

        #region Discounts

        /// <summary>
        /// Скидка "Фиксированная 50%"
        /// </summary>
        public static readonly Guid DiscountFiftyId = new Guid("185CC26E-93D1-4E41-8A8F-67E2BF165921");
        /// <summary>
        /// Percent discounts are given as whole numbers, for example 50 off a price of 100 leaves
        /// 50.
        /// </summary>
        public const decimal DiscountFiftyPercent = 50;
        
        /// <summary>
        /// Скидка "На пиццу 30%"
        /// </summary>
        public static readonly Guid DiscountForPizzaId = new Guid("4A750795-60A3-49BE-8592-55D22A283160");
        /// <summary>
        /// A 30 percent pizza discount on the 230 vegetarian pizza takes 69 off, leaving 161.
        /// </summary>
        public const decimal DiscountForPizzaPercent = 30;

        /// <summary>
        /// Фиксированная скидка "-50 р."
        /// </summary>
        public static readonly Guid FixDiscountFiftyRubId = new Guid("b202214c-b1b3-4062-9254-f28ae8d62e6d");
        /// <summary>
        /// A fixed sum in currency, not a percent: 50 off a price of 100 leaves 50.
        /// </summary>
        public const decimal FixDiscountFiftyRubSum = (decimal)50;

        /// <summary>
        /// Скидка "Свободная"
        /// </summary>
        public static readonly Guid FreeDiscountId = new Guid("96595fb2-1506-4f29-8a7a-966d809f3dbe");

        /// <summary>
        /// Скидка "Выборочная"
        /// </summary>
        public static readonly Guid SelectiveDiscountId = new Guid("24BA0F0A-BF6C-4B48-8EF8-3588C910B1E9");
        /// <summary>
        /// A 25 percent selective discount applies only to the items chosen for it.
        /// </summary>
        public const decimal SelectiveDiscountPercent = 25;

        /// <summary>
        /// Скидка "По листовкам"
        /// </summary>
        public static readonly Guid FlyerId = new Guid("84780DE5-B0C7-48A8-8013-89C0A1DBF21C");

        /// <summary>
        /// Наценка "100%"
        /// </summary>
        public static readonly Guid IncreaseHundredId = new Guid("A45610B7-ACB7-40EC-9797-50ED3A984C10");
        /// <summary>
        /// A 100 percent increase doubles the price, for example 100 becomes 200.
        /// </summary>
        public const decimal IncreaseHundredPercent = 100;

        /// <summary>
        /// Наценка "60%"
        /// </summary>
        public static readonly Guid IncreaseSixtyId = new Guid("FC134EA0-A49C-49FF-9711-C501F566237F");
        /// <summary>
        /// A 60 percent increase turns a price of 100 into 160.
        /// </summary>
        public const decimal IncreaseSixtyPercent = 60;

        /// <summary>
        /// Фиксированная наценка "100 рублей".
        /// </summary>
        public static readonly Guid FixIncreaseHundredRubId = new Guid("8baa4e66-d188-439e-bdec-89497b49c01e");
        /// <summary>
        /// A fixed increase of 100 in currency, so a price of 100 becomes 200.
        /// </summary>
        public const decimal FixIncreaseHundredRubSum = (decimal)100;

        /// <summary>
        /// Наценка "Свободная".
        /// </summary>
        public static readonly Guid FreeIncreaseId = new Guid("a9c0768a-70eb-4249-9cd7-6365af0e43cc");

        /// <summary>
        /// Наценка "Выборочная".
        /// </summary>
        public static readonly Guid SelectiveIncreaseId = new Guid("0531D85A-9923-48D0-818B-A2ED72929B8E");
        /// <summary>
        /// A 30 percent selective increase applies only to the items chosen for it.
        /// </summary>
        public const decimal SelectiveIncreasePercent = 30;

        /// <summary>
        /// Скидка "Зал".
        /// </summary>
        public static readonly Guid HallDiscountId = new Guid("973064a2-8c9b-4d57-914f-454a4241397f");
        /// <summary>
        /// The hall discount is 10 percent.
        /// </summary>
        public const decimal HallDiscountPercent = 10;
        
        /// <summary>
        /// Скидка на блюда отмеченные на удаление - выключена, можно выбрать вручную вместе с модификатором
        /// </summary>
        public static readonly Guid DeletedDiscountId = new Guid("4ADC49D7-6DE2-42EC-9E99-4766B1FD5488");
        /// <summary>
        /// This discount is off by default and has to be chosen by hand; the rate is 15 percent.
        /// </summary>
        public const decimal DeletedDiscountPercent = 15;
        
        /// <summary>
        /// Выключенная скидка
        /// </summary>
        public static readonly Guid DisableDiscountId = new Guid("C71CA754-4B36-4904-929E-3A07866BB0E3");
        /// <summary>
        /// This discount is switched off; its rate is 20 percent.
        /// </summary>
        public const decimal DisableDiscountPercent = 20;
        
        /// <summary>
        /// Скидка "Только доставка"
        /// </summary>
        public static readonly Guid OnlyDeliveryDiscountId = new Guid("9E3327A3-CB55-4C2D-9362-71315BAFA2DB");
        /// <summary>
        /// This discount applies only to delivery orders; the rate is 5 percent.
        /// </summary>
        public const decimal OnlyDeliveryPercent = 5;
        /// <summary>
        /// Наценка 10% с типом списания «Специально», Флаг «Только в Режиме Доставка» снят, Флаг "Можно вручную" - тоже снят.
        /// Внимание, для того, чтобы кассовое место поднималось с этой скидкой автоматически, нужно выставить "Кассовое место по умолчанию"
        /// Тестировщикам: Скидки — наценки. Тест 1096452: подготовка к тестам названия и карточки скидок/наценок 
        /// </summary>
        public static readonly Guid IncreaseTenId = new Guid("85a0b8b0-3b99-498d-a834-4604e509552a");
        /// <summary>
        /// This increase is not applied by hand or only in delivery mode; the rate is 10 percent.
        /// </summary>
        public const decimal IncreaseTenPercent = 10;
        /// <summary>
        /// Скидка 10% ресторанная (кол-во карт: 2, кол-во зарезервированных карт: 1)
        /// </summary>
        public static readonly Guid RestaurantDiscountId = new Guid("FE2BC1BA-13A1-4B3C-94C9-3AF3CFB4FBC9");
        /// <summary>
        /// A ten percent restaurant discount given by card.
        /// </summary>
        public const decimal RestaurantDiscountPercent = 10;
        #endregion

        #region Discount cards

        /// <summary>
        /// Скидочная карта для тестов с номером 3454
        /// </summary>
        public static readonly Guid DiscountCardAutoTestId = new Guid("A1030BAA-32A7-4594-A47C-97499727F01D");
        /// <summary>
        /// Card numbers are mutable static strings, so a test can change one that other tests read
        /// later.
        /// </summary>
        public static string DiscountCardAutoTestNumber = "3454";
        /// <summary>
        /// Скидочная карта для тестов с ценовой категорией. Должна быть 5 скидка
        /// </summary>
        public static readonly Guid DiscountCardPriceCategoryId = new Guid("BAECCC7B-2FC5-43CE-A4B4-766DAAC9BF21");
        /// <summary>
        /// Number of the discount card used in price category tests.
        /// </summary>
        public static string DiscountCardPriceCategoryNumber = "4454";
        /// <summary>
        /// Карта со звездочкой '*' и знаком вопроса '?' в номере
        /// </summary>
        public static readonly Guid DiscountCardAsteriskAndQuestionSymbolId = new Guid("5D823F7F-E20C-4288-A1AB-186B18668352");
        /// <summary>
        /// This number holds '*' and '?' on purpose, so it also tests how a number with these
        /// characters is matched.
        /// </summary>
        public static string DiscountCardAsteriskAndQuestionSymboNumber = "4*47?6";
        /// <summary>
        /// Карта с номером "1122" без ценовой категории и QR кода
        /// </summary>
        public static readonly Guid FreeDiscountCardId = new Guid("22EE3F94-1C6F-4870-989A-6DBE0DB3729F");
        /// <summary>
        /// Number of the card that has no price category.
        /// </summary>
        public static string FreeDiscountCardNumber = "1122";
        #endregion


        #region Order types

        /// <summary>
        /// Тип заказа "Обычный заказ".
        /// </summary>
        public static readonly Guid CommonOrderTypeId = new Guid("BBBEF4DC-5A02-7EA3-81D3-826F4E8BB3E0");
        /// <summary>
        /// Name of the ordinary order type.
        /// </summary>
        public const string CommonOrderTypeName = "Обычный заказ";

        /// <summary>
        /// Тип заказа "Удалённые блюда"
        /// </summary>
        public static readonly Guid DeletedOrderTypeId = new Guid("DD74A998-FE37-43DF-A790-914A3D4ADB81");

        /// <summary>
        /// Тип заказа «М-ОБАЧНЫЙ ЗАКАЗ С ДОСТАВКОЙ КУРЬЕРОМ»
        /// </summary>
        public static readonly Guid DeliveryByCourierOrderTypeId = new Guid("76067EA3-356F-EB93-9D14-1FA00D082C4E");
        /// <summary>
        /// ЛЬГОТНЫЙ НДС (для РМС не актуально)
        /// </summary>
        public static readonly Guid PreferentialVatOrderTypeId = new Guid("DCFE12FF-CA5F-4AB0-8286-A6E844EEE8A1");
        #endregion

        #region PaymentTypes

        /// <summary>
        /// Тип платежа "Наличные".
        /// </summary>
        public static readonly Guid CashPaymentTypeId = new Guid("09322F46-578A-D210-ADD7-EEC222A08871");
        /// <summary>
        /// Name of the cash payment type.
        /// </summary>
        public const string CashPaymentTypeName = "Наличные";

        /// <summary>
        /// Тип платежа "Diners"
        /// </summary>
        public static readonly Guid DinersPaymentTypeId = new Guid("97AEFC0E-FE69-0739-A547-406128BA2D43");
        /// <summary>
        /// Name of the Diners payment type.
        /// </summary>
        public const string DinersPaymentTypeName = "Diners";

        /// <summary>
        /// Тип платежа "Мастер электрон".
        /// </summary>
        public static readonly Guid MasterElectronPaymentTypeId = new Guid("5F4C28BD-0843-9023-60E6-AFDACDA8F76B");
        /// <summary>
        /// Тип платежа "Maestro".
        /// </summary>
        public static readonly Guid MaestroPaymentTypeId = new Guid("59581E19-A2A6-B14F-2F06-E3CB78FE7311");
        /// <summary>
        /// Тип платежа "В кредит"
        /// </summary>
        public static readonly Guid InCreditPaymentTypeId = new Guid("193CEF86-B6BD-287D-8363-5BDEAA1C7630");
        /// <summary>
        /// Тип платежа "Безналичный расчёт с поставщиком" - доступен всегда
        /// </summary>
        public static readonly Guid SuppliersPaymentTypeId = new Guid("0C711ECC-5D27-4D77-A719-7DAD6D166D93");
        /// <summary>
        /// Тип платежа "Безналичный расчёт с сотрудником" - доступен только сотрудникам с правом "Сотрудники с правом оплаты питания"
        /// </summary>
        public static readonly Guid EmployeesPaymentTypeId = new Guid("DC8D79D6-210E-4211-991B-88F6F9D7AFC9");
        /// <summary>
        /// Тип платежа "Для артистов" - доступен только для гостей, указав в доп. доступах код 3333
        /// </summary>
        public static readonly Guid ForActorsPaymentTypeId = new Guid("31A49B50-57A0-4FB6-9870-6BDA474E4DF9");
        /// <summary>
        /// Тип платежа "Питание сотрудников" - доступен только сотрудникам с правом "Сотрудники с правом оплаты питания"
        /// имя в справочнике: "Оплата по объектам price cost". Иногда его не хватает и оно изменяется на "-- null dict object --".
        /// Если этого не произошло, то скорее всего на момент проверки выполняются тесты и оно временно изменило имя на "Питание сотрудников2"
        /// </summary>
        public static readonly Guid EmployeesFoodPaymentTypeId = new Guid("70336BD6-39F8-49B3-B359-30A54A960BA8");
        /// <summary>
        /// Тип платежа "Сертификат на списание " - доступен только не сотрудникам с правом "Сотрудники с правом оплаты питания"
        /// </summary>
        public static readonly Guid WriteOffCertificatePaymentTypeId = new Guid("D6E904DF-B5E4-46ED-AD49-B80E6AAB855E");
        #endregion

        #region Accounts
        /// <summary>
        /// Id "Петр Сергеевич Трофимов"
        /// </summary>
        public static readonly Guid TrofimovId = new Guid("65B8855B-36F4-4C19-BEE0-582ABC718CEE");
        /// <summary>
        /// Name "Петр Сергеевич"
        /// </summary>
        public const string TrofimovName = "Петр Сергеевич";
        /// <summary>
        /// Surname "Трофимов"
        /// </summary>
        public const string TrofimovSurname = "Трофимов";
        /// <summary>
        /// Card "1357"
        /// </summary>
        public const string TrofimovCard = "1357";
        /// <summary>
        /// Email "petr_stud@test.com"
        /// </summary>
        public const string TrofimovEmail = "petr_stud@test.com";
        /// <summary>
        /// Phones - два номера. +71231237979 и +712312390987
        /// </summary>
        public static List<PhoneDto> TrofimovPhones = new List<PhoneDto>()
        {
            new PhoneDto() {PhoneValue = "+71231237979", IsMain = true},
            new PhoneDto() {PhoneValue = "+712312390987", IsMain = false}
        };
        #endregion
        #region Streets

        /// <summary>
        /// Id улицы "Большая Красная"
        /// </summary>
        public static readonly Guid BolshayaKrasnayaStreetId = new Guid("83C8AB82-47A7-48A0-9AD9-E2BA111247CE");
        /// <summary>
        /// Улица "Большая Красная"
        /// </summary>
        public const string BolshayaKrasnayaStreet = "Большая Красная";
        /// <summary>
        /// Улица "Тестовая улица"
        /// </summary>
        public const string TestStreet = "Тестовая улица";
        #endregion

        #region Client Rejection
        /// <summary>
        /// Отказ клиента
        /// </summary>
        public const string ClientRejectionName = "Отказ клиента";
        #endregion

        /// <summary>
        /// Источник заказа "Internet"
        /// </summary>
        public const string InternetName = "Internet";

        #region PriceCategories
        //ценовые категории ЦК_Бар, ЦК_Зал, ЦК_Менеджер, ЦК_Официант
        public const string PriceCategoryBar = "ЦК_Бар";
        /// <summary>
        /// The price category names are matched as plain text.
        /// </summary>
        public const string PriceCategoryHall = "ЦК_Зал";
        /// <summary>
        /// Name of the manager price category.
        /// </summary>
        public const string PriceCategoryManager = "ЦК_Менеджер";
        /// <summary>
        /// Name of the waiter price category.
        /// </summary>
        public const string PriceCategoryWaiter = "ЦК_Официант";
        #endregion
    }
}
