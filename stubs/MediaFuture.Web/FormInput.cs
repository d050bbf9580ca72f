// Stand-in for MediaFuture.Web, the host maker's form-input library: a field container that shows
// an error beside its inputs, a per-request collector of those errors, and a list helper.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MediaFuture.Web
{
    public static class ListControlExtensions
    {
        /// <summary>Selects the item with this value, adding it with this text where the list lacks it.</summary>
        public static void SelectListItemByValue(this DropDownList list, string text, string value)
        {
            var item = list.Items.FindByValue(value);
            if (item == null)
            {
                item = new ListItem(text, value);
                list.Items.Add(item);
            }
            list.ClearSelection();
            item.Selected = true;
        }
    }
}

namespace MediaFuture.Web.FormInput
{
    /// <summary>Collects the form's errors for one request, by the client id of their field.</summary>
    public class FormInputManager
    {
        private readonly Dictionary<string, string> _Errors = new Dictionary<string, string>();
        private bool _Showing;

        public static FormInputManager Instance
        {
            get
            {
                var manager = HttpContext.Current.Items[typeof(FormInputManager)] as FormInputManager;
                if (manager == null)
                    HttpContext.Current.Items[typeof(FormInputManager)] = manager = new FormInputManager();
                return manager;
            }
        }

        public bool HasFormInputErrors
        {
            get { return _Errors.Count > 0; }
        }

        public void EnsureFilledIn(TextBox textBox, string fieldClientID, string requiredMessage, string pattern, string patternMessage)
        {
            if (string.IsNullOrWhiteSpace(textBox.Text))
                AddError(fieldClientID, requiredMessage);
            else if (!Regex.IsMatch(textBox.Text, pattern))
                AddError(fieldClientID, patternMessage);
        }

        public void ShowFormInputErrors()
        {
            _Showing = true;
        }

        internal void AddError(string fieldClientID, string message)
        {
            if (!_Errors.ContainsKey(fieldClientID))
                _Errors[fieldClientID] = message;
        }

        internal string ShownError(string fieldClientID)
        {
            string message;
            return _Showing && _Errors.TryGetValue(fieldClientID, out message) ? message : null;
        }
    }

    /// <summary>Wraps one form field, its label and inputs, and shows its error message beside it.</summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class FormInputField : WebControl
    {
        public FormInputField() : base(HtmlTextWriterTag.Div)
        {
        }

        public void ShowError(string message)
        {
            FormInputManager.Instance.AddError(ClientID, message);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);
            var message = FormInputManager.Instance.ShownError(ClientID);
            if (message != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "form-input-error");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.WriteEncodedText(message);
                writer.RenderEndTag();
            }
        }
    }
}
