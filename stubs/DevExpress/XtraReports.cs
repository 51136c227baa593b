// Stand-in for DevExpress reporting (XtraReports, XtraPrinting, DataAccess), a reporting engine that
// no registry serves here. It prints with no layout and no drawing: CreateDocument raises
// BeforePrint on the report, its bands and their controls, keeps the printed texts on one page and
// a bookmark node for each printed bookmark, then raises AfterPrint.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraPrinting {
	public enum TextAlignment { TopCenter, MiddleLeft, MiddleRight }

	/// <summary>
	/// Nothing is laid out here, so the padding is not kept.
	/// </summary>
	public struct PaddingInfo {
		public PaddingInfo(int aLeft, int aRight, int aTop, int aBottom, float aDpi) {
		}
	}

	public class Page {
		/// <summary>
		/// The texts of the controls printed on this page, as they were at print time.
		/// </summary>
		public List<string> Texts { get; } = new List<string>();
	}

	public class BookmarkNode {
		public BookmarkNode(string aText, Page aPage) {
			Text = aText;
			Page = aPage;
		}

		public string Text { get; }
		public Page Page { get; }
		public List<BookmarkNode> Nodes { get; } = new List<BookmarkNode>();
	}
}

namespace DevExpress.DataAccess.ObjectBinding {
	public class ObjectDataSource {
		public object DataSource { get; set; }
	}
}

namespace DevExpress.XtraReports.UI {
	public class XRControlStyle {
		public string Name { get; set; }
		public Font Font { get; set; }
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
		public Color BorderColor { get; set; }
		public TextAlignment TextAlignment { get; set; }
		public PaddingInfo Padding { get; set; }
	}

	public class XRControlStyleSheet : List<XRControlStyle> {
		public void AddRange(params XRControlStyle[] aStyles) => base.AddRange(aStyles);
	}

	public class XRControl : Component {
		public string Name { get; set; }
		public string Text { get; set; } = "";
		public string Bookmark { get; set; } = "";
		public List<XRControl> Controls { get; } = new List<XRControl>();
		public event PrintEventHandler BeforePrint;

		/// <summary>
		/// Raises BeforePrint; unless a handler cancels, keeps the text and the bookmark and prints
		/// the nested controls.
		/// </summary>
		internal void Print(XtraReport aReport, Page aPage) {
			var lArgs = new PrintEventArgs();
			BeforePrint?.Invoke(this, lArgs);
			if (lArgs.Cancel)
				return;
			if (Text != "")
				aPage.Texts.Add(Text);
			if (Bookmark != "")
				aReport.BookmarkNodes.Add(new BookmarkNode(Bookmark, aPage));
			foreach (XRControl lControl in Controls)
				lControl.Print(aReport, aPage);
		}
	}

	public class XRLabel : XRControl { }
	public class XRTableCell : XRControl { }

	public class Band : XRControl {
		public float HeightF { get; set; }
	}
	public class TopMarginBand : Band { }
	public class DetailBand : Band { }
	public class BottomMarginBand : Band { }
	public class DetailReportBand : Band { }

	public class XtraReport : Band, ISupportInitialize {
		public XRControlStyleSheet StyleSheet { get; } = new XRControlStyleSheet();
		public object DataSource { get; set; }
		public List<XRControl> Bands => Controls;
		public Margins Margins { get; set; }
		public string Version { get; set; }
		public bool Landscape { get; set; }
		public List<Page> Pages { get; } = new List<Page>();
		public List<BookmarkNode> BookmarkNodes { get; } = new List<BookmarkNode>();
		public event EventHandler AfterPrint;

		/// <summary>
		/// Starts a new document of one page, prints the report and its bands into it, then raises
		/// AfterPrint.
		/// </summary>
		public void CreateDocument(bool aBuildPagesInBackground = false) {
			Pages.Clear();
			BookmarkNodes.Clear();
			Pages.Add(new Page());
			Print(this, Pages[0]);
			AfterPrint?.Invoke(this, EventArgs.Empty);
		}

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}
}
