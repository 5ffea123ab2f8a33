// Stand-in for NetOffice.WordApi (the Word object model behind the mail editor of the host program Outlook, which
// can't be had here): a plain in-memory document with a selection, bookmarks, hyperlinks, inline pictures and HTML
// divisions anchored in its text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NetOffice.WordApi.Enums;

namespace NetOffice.WordApi.Enums
{
    public enum WdUnits { wdParagraph = 4, wdStory = 6 }

    public enum WdSelectionType { wdSelectionIP = 1, wdSelectionNormal = 2 }
}

namespace NetOffice.WordApi
{
    internal class Anchor
    {
        internal int Start, End;
    }

    /// <summary>
    /// A document. Paragraphs end with '\r' and the last paragraph mark always stays. Anchors (the selection,
    /// bookmarks, hyperlinks, pictures, divisions) move with text inserted or removed before them.
    /// </summary>
    public class Document : COMObject
    {
        internal readonly StringBuilder text = new StringBuilder("\r");
        private readonly List<Anchor> anchors = new List<Anchor>();
        internal readonly Anchor selection;
        internal readonly List<Bookmark> bookmarks = new List<Bookmark>();
        internal readonly List<Hyperlink> hyperlinks = new List<Hyperlink>();
        internal readonly List<InlineShape> shapes = new List<InlineShape>();
        internal readonly List<HTMLDivision> divisions = new List<HTMLDivision>();
        private readonly Application application;

        public Document()
        {
            selection = Track(0, 0);
            application = new Application(this);
        }

        public Document(COMObject parentObject, object underlyingObject) : base(parentObject, underlyingObject) { }

        internal Document R => (Document)UnderlyingObject;

        public Application Application => R.application;

        public Bookmarks Bookmarks => new Bookmarks(this, R);

        public Hyperlinks Hyperlinks => new Hyperlinks(this, R);

        public InlineShapes InlineShapes => new InlineShapes(this, R);

        public HTMLDivisions HTMLDivisions => new HTMLDivisions(this, R, 0, int.MaxValue, null);

        public Paragraphs Paragraphs => new Paragraphs(this, R);

        public Sections Sections => new Sections(this, R);

        public Indexes Indexes => new Indexes(this, R);

        public Signatures Signatures => new Signatures(this, R);

        public StoryRanges StoryRanges => new StoryRanges(this, R);

        internal Anchor Track(int start, int end)
        {
            var anchor = new Anchor { Start = start, End = end };
            anchors.Add(anchor);
            return anchor;
        }

        /// <summary>Replaces length characters at position by s and moves the anchors.</summary>
        internal void Edit(int position, int length, string s)
        {
            position = Math.Min(position, text.Length - 1);
            length = Math.Min(length, text.Length - 1 - position);
            text.Remove(position, length).Insert(position, s);
            // A position after the replaced text moves with it; one inside goes to its start (Start) or end (End).
            // At a plain insertion point a Start moves on, an End stays (a range doesn't grow at its end).
            int Shift(int p, bool start) =>
                p >= position + length && (length > 0 || p > position || start) ? p + s.Length - length
                : p > position ? (start ? position : position + s.Length) : p;
            foreach (var anchor in anchors)
            {
                var collapsed = anchor.Start == anchor.End;
                anchor.Start = Shift(anchor.Start, true);
                anchor.End = collapsed ? anchor.Start : Shift(anchor.End, false);
            }
        }
    }

    /// <summary>Word around a document: its selection.</summary>
    public class Application : COMObject
    {
        private readonly Document document;

        internal Application(Document document) { this.document = document; }

        public Selection Selection => new Selection(this, document);
    }

    public class Selection : COMObject
    {
        internal Selection(COMObject parentObject, Document document) : base(parentObject, document) { }

        private Document D => (Document)UnderlyingObject;

        private Anchor S => D.selection;

        public WdSelectionType Type => S.Start == S.End ? WdSelectionType.wdSelectionIP : WdSelectionType.wdSelectionNormal;

        public Range Range => new Range(this, D, S.Start, S.End);

        public void SetRange(int start, int end)
        {
            S.Start = start;
            S.End = end;
        }

