// Stand-in for iText 7: the layout, colour, geometry, font and image types PdfSignerHelper builds
// its visible signature stamp from. They only hold what is set; Signing.cs draws them with PDFsharp.
using System.Collections.Generic;

namespace iText.Kernel.Geom
{
    public class Rectangle
    {
        public Rectangle(float x, float y, float width, float height)
        {
            X = x; Y = y; Width = width; Height = height;
        }

        public float X { get; }
        public float Y { get; }
        public float Width { get; }
        public float Height { get; }
    }
}

namespace iText.Kernel.Colors
{
    public class Color
    {
        internal readonly int R, G, B;

        internal Color(int r, int g, int b) { R = r; G = g; B = b; }
    }

    public class DeviceRgb : Color
    {
        public DeviceRgb(int r, int g, int b) : base(r, g, b) { }
    }

    public static class ColorConstants
    {
        public static readonly Color WHITE = new DeviceRgb(255, 255, 255);
    }
}

namespace iText.Kernel.Font
{
    public class PdfFont
    {
        internal readonly string Path;

        internal PdfFont(string path) { Path = path; }
    }

    public static class PdfFontFactory
    {
        public enum EmbeddingStrategy { FORCE_EMBEDDED, FORCE_NOT_EMBEDDED, PREFER_EMBEDDED, PREFER_NOT_EMBEDDED }

        /// <summary>
        /// A TrueType font read from the file; it is embedded whole.
        /// </summary>
        public static PdfFont CreateFont(string path, string encoding, EmbeddingStrategy embeddingStrategy)
        {
            // The encoding and embedding strategy are ignored here; only the file's existence is
            // checked before the path is kept.
            if (!System.IO.File.Exists(path))
                throw new System.IO.FileNotFoundException("Font file not found", path);
            return new PdfFont(path);
        }
    }
}

namespace iText.IO.Image
{
    public class ImageData
    {
        internal readonly byte[] Bytes;

        internal ImageData(byte[] bytes) { Bytes = bytes; }
    }

    public static class ImageDataFactory
    {
        public static ImageData Create(byte[] bytes) => new ImageData(bytes);
    }
}

namespace iText.Layout.Properties
{
    public enum HorizontalAlignment { LEFT, CENTER, RIGHT }

    public enum TextAlignment { LEFT, CENTER, RIGHT, JUSTIFIED }

    public class BorderRadius
    {
        internal readonly float Radius;

        public BorderRadius(float radius) { Radius = radius; }
    }
}

namespace iText.Layout.Borders
{
    using iText.Kernel.Colors;

    public abstract class Border
    {
        internal readonly Color Color;
        internal readonly float Width;

        protected Border(Color color, float width) { Color = color; Width = width; }
    }

    public class SolidBorder : Border
    {
        public SolidBorder(Color color, float width) : base(color, width) { }
    }
}

namespace iText.Layout.Element
{
    using iText.IO.Image;
    using iText.Kernel.Colors;
    using iText.Kernel.Font;
    using iText.Layout.Borders;
    using iText.Layout.Properties;

    public class Image
    {
        internal readonly ImageData Data;
        internal float MarginBottom;

        public Image(ImageData data) { Data = data; }

        /// <summary>
        /// Alignment is ignored here, unlike iText; Signing.cs draws the image at the paragraph's
        /// left padding.
        /// </summary>
        public Image SetHorizontalAlignment(HorizontalAlignment alignment) => this;

        /// <summary>
        /// Auto-scaling is ignored here; Signing.cs instead caps the image at half the stamp's
        /// height, keeping its aspect ratio.
        /// </summary>
        public Image SetAutoScale(bool autoScale) => this;

        public Image SetMarginBottom(float margin) { MarginBottom = margin; return this; }
    }

    public class Text
    {
        internal readonly string Content;
        internal PdfFont Font;
        internal float FontSize = 12f;

        public Text(string text) { Content = text; }

        public Text SetFont(PdfFont font) { Font = font; return this; }

        public Text SetFontSize(float size) { FontSize = size; return this; }

        /// <summary>
        /// Text alignment is ignored here, unlike iText; the text is laid out as PDFsharp's
        /// XTextFormatter does by default.
        /// </summary>
        public Text SetTextAlignment(TextAlignment alignment) => this;
    }

    public class Paragraph
    {
        internal float Padding;
        internal Border Border;
        internal BorderRadius BorderRadius;
        internal Color BackgroundColor;
        internal readonly List<object> Elements = new List<object>();

        public Paragraph SetPadding(float padding) { Padding = padding; return this; }

        public Paragraph SetBorder(Border border) { Border = border; return this; }

        public Paragraph SetBorderRadius(BorderRadius radius) { BorderRadius = radius; return this; }

        public Paragraph SetBackgroundColor(Color color) { BackgroundColor = color; return this; }

        public Paragraph Add(Image image) { Elements.Add(image); return this; }

        public Paragraph Add(Text text) { Elements.Add(text); return this; }
    }
}

namespace iText.Kernel.Pdf.Xobject
{
    /// <summary>
    /// The signature's appearance layer: the paragraphs drawn on it.
    /// </summary>
    public class PdfFormXObject
    {
        internal readonly List<iText.Layout.Element.Paragraph> Paragraphs = new List<iText.Layout.Element.Paragraph>();
    }
}

namespace iText.Layout
{
    using iText.Kernel.Pdf;
    using iText.Kernel.Pdf.Xobject;
    using iText.Layout.Element;

    public class Canvas
    {
        private readonly PdfFormXObject _xObject;

        /// <summary>
        /// The document argument is ignored; paragraphs only collect on the layer, and Signing.cs
        /// draws them when the signature is saved.
        /// </summary>
        public Canvas(PdfFormXObject xObject, PdfDocument document) { _xObject = xObject; }

        public Canvas Add(Paragraph paragraph) { _xObject.Paragraphs.Add(paragraph); return this; }
    }
}
