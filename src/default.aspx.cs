/*
 * Drives the plug-in's form page. On the first request it resolves the document, referral and
 * patient from the query string. On each postback it reloads them from the ids kept in hidden
 * fields and returns early, so edit mode and the Registration1 control's load are set up only on
 * the first request. Setting any of the three entity properties writes its id into its hidden
 * field, and OnPreRender sets them again before rendering. Edit mode is a ViewState flag that the
 * edit button turns on, and the save button hands the work to Registration1.submit.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using MediaFuture.Web.FormInput;
using SecondOpinion;

namespace DonorProtocol
{
    /// <summary>
    /// The plug-in's form page, opened at its ViewPageName: ?pidt=Site|Root for a new
    /// registration, ?pidt=Patient|Referral&amp;pid=ID for one under that patient or referral, and
    /// ?did=ID for a saved one. The patient, referral and document are kept across postbacks by
    /// their ids in hidden fields.
    /// </summary>
    public partial class _default : SOBasePage, IFormBasePage
    {
        protected HiddenField hidPatientID;
        protected HiddenField hidReferralID;
        protected HiddenField hidDocumentID;
        protected Button btnEdit;
        protected Button btnSave;
        protected Registration1 Registration1;

        private Patient _Patient;
        private Referral _Referral;
        private Document _Document;

        public event EventHandler EditModeChanged;

        public bool InEditMode
        {
            // When the flag is absent from ViewState, as before the first set, it reads as false.
            get { return ViewState["InEditMode"] != null && (bool)ViewState["InEditMode"]; }
            set
            {
                ViewState["InEditMode"] = value;
                if (EditModeChanged != null)
                    EditModeChanged(this, EventArgs.Empty);
            }
        }

        public Patient Patient
        {
            get { return _Patient; }
            set { _Patient = value; change_hidPatientID(value == null ? "" : value.PatientID.ToString()); }
        }

        public Referral Referral
        {
            get { return _Referral; }
            set { _Referral = value; change_hidReferralID(value == null ? "" : value.ReferralID.ToString()); }
        }

        public Document Document
        {
            get { return _Document; }
            set { _Document = value; change_hidDocumentID(value == null ? "" : value.DocumentID.ToString()); }
        }

        public void change_hidPatientID(string patientID)
        {
            hidPatientID.Value = patientID;
        }

        public void change_hidReferralID(string referralID)
        {
            hidReferralID.Value = referralID;
        }

        public void change_hidDocumentID(string documentID)
        {
            hidDocumentID.Value = documentID;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            using (var unitOfWork = new SecondOpinion.UnitOfWorkScope())
            {
                var context = unitOfWork.DbContext;
                if (IsPostBack)
                {
                    // Empty or unparsable fields give 0, so each lookup then matches only an
                    // entity whose id is 0.
                    int patientID = ToID(hidPatientID.Value), referralID = ToID(hidReferralID.Value), documentID = ToID(hidDocumentID.Value);
                    Patient = context.Patients.FirstOrDefault(p => p.PatientID == patientID);
                    Referral = context.Referrals.FirstOrDefault(r => r.ReferralID == referralID);
                    Document = context.Documents.FirstOrDefault(d => d.DocumentID == documentID);
                    // Returning here skips InEditMode and Registration1.load(), so a postback
                    // keeps the edit mode from ViewState and does not reload the control.
                    return;
                }

                // Example: ?pidt=Patient&pid=5 finds no document (did is absent, so 0) and no
                // referral, since pidt is not Referral, and then finds patient 5; ?did=7 takes the
                // referral from document 7 and the patient from that referral.
                int documentIDAsked = ToID(Request["did"]), pid = ToID(Request["pid"]);
                Document = context.Documents.FirstOrDefault(d => d.DocumentID == documentIDAsked);
                Referral = Document != null ? Document.Referral
                         : Request["pidt"] == "Referral" ? context.Referrals.FirstOrDefault(r => r.ReferralID == pid) : null;
                Patient = Referral != null ? Referral.Patient
                        : Request["pidt"] == "Patient" ? context.Patients.FirstOrDefault(p => p.PatientID == pid) : null;
            }
            // A new registration opens for editing and a saved one opens read-only; this runs
            // after the entities are set, so EditModeChanged handlers and load see them.
            InEditMode = Document == null;
            Registration1.load();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // A save gives new entities their ids after the properties were set.
            Patient = Patient;
            Referral = Referral;
            Document = Document;
            btnEdit.Visible = !InEditMode;
            btnSave.Visible = InEditMode;
        }

        protected void btnEdit_Click(object sender, EventArgs e)
        {
            InEditMode = true;
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // The argument is true when the page has no patient, as for a registration opened
            // under Site or Root.
            Registration1.submit(Patient == null);
        }

        public void submitFromExistingPatient(int patientID)
        {
            using (var unitOfWork = new SecondOpinion.UnitOfWorkScope())
                Patient = unitOfWork.DbContext.Patients.FirstOrDefault(p => p.PatientID == patientID);
            // An unknown id leaves Patient null, so submit is then told there is no patient.
            Registration1.submit(Patient == null);
        }

        /// <summary>The date format of the registration's site: the patient's, or for a new patient the site chosen in the form.</summary>
        public string getDateFormat()
        {
            // Without a patient the site comes from the lstSites drop-down in Registration1; the
            // cast assumes that control exists, and an unparsable selection looks up site 0.
            var site = Patient != null ? Patient.Site
                     : Bus.Dal.GetSiteBySiteID(ToID(((DropDownList)Registration1.FindControl("lstSites")).SelectedValue));
            // Example: a site with format dd/MM/yyyy returns that format; no site, or a null
            // format, gives MM/dd/yyyy.
            return site == null || site.DateFormat == null ? "MM/dd/yyyy" : site.DateFormat;
        }

        public void addFormInputError(FormInputField field, string message)
        {
            field.ShowError(message);
        }

        /// <summary>Creates a document of the given type under the page's referral and patient and adds it to the unit of work; the caller saves it.</summary>
        public Document CreateDoc(SecondOpinion.UnitOfWorkScope unitOfWork, string documentTypeGUID, string title, string parentIDType)
        {
            var document = unitOfWork.DbContext.Create<Document>();
            // The type must match both the GUID and the parent id type; with no match,
            // DocumentType stays null.
            document.DocumentType = unitOfWork.DbContext.DocumentTypes.FirstOrDefault(t => t.GUID == documentTypeGUID && t.ParentIDType == parentIDType);
            document.Title = title;
            document.Referral = Referral;
            document.Patient = Patient;
            // The document is only queued here and gets its id when the caller saves the unit of
            // work.
            unitOfWork.DbContext.Add(document);
            return document;
        }

        private static int ToID(string value)
        {
            int id;
            // Null, empty or non-numeric text gives 0, so "12" gives 12 and "abc" gives 0.
            return int.TryParse(value, out id) ? id : 0;
        }
    }
}