        /// <summary>
        /// Collapses the selection (to its start when moving back) and moves it by count paragraphs (to paragraph
        /// starts) or to the story's start or end; collapsing a selection counts as one unit. Returns the units moved.
        /// </summary>
        public int Move(WdUnits unit, int count)
        {
            var text = D.text.ToString();
            var last = text.Length - 1;
            int p = count < 0 ? S.Start : S.End, n = Math.Abs(count), moved = 0;
            if (S.Start != S.End && n > 0) { n--; moved++; }
            if (unit == WdUnits.wdStory && n > 0)
            {
                p = count < 0 ? 0 : last;
                moved++;
            }
            for (; unit == WdUnits.wdParagraph && n > 0; n--, moved++)
            {
                if (count < 0)
                {
                    if (p == 0) break;
                    var q = text[p - 1] == '\r' ? p - 1 : p;
                    p = q == 0 ? 0 : text.LastIndexOf('\r', q - 1) + 1;
                }
                else
                {
                    var i = text.IndexOf('\r', p);
                    if (i >= last) break;
                    p = i + 1;
                }
            }
            S.Start = S.End = p;
            return count < 0 ? -moved : moved;
        }

        /// <summary>Replaces the selection by the text and leaves an insertion point after it.</summary>
        public void TypeText(string text)
        {
            int start = S.Start;
            D.Edit(start, S.End - start, text);
            S.Start = S.End = start + text.Length;
        }

        public void TypeParagraph() => TypeText("\r");
    }

    public class Range : COMObject
    {
        internal Range(COMObject parentObject, Document document, int start, int end) : base(parentObject, document)
        {
            Start = start;
            End = end;
        }

        private Document D => (Document)UnderlyingObject;

        public int Start { get; private set; }

        public int End { get; private set; }

        public string Text => D.text.ToString(Start, End - Start);

        public HTMLDivisions HTMLDivisions => new HTMLDivisions(this, D, Start, End, null);
    }

    /// <summary>Something at a place in a document's text.</summary>
    public abstract class Anchored : COMObject
    {
        internal readonly Document document;
        internal readonly Anchor anchor;

        internal Anchored(Document document, Anchor anchor)
        {
            this.document = document;
            this.anchor = anchor;
        }

        public Range Range => new Range(this, document, anchor.Start, anchor.End);
    }

    public class Bookmark : Anchored
    {
        internal Bookmark(Document document, Anchor anchor, string name) : base(document, anchor) { Name = name; }

        public string Name { get; }
    }

    public class Hyperlink : Anchored
    {
        internal Hyperlink(Document document, Anchor anchor, string address, string subAddress, string screenTip) : base(document, anchor)
        {
            Address = address;
            SubAddress = subAddress;
            ScreenTip = screenTip;
        }

        public string Address { get; }
        public string SubAddress { get; }
        public string ScreenTip { get; }
        public string TextToDisplay => Range.Text;
    }

    /// <summary>A picture in the text; it takes one character.</summary>
    public class InlineShape : Anchored
    {
        internal InlineShape(Document document, Anchor anchor) : base(document, anchor) { }
    }

    public class HTMLDivision : Anchored
    {
        internal HTMLDivision(Document document, Anchor anchor) : base(document, anchor) { }

        public HTMLDivisions HTMLDivisions => new HTMLDivisions(this, document, anchor.Start, anchor.End, this);
        public float LeftIndent { get; set; }
        public float SpaceAfter { get; set; }
        public float SpaceBefore { get; set; }
    }

    public class Paragraph : Anchored
    {
        internal Paragraph(Document document, Anchor anchor) : base(document, anchor) { }
    }

    public class Section : Anchored
    {
        internal Section(Document document, Anchor anchor) : base(document, anchor) { }
    }

    public class Bookmarks : COMCollection<Bookmark>
    {
        internal Bookmarks(COMObject parentObject, Document document) : base(parentObject, document) { }

        private Document D => (Document)UnderlyingObject;

        internal override IList Roots => D.bookmarks;

        public Bookmark this[string name] => D.bookmarks.Find(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase));

