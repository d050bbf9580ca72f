/*
 * Registers or edits a patient, a referral and a per-document registration record, showing either
 * an edit panel or a read-only panel according to the page's edit mode. load() fills text boxes
 * and labels together from the page's Patient, Referral and Document and the matching Registration
 * row. submit() runs FieldsAreValid, checks for duplicates when asked to, saves patient and
 * referral in one unit of work, creates the document if there is none, logs the save, then saves
 * the registration in a second unit of work and registers a navigation script. Dates are typed in
 * the page's date format, with " HH:mm" added for times.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SecondOpinion;
using System.Data;
using MediaFuture.Web;
using System.Security.Cryptography;
using System.Globalization;
using MediaFuture.Web.FormInput;
using SecondOpinion.SOOEMRAPI;

namespace DonorProtocol
{
    public partial class Registration1 : SOBaseUserControl
    {
        bool InEditMode { get { return this.FormBasePage.InEditMode; } }
        /// <summary>
        /// Patient, Referral and Document are read and written through FormBasePage, so an
        /// assignment in submit() replaces the page's own copy, and later steps and load() see that
        /// value.
        /// </summary>
        Patient Patient { get { return this.FormBasePage.Patient; } set { this.FormBasePage.Patient = value; } }
        Referral Referral { get { return this.FormBasePage.Referral; } set { this.FormBasePage.Referral = value; } }
        Document Document { get { return this.FormBasePage.Document; } set { this.FormBasePage.Document = value; } }

        /// <summary>
        /// Holds the ID of a patient picked from the matched-patients list; btnNewPatient_Click
        /// parses it with Int32.Parse, so an empty or non-numeric value throws there.
        /// </summary>
        protected HiddenField hidExistingPatientID;
        /// <summary>
        /// load() sets each of these four fields to "0" whenever it fills the matching date-time
        /// text box; nothing else in this class reads or writes them.
        /// </summary>
        protected HiddenField hCompUTCtxtLastSeenWell;
        protected HiddenField hCompUTCtxtArrivalAtED;
        protected HiddenField hCompUTCtxtCTHead;
        protected HiddenField hCompUTCtxtConsultBegan;
        protected HiddenField hfDateFormat;
        protected HiddenField hfToLocalTime;
        /// <summary>
        /// Casts FormBasePage to SOBasePage, so the hosting page must derive from SOBasePage.
        /// </summary>
        User CurrentUser { get { return ((SOBasePage)FormBasePage).CurrentUser; } }

        /// <summary>
        /// Casting Page to _default means this control only works on that page type; the
        /// subscription is made on every load of the control.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ((_default)this.Page).EditModeChanged += new EventHandler(EditModeChanged);
        }

        /// <summary>
        /// load() also calls this directly, so the panels are set even when the page raises no
        /// event.
        /// </summary>
        protected void EditModeChanged(object sender, EventArgs e)
        {
            changeViewPanels();
        }

        private void changeViewPanels()
        {
            // Exactly one of the two panels is visible at a time.
            this.pnlEdit.Visible = InEditMode;
            this.pnlRead.Visible = !InEditMode;
        }

        /// <summary>
        /// Log the creation/updating of this document.
        /// </summary>
        /// <param name="isNew"></param>
        private void LogSubmit(bool isNew)
        {
            string action = "";
            if (isNew)
            {
                action = "Create";
            }
            else
            {
                action = "Update";
            }
            // The site details come from Document.Patient while the patient IDs come from the
            // Patient property, so Document must already be set; submit() calls this only after it
            // has created or reused the document. isNew is the referral's new flag, so the action
            // says "Create" only when a referral was created.
            Bus.AuditEntry(new AuditParams()
            {
                Action = action,
                Source = "RESTApi",
                CUID = CurrentUserID,
                CUUsername = CurrentUser.UserName,
                SiteID = Document.Patient.Site.SiteID,
                SiteName = Document.Patient.Site.Name,
                PatientID = Patient.PatientID,
                PatientVisibleID = Patient.VisibleID,
                ReferralID = Referral.ReferralID,
                ReferralVisibleID = Referral.SecondaryID,
                ObjectType = "Plugin",
                ObjectID = Document.DocumentID,
                ObjectAddtnl = "DonorProtocol"
            });
        }

        private void LoadUserSites(SecondOpinion.UnitOfWorkScope unitOfWork)
        {
            // The sites come from the base page's list for the current user, so only sites
            // available to that user can be chosen.
            var sites = ((SOBasePage)Page).CurrentUserAvailableSites;
            lstSites.DataSource = sites;
            lstSites.DataBind();
            string dateFormatOfCurrentSite;
            //put dateformats on the options
            if (sites.Count() > 1)
            {
                // A placeholder with value "0" is added only when there is more than one site;
                // FieldsAreValid rejects "0", so with two or more sites the user must pick one
                // explicitly.
                lstSites.Items.Insert(0, new ListItem("--Choose a site--", "0"));

                foreach(ListItem li in lstSites.Items)
                {
                    // Every option value goes through int.Parse, the placeholder included. With
                    // sites 3 and 7 the values are "0", "3", "7"; "0" matches no site and gets the
                    // default "MM/dd/yyyy", as does a site whose DateFormat is null.
                    dateFormatOfCurrentSite = sites.Where(us => us.SiteID == int.Parse(li.Value)).Select(uss => uss.DateFormat).FirstOrDefault();
                    li.Attributes.Add("data-dateformat", dateFormatOfCurrentSite == null ? "MM/dd/yyyy" : dateFormatOfCurrentSite);
                }
            }

            if (Patient != null)
            {
                //select Site dropdown item
                var tmpPat = unitOfWork.DbContext.Patients.Where(p => p.PatientID == Patient.PatientID).FirstOrDefault();
                // Reads the patient again through this unit of work, then selects its site by name
                // and ID.
                lstSites.SelectListItemByValue(tmpPat.Site.Name, tmpPat.Site.SiteID.ToString());
                // The site row is hidden for an existing patient, so submit() saves the
                // preselected site.
                trSites.Visible = false;
            }
            else
            {
                // The HttpRequest indexer checks the query string, form, cookies and server
                // variables. Only the "Site" case does anything, and a non-numeric pid throws in
                // int.Parse.
                if (Request["pidt"] != null)
                {
                    string pidt = Request["pidt"];
                    switch (pidt)
                    {
                        case "Site":
                            if (Request["pid"] != null)
                            {
                                var tmpSiteID = int.Parse(Request["pid"]);
                                var tmpSite = Bus.Dal.GetSiteBySiteID(tmpSiteID);
                                if (tmpSite != null)
                                {
                                    lstSites.SelectListItemByValue(tmpSite.Name, tmpSite.SiteID.ToString());
                                }
                            }
                            break;
                    }
                }
            }


        }

        //this handles blank entries and MM/dd - yyyy formats that TryParseExact allows for
        private bool isDateError(string date, string dateFormat)
        {
            DateTime tmpDate;

            // Parsing uses en-US culture and the exact format given, so an empty string or an
            // impossible date such as "02/30/2020" with "MM/dd/yyyy" counts as an error.
            if (!DateTime.TryParseExact(date, dateFormat, new CultureInfo("en-US"), DateTimeStyles.None, out tmpDate)) return true;

            return false;
        }

        private bool FieldsAreValid()
        {
            using (var unitOfWork = new SecondOpinion.UnitOfWorkScope())
            {
                var formInputManager = FormInputManager.Instance;

                // The pattern accepts one or more word characters (letters, digits, underscore),
                // spaces and ' , . ( ) - # &, so "O'Brien-Smith" passes and "Smith/Jones" fails.
                formInputManager.EnsureFilledIn(txtVisibleID, fldVisibleID.ClientID, "The patient ID is required.", @"^[ ',.()\-\w#&]+$", "The Patient ID can only contain letters, numbers, spaces, and the following: ,.()-_'#&.");
                formInputManager.EnsureFilledIn(txtFirstName, fldFirstName.ClientID, "The first name is required.", @"^[ ',.()\-\w#&]+$",
                            "The First Name can only contain letters, numbers, spaces, and the following: ,.()-_'#&.");
                formInputManager.EnsureFilledIn(txtLastName, fldLastName.ClientID, "The last name is required.", @"^[ ',.()\-\w#&]+$",
                            "The Last Name can only contain letters, numbers, spaces, and the following: ,.()-_'#&.");

                // Weight is optional, but if given it must parse as an integer, so "72" passes and
                // "72.5" fails. This check is what keeps the int.Parse in submit() from throwing.
                if (!string.IsNullOrEmpty(txtWeight.Text))
                {
                    int tmpWeight = 0;
                    if (!int.TryParse(txtWeight.Text, out tmpWeight))
                    {
                        ((_default)this.Page).addFormInputError(fldWeight, "Weight should be an integer value");
                    }
                }

                // The birth date is checked against the page's date format only, with no time
                // part.
                if (isDateError(txtDateOfBirth.Text, ((_default)this.Page).getDateFormat()))
                {
                    if (string.IsNullOrEmpty(txtDateOfBirth.Text))
                    {
                        // A blank birth date is replaced with 1 January 1751 in the page's date
                        // format so it passes the check and gets stored. load() shows any birth
                        // date in year 1751 as blank, so the two places must keep the same year.
                        txtDateOfBirth.Text = new DateTime(1751, 1, 1).ToString(((_default)this.Page).getDateFormat(), new CultureInfo("en-US"));
                    }
                    else
                    {
                        fldDateOfBirth.ShowError("A valid date is required.");
                    }
                }
            
                if (!string.IsNullOrEmpty(txtAge.Text))
                {
                    int tmpAge = 0;
                    // The TryParse result is ignored: text that does not parse leaves 0. That
                    // means "abc", "0" and "-3" all fail the check below, while "12" passes and is
                    // later read with int.Parse in submit().
                    int.TryParse(txtAge.Text, out tmpAge);

                    if (tmpAge < 1)
                    {
                        fldAge.ShowError("Age should be an integer value.");
                    }
                }
                
                // The four date-time fields are optional. Each uses the page's format plus "
                // HH:mm", so with "MM/dd/yyyy" the value "03/05/2020 14:30" passes and "03/05/2020
                // 2:30 PM" fails.
                if (!string.IsNullOrEmpty(txtLastSeenWell.Text))
                {
                    if (isDateError(txtLastSeenWell.Text, ((_default)this.Page).getDateFormat()+" HH:mm"))
                    {
                        fldLastSeenWell.ShowError("A valid date is required.");
                    }
                }

                if (!string.IsNullOrEmpty(txtArrivalAtED.Text))
                {
                    if (isDateError(txtArrivalAtED.Text, ((_default)this.Page).getDateFormat() + " HH:mm"))
                    {
                        fldArrivalAtED.ShowError("A valid date is required.");
                    }
                }

                if (!string.IsNullOrEmpty(txtConsultBegan.Text))
                {
                    if (isDateError(txtConsultBegan.Text, ((_default)this.Page).getDateFormat() + " HH:mm"))
                    {
                        fldConsultBegan.ShowError("A valid date is required.");
                    }
                }

                if (!string.IsNullOrEmpty(txtCTHead.Text))
                {
                    if (isDateError(txtCTHead.Text, ((_default)this.Page).getDateFormat() + " HH:mm"))
                    {
                        fldCTHead.ShowError("A valid date is required.");
                    }
                }

                //Custom Picklist Validation

                if (!rbFemale.Checked && !rbMale.Checked) fldGender.ShowError("Please choose a gender.");

                // Value "0" is the placeholder from LoadUserSites, which is present only when the
                // user has more than one site.
                if (lstSites.SelectedItem.Value == "0")
                {
                    fldSiteName.ShowError("You must specify which site this patient is associated with.");
                }

                //end Custom Picklist


                //show errors
                if (formInputManager.HasFormInputErrors)
                {
                    // The result depends only on the manager's error state after all checks have
                    // run, so every error is collected before anything is shown.
                    formInputManager.ShowFormInputErrors();

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true only after everything is saved and navigation is registered. It returns
        /// false on a validation failure, or when isNewPat finds possible duplicates, and in both
        /// cases nothing is written.
        /// </summary>
        public bool submit(bool isNewPat = false)
        {
            if (FieldsAreValid())
            {
                using (var unitOfWork = new SecondOpinion.UnitOfWorkScope())
                {
                    // The placeholder "0" was already rejected by FieldsAreValid, so this is a
                    // real site ID.
                    var siteSelected = Bus.Dal.GetSiteBySiteID(int.Parse(lstSites.SelectedValue));

                    DateTime keyedDOB;
                    // Any blank birth date was turned into 1 January 1751 during validation, so
                    // here keyedDOB is either the typed date or that value.
                    DateTime.TryParseExact(txtDateOfBirth.Text, ((_default)this.Page).getDateFormat(), new CultureInfo("en-US"), DateTimeStyles.None, out keyedDOB);

                    //if user is creating a new patient, we want to do a check that the patient doesn't exist, 
                    //even though the user didn't select match before.
                    if (isNewPat)
                    {
                        // A duplicate is a patient at the same site with the same VisibleID, or
                        // with the same last name and birth date. Two patients saved with a blank
                        // birth date and the same last name match each other, because both are
                        // stored as 1 January 1751.
                        var duplicatePatients = unitOfWork.DbContext.Patients.Where(p => p.Site.SiteID == siteSelected.SiteID && (p.VisibleID == txtVisibleID.Text || (p.LastName == txtLastName.Text && p.DateOfBirth == keyedDOB)))
                                                             .Select(p => new matchedPatient { FirstName = p.FirstName, LastName = p.LastName, VisibleID= p.VisibleID, PatientID = p.PatientID}).ToList();

                        if (duplicatePatients.Count > 0)
                        {
                            lstvMatchedPatients.DataSource = duplicatePatients;
                            lstvMatchedPatients.DataBind();
                            //open modal
                            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "matchedPatients", "$(window).load(function () { launchMatchedPatients(); });", true);
                            return false;
                        }

                    }
                    
                    //New vs existing patient
                    if (Patient == null)
                    {
                        // A new patient is created and added to this unit of work and gets its
                        // author and timestamps here. For an existing patient, the page's copy is
                        // replaced by the row read through this unit of work, so the edits below
                        // are saved by its SaveChanges.
                        Patient = unitOfWork.DbContext.Create<Patient>();
                        Patient.UpdatedDt = Patient.CreatedDt = DateTime.Now;
                        Patient.Author = CurrentUser;

                        unitOfWork.DbContext.Add(Patient);
                    }
                    else
                    {
                        Patient = unitOfWork.DbContext.Patients.Where(p => p.PatientID == Patient.PatientID).FirstOrDefault();
                    }

                    bool isNewRef = false;
                    // isNewRef records whether the referral was created in this call and decides
                    // "Create" or "Update" in LogSubmit.
                    if (Referral == null)
                    {

                        Referral = unitOfWork.DbContext.Create<Referral>();
                        Referral.UpdatedDt = Referral.CreatedDt = DateTime.Now;
                        Referral.Author = CurrentUser;
                        unitOfWork.DbContext.Add(Referral);
                        isNewRef = true;
                    }
                    else
                    {
                        Referral = unitOfWork.DbContext.Referrals.Where(r => r.ReferralID == Referral.ReferralID).FirstOrDefault();
                        isNewRef = false;
                    }

                    //Save Patient
                    Patient.UpdatedDt = DateTime.Now;

                    Patient.FirstName = txtFirstName.Text;
                    Patient.LastName = txtLastName.Text;
                    Patient.VisibleID = txtVisibleID.Text;
                    Patient.DateOfBirth = keyedDOB;
                    // Anything other than the Male radio saves "F"; validation has already
                    // required one of the two to be checked.
                    if (rbMale.Checked)
                        Patient.Gender = "M";
                    else
                        Patient.Gender = "F";
                    // A blank weight is saved as 0, and load() writes Weight.ToString() without a
                    // blank check, so it comes back as "0".
                    Patient.Weight = string.IsNullOrEmpty(txtWeight.Text) ? 0 : int.Parse(txtWeight.Text);
                    Patient.isWeightKGS = rbWeightKGS.Checked;
                    Patient.Site = siteSelected;

                    // The patient is saved before the referral is filled in and linked to it; both
                    // use the same unit of work.
                    unitOfWork.SaveChanges();

                    //Save Referral
                    Referral.UpdatedDt = DateTime.Now;

                    Referral.Patient = Patient;
                    Referral.Body = txtBody.Text;
                    Referral.SecondaryID = txtReferralID.Text;
                    Referral.Summary = "DonorProtocol";
                    // The specialty is looked up by the name "Neurology" and is null if no such
                    // row exists. Urgency, Ready and Summary are set to the same fixed values on
                    // every save.
                    Referral.Specialty = unitOfWork.DbContext.Specialties.Where(s => s.Name == "Neurology").FirstOrDefault();
                    Referral.Urgency = 4;
                    Referral.Ready = true;
                    unitOfWork.SaveChanges();

                    //patient Custom data
                    var tmpZimLink = new ZimbraLink();
                    // Both of these calls run on every successful save, for new and existing
                    // patients alike, after the referral has been committed.
                    tmpZimLink.createZimbraContact(Patient);

                    SOOEMRAPI.updatePatient(Patient, base.CurrentUserID);

                    //create new document
                    if (Document == null)
                    {
                        // The document is created through the page with a fixed identifier string.
                        // It is assigned to Document only after SaveChanges, and its DocumentID is
                        // then used by LogSubmit and by the second unit of work.
                        Document tmpDoc = ((_default)this.Page).CreateDoc(unitOfWork, "78603722-90e0-4117-b5e8-805d0d3f4b67", String.Empty, "Referral");
                        tmpDoc.UpdatedDt = tmpDoc.CreatedDt = DateTime.Now;

                        unitOfWork.SaveChanges();

                        Document = tmpDoc;
                    }


                    //logging
                    LogSubmit(isNewRef);

                }

                using (var unitOfWork = new UnitOfWorkScope())
                {
                    // There is one registration row per document, looked up by DocumentID and
                    // created if missing.
                    var tmpReg = unitOfWork.DbContext.Registrations.Where(r => r.DocumentID == Document.DocumentID).FirstOrDefault();

                    //if document isn't saved to this protocol yet.
                    if (tmpReg == null)
                    {
                        tmpReg = unitOfWork.DbContext.Create<SecondOpinion.Registration>();
                        tmpReg.DocumentID = Document.DocumentID;

                        unitOfWork.DbContext.Add(tmpReg);
                    }

                    tmpReg.HandednessRight = rbRight.Checked;
                    tmpReg.HandednessLeft = rbLeft.Checked;
                    tmpReg.HandednessUnknown = rbUnknown.Checked;

                    // Each flag is true only when its Yes radio is checked, so leaving both radios
                    // clear saves false, which load() later shows as "No".
                    tmpReg.OnsetWitnessed = rbOWYes.Checked;
                    tmpReg.WokeWithSymptoms = rbWWSYes.Checked;
                    // A blank age is saved as 0, which load() shows as blank.
                    tmpReg.Age = string.IsNullOrEmpty(txtAge.Text) ? 0 : int.Parse(txtAge.Text);

                    // A blank date-time box leaves the stored value as it was, so clearing a box
                    // while editing does not erase an earlier value.
                    if (!string.IsNullOrEmpty(txtLastSeenWell.Text))
                    {
                        tmpReg.LastSeenWell = toUTC(txtLastSeenWell.Text);
                    }

                    if (!string.IsNullOrEmpty(txtArrivalAtED.Text))
                    {
                        tmpReg.ArrivalAtED = toUTC(txtArrivalAtED.Text);
                    }

                    if (!string.IsNullOrEmpty(txtConsultBegan.Text))
                    {
                        tmpReg.ConsutBegan = toUTC(txtConsultBegan.Text);

                    }

                    if (!string.IsNullOrEmpty(txtCTHead.Text))
                    {
                        tmpReg.CTHead = toUTC(txtCTHead.Text);
                    }

                    unitOfWork.SaveChanges();
                }

                // This uses ScriptManager startup registration, unlike the duplicate path, which
                // uses ClientScript. It passes the saved referral's ID to the parent frame's
                // navigate call.
                var strScript = "parent.ObjHandler.navigate('Referral'," + Referral.ReferralID + ");";
                ScriptManager.RegisterStartupScript(this, this.GetType(), "Navigate", strScript, true);
                return true;
            }
            return false;
        }

        private DateTime toUTC(String datetime)
        {
            DateTime tmpDate;
            // On a parse failure tmpDate is DateTime.MinValue; callers only pass values that
            // already passed validation.
            DateTime.TryParseExact(datetime, ((_default)this.Page).getDateFormat()+" HH:mm", new CultureInfo("en-US"), DateTimeStyles.None, out tmpDate);
            // The parsed value has Unspecified kind, so ToUniversalTime treats it as server-local
            // time. For example, on a server at UTC+2, "03/05/2020 14:30" is stored as 12:30 UTC.
            return tmpDate.ToUniversalTime();
        }

        /// <summary>
        /// Each value is written to both the edit text box and the read-only label, so whichever
        /// panel changeViewPanels shows already has its data.
        /// </summary>
        public void load()
        {
            var dateFormat = ((_default)this.Page).getDateFormat();

            using (var unitOfWork = new SecondOpinion.UnitOfWorkScope())
            {
                LoadUserSites(unitOfWork);

                //readonly control text
                this.lblSiteName.Text = Patient == null ? "" : Patient.Site.Name;

                if (Patient != null)
                {
                    //Patient
                    
                    this.txtFirstName.Text = this.lblFirstName.Text = Patient.FirstName;
                    this.txtLastName.Text = this.lblLastName.Text = Patient.LastName;
                    this.txtVisibleID.Text = this.lblVisibleID.Text = Patient.VisibleID;
                    this.txtDateOfBirth.Text = this.lblDateOfBirth.Text = Patient.DateOfBirth.Year == 1751 ? "" : Patient.DateOfBirth.ToString(dateFormat);
                    rbMale.Checked = (Patient.Gender == "M");
                    rbFemale.Checked = (Patient.Gender == "F");

                    lblGender.Text = Patient.Gender == "M" ? "Male" : Patient.Gender == "F" ? "Female" : "";

                    this.txtWeight.Text = this.lblWeight.Text = Patient.Weight.ToString();
                    rbWeightKGS.Checked = Patient.isWeightKGS;
                    rbWeightLBS.Checked = !Patient.isWeightKGS;

                    // The unit text is appended only to the label; the text box keeps the bare
                    // number.
                    lblWeight.Text = lblWeight.Text + " " + (Patient.isWeightKGS ? "kgs" : "lbls");

                    ((_default)this.Page).change_hidPatientID(Patient.PatientID.ToString());
                }

                if (Referral != null)
                {
                    //Referral

                    this.txtReferralID.Text = this.lblReferralID.Text = Referral.SecondaryID;
                    this.txtBody.Text = this.lblReferralBody.Text = Referral.Body;

                    ((_default)this.Page).change_hidReferralID(Referral.ReferralID.ToString());
                }
            }

            using (var unitOfWork = new UnitOfWorkScope())
            {
                if (Document != null)
                {

                    // The same DocumentID lookup as in submit(), so an edit loads the row that the
                    // last save wrote.
                    var tmpReg = unitOfWork.DbContext.Registrations.Where(r => r.DocumentID == Document.DocumentID).FirstOrDefault();

                    if (tmpReg != null)
                    {
                        rbRight.Checked = tmpReg.HandednessRight;
                        rbLeft.Checked = tmpReg.HandednessLeft;
                        rbUnknown.Checked = tmpReg.HandednessUnknown;

                        // Picks the text of the first checked handedness radio, checking Right,
                        // then Left, then Unknown, and is empty if none is checked.
                        lblHandedness.Text = rbRight.Checked ? rbRight.Text :
                                                rbLeft.Checked ? rbLeft.Text :
                                                    rbUnknown.Checked ? rbUnknown.Text : "";


                        rbOWYes.Checked = tmpReg.OnsetWitnessed;
                        rbOWNo.Checked = !tmpReg.OnsetWitnessed;

                        lblOnsetWitnessed.Text = tmpReg.OnsetWitnessed ? "Yes" : "No";

                        rbWWSYes.Checked = tmpReg.WokeWithSymptoms;
                        rbWWSNo.Checked = !tmpReg.WokeWithSymptoms;

                        lblWokeWithSymptoms.Text = tmpReg.WokeWithSymptoms ? "Yes" : "No";


                        DateTime tmpDate = new DateTime();

                        // default(DateTime) stands for a value that was never saved and is shown
                        // blank. Saved values are formatted as stored, using the page's date
                        // format plus " HH:mm".
                        this.txtLastSeenWell.Text = (this.lblLastSeenWell.Text = tmpReg.LastSeenWell == tmpDate ? "" : tmpReg.LastSeenWell.ToString(dateFormat + " HH:mm"));
                        hCompUTCtxtLastSeenWell.Value = "0";


                        this.txtArrivalAtED.Text = (this.lblArrivalAtED.Text = tmpReg.ArrivalAtED == tmpDate ? "" : tmpReg.ArrivalAtED.ToString(dateFormat + " HH:mm"));
                        hCompUTCtxtArrivalAtED.Value = "0";


                        this.txtConsultBegan.Text = (this.lblConsultBegan.Text = tmpReg.ConsutBegan == tmpDate ? "" : tmpReg.ConsutBegan.ToString(dateFormat + " HH:mm"));
                        hCompUTCtxtConsultBegan.Value = "0";


                        this.txtCTHead.Text = (this.lblCTHead.Text = tmpReg.CTHead == tmpDate ? "" : tmpReg.CTHead.ToString(dateFormat + " HH:mm"));
                        hCompUTCtxtCTHead.Value = "0";


                        // An age of 0, the value saved for a blank box, is shown as blank.
                        this.txtAge.Text = this.lblAge.Text = tmpReg.Age == 0 ? "" : tmpReg.Age.ToString();


                    }

                    ((_default)this.Page).change_hidDocumentID(Document.DocumentID.ToString());
                }
            }

            //if it's a new patient
            if (string.IsNullOrEmpty(txtLastSeenWell.Text))
            {
                // When no last-seen-well time came from storage, the box defaults to the current
                // UTC time in the same format.
                txtLastSeenWell.Text = DateTime.UtcNow.ToString(dateFormat + " HH:mm");
                hCompUTCtxtLastSeenWell.Value = "0";
            }

            // Runs the same handler the page's event uses, so the panel visibility matches the
            // current edit mode after loading.
            EditModeChanged(new object(), new EventArgs());
        }

        protected void btnNewPatient_Click(object sender, EventArgs e)
        {
            ((_default)this.Page).submitFromExistingPatient(Int32.Parse(hidExistingPatientID.Value));
        }

        /// <summary>
        /// Row shape for the matched-patients list, filled by the duplicate query in submit() and
        /// bound to lstvMatchedPatients.
        /// </summary>
        private class matchedPatient
        {
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string VisibleID { get; set; }
            public int PatientID { get; set; }
        }
    }
}
