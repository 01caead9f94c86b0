/*
 * NUnit tests that look up bill, document, sticker and receipt-cheque printers through
 * PluginContext.Operations, then send one small XML document to the printer found. Bill, document
 * and sticker printers are looked up either with a null section or with one restaurant section
 * picked by name. Each lookup has a pair of tests: one expects a printer and prints to it, the
 * other passes true as an extra argument and expects null. The final group checks that Print
 * throws ArgumentNullException for a null printer or a null document, and that it accepts a
 * document with an empty root.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NUnit.Framework;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    [TestFixture]
    public sealed class ChequePrintingOperations : TestFixtureBase
    {
        /// <summary>
        /// Resolves sections in two steps: first the host's terminal group, then that group's
        /// sections. The section tests pick one of them with Single.
        /// </summary>
        private static IReadOnlyList<Front.Api.Data.Organization.Sections.IRestaurantSection> GetRestaurantSections()
        {
            var terminalsGroup = PluginContext.Operations.GetHostTerminalsGroup();
            return PluginContext.Operations.GetTerminalsGroupRestaurantSections(terminalsGroup);
        }

        /// <summary>
        /// Shared print payload, assigned in SetUp. Every printing test sends it unchanged except
        /// PrintCheque_EmptyCheque, which replaces it with an empty root.
        /// </summary>
        private Front.Api.Data.Print.Document document;

        protected override void SetUp()
        {
            // The markup is a doc root element with one center child holding the text line.
            this.document = new Front.Api.Data.Print.Document {
                Markup = new XElement("doc", new XElement("center", "API test print."))
            };
        }

        #region Bill [GetBillPrinter]
        [Test]
        [Category("EnvironmentSpecific")]
        public void GetBillPrinter()
        {
            // Arrange
            var printerRef = PluginContext.Operations.TryGetBillPrinter(null);
            // A null section gives the lookup without any restaurant section. Asserting here makes
            // a missing printer fail at the lookup rather than inside Print.
            Assert.IsNotNull(printerRef);

            // Act
            PluginContext.Operations.Print(printerRef, this.document);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GetBillPrinter_PrinterIsNull() {
            // The same lookup with true as its second argument is expected to give null, so this
            // test and GetBillPrinter expect opposite results from one environment.
            Assert.IsNull(PluginContext.Operations.TryGetBillPrinter(null, true));
        }
        #endregion

        #region Bill By [GetBillPrinter]
        [Test]
        [Category("EnvironmentSpecific")]
        public void GetBillPrinterForSection()
        {
            // Arrange
            var section = ChequePrintingOperations.GetRestaurantSections().Single(s => s.Name == "Бар");

            // Single throws InvalidOperationException when zero or several sections carry this
            // name, so a missing section fails before any printer lookup is made.
            var printerRef = PluginContext.Operations.TryGetBillPrinter(section);
            Assert.IsNotNull(printerRef);

            // Act
            PluginContext.Operations.Print(printerRef, this.document);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GetBillPrinterForSection_PrinterIsNull()
        {
            // Arrange
            var section = ChequePrintingOperations.GetRestaurantSections().Single(s => s.Name == "Бар");
            
            // Same section as GetBillPrinterForSection, with true as the second argument, and the
            // expected result is null.
            Assert.IsNull(PluginContext.Operations.TryGetBillPrinter(section, true));
        }
        #endregion

        #region Document [GetDocumentPrinter]
        [Test]
        [Category("EnvironmentSpecific")]
        public void GetDocumentPrinter()
        {
            // Arrange
            var printerRef = PluginContext.Operations.TryGetDocumentPrinter(null);
            Assert.IsNotNull(printerRef);

            // Act
            PluginContext.Operations.Print(printerRef, this.document);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GetDocumentPrinter_PrinterIsNull()
        {
            Assert.IsNull(PluginContext.Operations.TryGetDocumentPrinter(null, true));
        }
        #endregion

        #region Document By [GetDocumentPrinter]
        [Test]
        [Category("EnvironmentSpecific")]
        public void GetDocumentPrinterForSection()
        {
            // Arrange
            var section = ChequePrintingOperations.GetRestaurantSections().Single(s => s.Name == "Бар");

            // Document printer lookup for the named section. The section comes from the same
            // Single query as the bill tests, so it needs exactly one matching name.
            var printerRef = PluginContext.Operations.TryGetDocumentPrinter(section);
            Assert.IsNotNull(printerRef);

            // Act
            PluginContext.Operations.Print(printerRef, this.document);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GetDocumentPrinterForSection_PrinterIsNull()
        {
            // Arrange
            var section = ChequePrintingOperations.GetRestaurantSections().Single(s => s.Name == "Бар");
            
            // The section lookup followed by the true argument is expected to give no document
            // printer.
            Assert.IsNull(PluginContext.Operations.TryGetDocumentPrinter(section, true));
        }
        #endregion

        #region Sticker [GetStickerPrinter]
        [Test]
        [Category("EnvironmentSpecific")]
        public void GetStickerPrinter()
        {
            // Arrange
            var printerRef = PluginContext.Operations.TryGetStickerPrinter(null);
            Assert.IsNotNull(printerRef);

            // Act
            PluginContext.Operations.Print(printerRef, this.document);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GetStickerPrinter_PrinterIsNull()
        {
            Assert.IsNull(PluginContext.Operations.TryGetStickerPrinter(null, true));
        }
        #endregion

        #region Sticker By [GetStickerPrinter]
        [Test]
        [Category("EnvironmentSpecific")]
        public void GetStickerPrinterForSection()
        {
            // Arrange
            var section = ChequePrintingOperations.GetRestaurantSections().Single(s => s.Name == "Бар");

            // Sticker printer lookup for the named section. This test fails at the assertion if
            // that section has no sticker printer.
            var printerRef = PluginContext.Operations.TryGetStickerPrinter(section);
            Assert.IsNotNull(printerRef);

            // Act
            PluginContext.Operations.Print(printerRef, this.document);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GetStickerPrinterForSection_PrinterIsNull()
        {
            // Arrange
            var section = ChequePrintingOperations.GetRestaurantSections().Single(s => s.Name == "Бар");
            
            // With true as the second argument, the sticker lookup for the section must return
            // null.
            Assert.IsNull(PluginContext.Operations.TryGetStickerPrinter(section, true));
        }
        #endregion

        #region ReceiptCheque [GetReceiptChequePrinter]
        [Test]
        [Category("EnvironmentSpecific")]
        public void GetReceiptChequePrinter()
        {
            // Arrange
            var printerRef = PluginContext.Operations.TryGetReceiptChequePrinter();
            // Unlike the other lookups, the receipt-cheque lookup takes no section argument.
            Assert.IsNotNull(printerRef);

            // Act
            PluginContext.Operations.Print(printerRef, this.document);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GetReceiptChequePrinter_PrinterIsNull()
        {
            // Here true is the only argument, and the test expects null.
            Assert.IsNull(PluginContext.Operations.TryGetReceiptChequePrinter(true));
        }
        #endregion

        #region [PrintCheque]
        /// <summary>
        /// Only the argument check is asserted. No printer lookup is made, so Print must reject the
        /// null printer before it uses the document.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void PrintCheque_PrinterIsNull()
        {
            // Arrange, Assert
            Assert.Throws<System.ArgumentNullException>(() => PluginContext.Operations.Print(null, this.document));
        }

        /// <summary>
        /// The lookup result is not asserted. The test only requires that a null document makes
        /// Print throw ArgumentNullException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void PrintCheque_DocumentIsNull()
        {
            // Arrange
            var printerRef = PluginContext.Operations.TryGetBillPrinter(null);

            // Assert
            Assert.Throws<System.ArgumentNullException>(() => PluginContext.Operations.Print(printerRef, null));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void PrintCheque_EmptyCheque()
        {
            // Arrange
            var printerRef = PluginContext.Operations.TryGetBillPrinter(null);
            // Replaces the shared document with a bare doc root and no children. The test passes
            // if Print returns without throwing.
            this.document = new Front.Api.Data.Print.Document {
                Markup = new XElement("doc")
            };
            
            // Act
            PluginContext.Operations.Print(printerRef, this.document);
        }
        #endregion
    }
}
