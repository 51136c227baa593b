/*
 * Shows a report in a modal preview window, first offering the structure dialog when the report
 * has nodes; closing that dialog without confirming cancels the preview.
 */
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.XtraReports.UI;
using System;
using System.Windows;

namespace Reporting {
	/// <summary>
	/// Interaction logic for ReportViewer.xaml
	/// </summary>
	public partial class ReportViewer : Window {
		public ReportViewer() {
			InitializeComponent();
		}

		public static void Execute(Type aReport,object aDataSource) {
			// Needs a parameterless constructor; the given object becomes the data of the report's
			// ObjectDataSource.
			var lReport = Activator.CreateInstance(aReport) as BaseReport;
			(lReport.DataSource as ObjectDataSource).DataSource = aDataSource;
			Execute(lReport);
		}

		public static void Execute(BaseReport aReport) {
			if(aReport.Nodes.Count > 0) {
				if(!wAdjustStructure.Execute(aReport))
					return;
			}
			var lForm = new ReportViewer();
			lForm.Loaded += (sender,e) => {
				lForm.Preview.DocumentSource = aReport;
				aReport.CreateDocument(true);
			};
			lForm.ShowDialog();
		}
	}
}
