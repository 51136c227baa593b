/*
 * Adds a sub-report after a report prints: the constructor subscribes to the report's AfterPrint
 * event, and each time that event fires a new SubReport is built with data from the stored
 * delegate.
 */
using System;
using DevExpress.XtraReports.UI;
using DevExpress.DataAccess.ObjectBinding;

namespace Reporting
{
	public class AddReportNode<ToReport, SubReport> : ReportNode
		where ToReport : BaseReport
		where SubReport : BaseReport, new()
	{
		private Func<ToReport, Object> dataSource;
		private string parentBookmark;
		private bool landscape;

		public AddReportNode(String aText, ToReport aToReport, String aParentBookmark, Func<ToReport, Object> aDataSource, bool aVisible = true, bool aLandscape = true) : base(aText, aVisible)
		{
			// Each print of aToReport runs AfterPrint again, building another sub-report.
			aToReport.AfterPrint += AfterPrint;
			parentBookmark = aParentBookmark;
			dataSource = aDataSource;
			landscape = aLandscape;
		}

		void AfterPrint(object sender, EventArgs e)
		{
			if (Visible)
			{
				// A fresh instance is created on every print.
				SubReport subReport = new SubReport();
				(subReport.DataSource as ObjectDataSource).DataSource = dataSource(sender as ToReport);
				// The printed report is passed in as the parent, along with the bookmark, node
				// text and orientation.
				Subreports.sLandscape.Add(sender as XtraReport, subReport, parentBookmark, Text, landscape);
			}
		}
	}
}
