/*
 * NUnit tests that look up bill, document, sticker and receipt cheque printers through the
 * operation service and send a small markup document to them. SetUp resolves the service and
 * builds the default document that the tests print. Each lookup is called two ways: with false the
 * test expects a printer and prints to it, and with true it expects null. The section variants
 * first find the one restaurant section named "Бар" and pass it in place of null. The last tests
 * check argument handling of Print. All tests are tagged EnvironmentSpecific because their outcome
 * depends on the printers and sections configured where they run.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Data.Organization.Sections;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
  /// <summary>
  /// Тесты на операции печати.
  /// </summary>
  [TestFixture]
  public sealed class ChequePrintingOperations : TestFixtureBase
  {
    /// <summary>
    /// Resolved in SetUp and used by every test for lookups and printing.
    /// </summary>
    private IOperationService operationService;
    /// <summary>
    /// Default print payload; PrintCheque_EmptyCheque overwrites it, and SetUp builds a fresh one
    /// again.
    /// </summary>
    private Document document;

    /// <summary>
    /// Must run before any test body, since both fields start out null.
    /// </summary>
    protected override void SetUp()
    {
      operationService = ServiceProvider.Instance.GetService<IOperationService>();
      // string.Format with no arguments returns the text unchanged, so the document holds one
      // centred line.
      document = new Document
      {
        Markup = new XElement("doc", new XElement("center", string.Format("API test print."))),
      };
    }

    [Test]
    [Category("EnvironmentSpecific")]
    public void GetBillPrinter()
    {
      // A null section with the flag false must still yield a printer, which then receives the
      // default document.
      var printer = operationService.TryGetBillPrinter(null, false);
      Assert.IsNotNull(printer);
      operationService.Print(printer, document);
    }

    [Test]
    [Category("EnvironmentSpecific")]
    public void GetBillPrinter_PrinterIsNull()
    {
      // The same lookup with the flag true must give null, so in this environment the flag alone
      // decides the result.
      Assert.IsNull(operationService.TryGetBillPrinter(null, true));
    }

    [Test]
    [Category("EnvironmentSpecific")]
    public void GetBillPrinterForSection()
    {
      // Single throws if no section or more than one section has this name, so the test fails
      // before any printer lookup.
      var section = operationService.GetRestaurantSections().Single(s => s.Name == "Бар");

      var printer = operationService.TryGetBillPrinter(section, false);
      Assert.IsNotNull(printer);
      operationService.Print(printer, document);
    }

    [Test]
    [Category("EnvironmentSpecific")]
    public void GetBillPrinterForSection_PrinterIsNull()
    {
      var section = operationService.GetRestaurantSections().Single(s => s.Name == "Бар");

      Assert.IsNull(operationService.TryGetBillPrinter(section, true));
    }

    [Test]
    [Category("EnvironmentSpecific")]
    public void GetDocumentPrinter()
    {
      var printer = operationService.TryGetDocumentPrinter(null, false);
      Assert.IsNotNull(printer);
      operationService.Print(printer, document);
    }

    [Test]
    [Category("EnvironmentSpecific")]
    public void GetDocumentPrinter_PrinterIsNull()
    {
      Assert.IsNull(operationService.TryGetDocumentPrinter(null, true));
    }

    [Test]
    [Category("EnvironmentSpecific")]
    public void GetDocumentPrinterForSection()
    {
      var section = operationService.GetRestaurantSections().Single(s => s.Name == "Бар");

      var printer = operationService.TryGetDocumentPrinter(section, false);
      Assert.IsNotNull(printer);
      operationService.Print(printer, document);
    }

    [Test]
    [Category("EnvironmentSpecific")]
    public void GetDocumentPrinterForSection_PrinterIsNull()
    {
      var section = operationService.GetRestaurantSections().Single(s => s.Name == "Бар");

      Assert.IsNull(operationService.TryGetDocumentPrinter(section, true));
    }

    [Test]
    [Category("EnvironmentSpecific")]
    public void GetStickerPrinter()
    {
      var printer = operationService.TryGetStickerPrinter(null, false);
      Assert.IsNotNull(printer);
      operationService.Print(printer, document);
    }

    [Test]
    [Category("EnvironmentSpecific")]
    public void GetStickerPrinter_PrinterIsNull()
    {
      Assert.IsNull(operationService.TryGetStickerPrinter(null, true));
    }

    [Test]
    [Category("EnvironmentSpecific")]
    public void GetStickerPrinterForSection()
    {
      var section = operationService.GetRestaurantSections().Single(s => s.Name == "Бар");

      var printer = operationService.TryGetStickerPrinter(section, false);
      Assert.IsNotNull(printer);
      operationService.Print(printer, document);
    }

    [Test]
    [Category("EnvironmentSpecific")]
    public void GetStickerPrinterForSection_PrinterIsNull()
    {
      var section = operationService.GetRestaurantSections().Single(s => s.Name == "Бар");

      Assert.IsNull(operationService.TryGetStickerPrinter(section, true));
    }

    [Test]
    [Category("EnvironmentSpecific")]
    public void GetReceiptChequePrinter()
    {
      // The receipt cheque lookup takes only the flag and no section.
      var printer = operationService.TryGetReceiptChequePrinter(false);
      Assert.IsNotNull(printer);
      operationService.Print(printer, document);
    }

    [Test]
    [Category("EnvironmentSpecific")]
    public void GetReceiptChequePrinter_PrinterIsNull()
    {
      Assert.IsNull(operationService.TryGetReceiptChequePrinter(true));
    }

    [Test]
    [Category("EnvironmentSpecific")]
    public void PrintCheque_PrinterIsNull()
    {
      // The cast picks the Print overload that takes an IPrinterRef, and a null printer must raise
      // ArgumentNullException.
      Assert.Throws<ArgumentNullException>(() => operationService.Print((IPrinterRef)null, document));
    }

    [Test]
    [Category("EnvironmentSpecific")]
    public void PrintCheque_DocumentIsNull()
    {
      // The printer is not asserted here; the test relies on the environment supplying one, as
      // GetBillPrinter checks.
      var printer = operationService.TryGetBillPrinter(null, false);
      Assert.Throws<ArgumentNullException>(() => operationService.Print(printer, (Document)null));
    }

    [Test]
    [Category("EnvironmentSpecific")]
    public void PrintCheque_EmptyCheque()
    {
      var printer = operationService.TryGetBillPrinter(null, false);

      // A root element with no children tests printing of a document with no content.
      document = new Document
      {
        Markup = new XElement("doc"),
      };
      // There is no assertion, so the test passes as long as Print does not throw.
      operationService.Print(printer, document);
    }
  }
}
