// Stand-in for DevExpress WPF printing, a document preview that no registry serves here. It only
// has to build: WPF does not run here.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/printing", "DevExpress.Xpf.Printing")]

namespace DevExpress.Xpf.Printing {
	public class DocumentPreviewControl : Control {
		public object DocumentSource { get; set; }
	}
}
