// Stand-in for AjaxControlToolkit's HtmlEditorExtender: rich-text editing is the toolkit's browser
// script, so this leaves its target text box as it is.
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class HtmlEditorExtender : Control
    {
        public string TargetControlID { get; set; }
    }
}
