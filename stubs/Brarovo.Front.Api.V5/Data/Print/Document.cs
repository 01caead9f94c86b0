// Stand-in for the Front's plugin API contract, version 5: a document to print, given as markup.
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Brarovo.Front.Api.V5.Data.Print
{
    /// <summary>Crosses to the Front by value; its markup travels as text, since an XElement is not serializable.</summary>
    [Serializable]
    public class Document : ISerializable
    {
        public Document()
        {
        }

        protected Document(SerializationInfo info, StreamingContext context)
        {
            var markup = info.GetString(nameof(Markup));
            Markup = markup == null ? null : XElement.Parse(markup);
        }

        /// <summary>The markup of the document: a root element (the suites use "doc") and its content.</summary>
        public XElement Markup { get; set; }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(Markup), Markup?.ToString(SaveOptions.DisableFormatting));
        }
    }
}
