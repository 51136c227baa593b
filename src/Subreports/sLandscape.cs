using System.Collections.Generic;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace Reporting.Subreports
{
    public static class sLandscape
    {
        /// <summary>
        /// Prints aSubReport in the given orientation and appends its pages to aReport's document,
        /// with a bookmark aText at the first appended page under aReport's bookmark aParentBookmark,
        /// or at the top level where there is none.
        /// </summary>
        public static void Add(XtraReport aReport, XtraReport aSubReport, string aParentBookmark, string aText, bool aLandscape)
        {
            aSubReport.Landscape = aLandscape;
            aSubReport.CreateDocument();
            int lFirstPage = aReport.Pages.Count;
            aReport.Pages.AddRange(aSubReport.Pages);
            BookmarkNode lParent = Find(aReport.BookmarkNodes, aParentBookmark);
            (lParent == null ? aReport.BookmarkNodes : lParent.Nodes).Add(new BookmarkNode(aText, aReport.Pages[lFirstPage]));
        }

        static BookmarkNode Find(IEnumerable<BookmarkNode> aNodes, string aText)
        {
            foreach (BookmarkNode lNode in aNodes)
            {
                BookmarkNode lFound = lNode.Text == aText ? lNode : Find(lNode.Nodes, aText);
                if (lFound != null)
                    return lFound;
            }
            return null;
        }
    }
}