        public bool Exists(string name) => this[name] != null;
    }

    public class Hyperlinks : COMCollection<Hyperlink>
    {
        internal Hyperlinks(COMObject parentObject, Document document) : base(parentObject, document) { }

        private Document D => (Document)UnderlyingObject;

        internal override IList Roots => D.hyperlinks;

        /// <summary>Links the anchor's text to the address; textToDisplay (or, at an insertion point, the address) replaces it.</summary>
        public Hyperlink Add(Range anchor, string address, string subAddress, string screenTip, string textToDisplay)
        {
            int start = anchor.Start, end = anchor.End;
            var text = textToDisplay ?? (start == end ? address : null);
            if (text != null)
            {
                D.Edit(start, end - start, text);
                end = start + text.Length;
            }
            var hyperlink = new Hyperlink(D, D.Track(start, end), address, subAddress, screenTip);
            D.hyperlinks.Add(hyperlink);
            return hyperlink;
        }
    }

    public class InlineShapes : COMCollection<InlineShape>
    {
        internal InlineShapes(COMObject parentObject, Document document) : base(parentObject, document) { }

        private Document D => (Document)UnderlyingObject;

        internal override IList Roots => D.shapes;

        /// <summary>Puts the picture in place of the range.</summary>
        public InlineShape AddPicture(string fileName, bool linkToFile, bool saveWithDocument, Range range)
        {
            D.Edit(range.Start, range.End - range.Start, "\x01");
            var shape = new InlineShape(D, D.Track(range.Start, range.Start + 1));
            D.shapes.Add(shape);
            return shape;
        }
    }

    /// <summary>The divisions overlapping a part of the text (all of it for the document), without the owner.</summary>
    public class HTMLDivisions : COMCollection<HTMLDivision>
    {
        private readonly int start, end;
        private readonly HTMLDivision owner;

        internal HTMLDivisions(COMObject parentObject, Document document, int start, int end, HTMLDivision owner) : base(parentObject, document)
        {
            this.start = start;
            this.end = end;
            this.owner = owner;
        }

        private Document D => (Document)UnderlyingObject;

        internal override IList Roots => D.divisions.Where(d => d != owner && d.anchor.Start < end && d.anchor.End > start).ToList();

        /// <summary>How many divisions enclose this part of the text.</summary>
        public int NestingLevel => D.divisions.Count(d => d != owner && d.anchor.Start <= start && d.anchor.End >= end);
    }

    public class Paragraphs : COMCollection<Paragraph>
    {
        internal Paragraphs(COMObject parentObject, Document document) : base(parentObject, document) { }

        internal override IList Roots
        {
            get
            {
                var document = (Document)UnderlyingObject;
                var text = document.text.ToString();
                var paragraphs = new List<Paragraph>();
                for (int s = 0, e; s < text.Length; s = e)
                {
                    e = text.IndexOf('\r', s) + 1;
                    paragraphs.Add(new Paragraph(document, new Anchor { Start = s, End = e }));
                }
                return paragraphs;
            }
        }
    }

    /// <summary>One section: the whole text.</summary>
    public class Sections : COMCollection<Section>
    {
        internal Sections(COMObject parentObject, Document document) : base(parentObject, document) { }

        internal override IList Roots => new[] { new Section((Document)UnderlyingObject, new Anchor { End = ((Document)UnderlyingObject).text.Length }) };
    }

    /// <summary>One story: the main text.</summary>
    public class StoryRanges : COMCollection<Range>
    {
        internal StoryRanges(COMObject parentObject, Document document) : base(parentObject, document) { }

        internal override IList Roots => new[] { new Range(this, (Document)UnderlyingObject, 0, ((Document)UnderlyingObject).text.Length) };
    }

    /// <summary>Indexes of the document: this document model has none.</summary>
    public class Indexes : COMCollection<COMObject>
    {
        internal Indexes(COMObject parentObject, Document document) : base(parentObject, document) { }

        internal override IList Roots => new COMObject[0];
    }

    /// <summary>Digital signatures of the document: this document model has none.</summary>
    public class Signatures : COMCollection<COMObject>
    {
        internal Signatures(COMObject parentObject, Document document) : base(parentObject, document) { }

        internal override IList Roots => new COMObject[0];
    }
}
