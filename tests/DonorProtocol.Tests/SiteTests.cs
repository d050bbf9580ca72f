/*
 * End-to-end tests that drive the DonorProtocol plug-in pages on a locally running server over
 * HTTP and then check the MySQL database and the server log. SitePage fetches a page and posts its
 * form back, rebuilding the field values a browser would send from the returned HTML. The tests
 * chain these posts through a registration, the matched-patient choice and an edit. They read rows
 * with Row and Registrations and read the log with ServerOutput. Test parallelization is disabled,
 * so row counts taken before and after a post are not disturbed by other tests writing at the same
 * time.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Net;
using MySql.Data.MySqlClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DonorProtocolTests
{
    /// <summary>A page of the started site, and its form posted back as a browser would post it.</summary>
    internal class SitePage
    {
        /// <summary>
        /// One client is shared by every page. Relative URLs such as "Install.aspx" resolve against
        /// this base address.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/Plugins/DonorProtocol/") };
        public readonly string Url;
        public readonly string Html;

        private SitePage(string url, string html)
        {
            Url = url;
            Html = html;
        }

        public static SitePage Get(string url)
        {
            // Blocks on the request and keeps the URL so that a later Post can send the form back
            // to the same page.
            return new SitePage(url, Client.GetStringAsync(url).Result);
        }

        /// <summary>
        /// Rebuilds the posted form from this page's HTML, then applies the caller's changes on
        /// top. Only the overridden fields need to be given, and hidden state in the page is sent
        /// back unchanged.
        /// </summary>
        public SitePage Post(Dictionary<string, string> changes)
        {
            var fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Html, "<input[^>]*>"))
            {
                string type = Attribute(input.Value, "type"), name = Attribute(input.Value, "name");
                // Hidden and text inputs are always sent. A radio input is sent only when its tag
                // contains "checked", which mirrors a browser sending just the selected radio of
                // each group.
                if (name != null && (type == "hidden" || type == "text" || (type == "radio" && input.Value.Contains("checked"))))
                    fields[name] = Attribute(input.Value, "value") ?? "";
            }
            foreach (Match select in Regex.Matches(Html, "<select name=\"([^\"]*)\".*?</select>", RegexOptions.Singleline))
                fields[select.Groups[1].Value] = Attribute(Regex.Match(select.Value, "<option selected[^>]*>").Value, "value");
            foreach (Match textarea in Regex.Matches(Html, "<textarea name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
                fields[textarea.Groups[1].Value] = WebUtility.HtmlDecode(textarea.Groups[2].Value.TrimStart('\r', '\n'));
            foreach (var change in changes)
                fields[change.Key] = change.Value;
            var response = Client.PostAsync(Url, new FormUrlEncodedContent(fields)).Result;
            return new SitePage(Url, response.Content.ReadAsStringAsync().Result);
        }

        public string Value(string id)
        {
            // Returns the value attribute of the first tag whose id matches. The id is placed into
            // the pattern as given.
            return Attribute(Regex.Match(Html, "<[^>]*id=\"" + id + "\"[^>]*>").Value, "value");
        }

        private static string Attribute(string tag, string name)
        {
            // The leading whitespace keeps a search for "type" from matching inside a longer name
            // such as "data-type".
            var match = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return match.Success ? WebUtility.HtmlDecode(match.Groups[1].Value) : null;
        }
    }

    public class RegistrationFormTests
    {
        private const string NewForm = "default.aspx?pidt=Site&pid=1";

        private static Dictionary<string, string> ValidPatient(string visibleID)
        {
            // A complete and valid set of form fields for site 1. The visible ID is also folded
            // into the last name and referral ID so that rows and log lines from one test can be
            // told apart.
            return new Dictionary<string, string>
            {
                { "Registration1$lstSites", "1" }, { "Registration1$txtFirstName", "Ada" }, { "Registration1$txtLastName", "Lovelace-" + visibleID },
                { "Registration1$txtVisibleID", visibleID }, { "Registration1$txtDateOfBirth", "12/10/1950" }, { "Registration1$txtAge", "75" },
                { "Registration1$Gender", "rbFemale" }, { "Registration1$Handedness", "rbLeft" }, { "Registration1$txtWeight", "60" },
                { "Registration1$WokeWithSymptoms", "rbWWSNo" }, { "Registration1$OnsetWitnessed", "rbOWYes" },
                { "Registration1$txtLastSeenWell", "12/01/2026 08:30" }, { "Registration1$txtArrivalAtED", "12/01/2026 09:15" },
                { "Registration1$txtCTHead", "12/01/2026 09:40" }, { "Registration1$txtConsultBegan", "12/01/2026 10:05" },
                { "Registration1$txtReferralID", "REF-" + visibleID }, { "Registration1$txtBody", "Sudden weakness of the left arm" },
                { "btnSave", "Save" }
            };
        }

        /// <summary>
        /// Returns the values of the first row, or null when the query finds none. The connection
        /// comes from the "fpDonorProtocolDbContext" connection string.
        /// </summary>
        private static object[] Row(string sql, params object[] values)
        {
            using (var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["fpDonorProtocolDbContext"].ConnectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                foreach (var value in values)
                    command.Parameters.AddWithValue("@p" + command.Parameters.Count, value);
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        return null;
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    return row;
                }
            }
        }

        private static long Registrations()
        {
            // MySQL returns COUNT(*) as a 64-bit integer, hence the cast to long.
            return (long)Row("SELECT COUNT(*) FROM Registration")[0];
        }

        private static string ServerOutput()
        {
            // The log path is relative to the test binary directory, climbing five levels and then
            // into run/server.log.
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../run/server.log"));
        }

        [Fact]
        public void InstallPageRunsTheInstall()
        {
            // Install is requested twice, and both responses must report the plug-in as installed.
            Assert.Contains("The DonorProtocol plug-in is installed.", SitePage.Get("Install.aspx").Html);
            Assert.Contains("The DonorProtocol plug-in is installed.", SitePage.Get("Install.aspx").Html);
        }

        [Fact]
        public void NewFormShowsTheEditPanelWithTheUsersSites()
        {
            var page = SitePage.Get(NewForm);

            Assert.Contains("id=\"Registration1_pnlEdit\"", page.Html);
            Assert.DoesNotContain("id=\"Registration1_pnlRead\"", page.Html);
            // The site list begins with a placeholder, preselects site 1 and tags each option with
            // its date format. Site 1 uses MM/dd/yyyy and site 2 uses dd/MM/yyyy.
            Assert.Matches("<option value=\"0\" data-dateformat=\"MM/dd/yyyy\">--Choose a site--</option>\\s*"
                + "<option selected=\"selected\" value=\"1\" data-dateformat=\"MM/dd/yyyy\">[^<]+</option>\\s*"
                + "<option value=\"2\" data-dateformat=\"dd/MM/yyyy\">", page.Html);
            // The last-seen-well box is prefilled with a date and time in this pattern.
            Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d$", page.Value("Registration1_txtLastSeenWell"));
        }

        [Fact]
        public void InvalidFieldsShowTheirMessagesAndSaveNothing()
        {
            var before = Registrations();
            var fields = ValidPatient("INVALID-1");
            fields["Registration1$txtFirstName"] = fields["Registration1$txtLastName"] = "";
            fields["Registration1$txtWeight"] = "heavy";
            fields["Registration1$txtAge"] = "0";
            // Month 31 cannot be parsed under site 1's MM/dd/yyyy format, so this field must fail.
            fields["Registration1$txtArrivalAtED"] = "31/31/2026 09:15";

            var page = SitePage.Get(NewForm).Post(fields);

            foreach (var message in new[] { "The first name is required.", "The last name is required.",
                "Weight should be an integer value", "Age should be an integer value.", "A valid date is required." })
                Assert.Contains("<span class=\"form-input-error\">" + message + "</span>", page.Html);
            // An unchanged count shows that the failed post inserted no row.
            Assert.Equal(before, Registrations());
        }

        [Fact]
        public void SavingANewPatientStoresTheRegistrationAndShowsItBack()
        {
            // A fresh eight-character suffix keeps this patient apart from rows left by earlier
            // runs.
            var visibleID = "NEW-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var page = SitePage.Get(NewForm).Post(ValidPatient(visibleID));

            var documentID = int.Parse(page.Value("hidDocumentID"));
            var row = Row("SELECT Age, HandednessLeft, OnsetWitnessed, WokeWithSymptoms, LastSeenWell, ArrivalAtED, CTHead, ConsutBegan"
                + " FROM Registration WHERE DocumentID = @p0", documentID);
            // Parses a time as entered for site 1 and converts it from the machine's local zone to
            // UTC. The stored times are expected in UTC.
            Func<string, DateTime> utc = time => DateTime.ParseExact(time, "MM/dd/yyyy HH:mm", CultureInfo.InvariantCulture).ToUniversalTime();
            // 75 comes from txtAge. HandednessLeft is true from rbLeft, OnsetWitnessed is true
            // from rbOWYes, and WokeWithSymptoms is false from rbWWSNo.
            Assert.Equal(new object[] { 75, true, true, false, utc("12/01/2026 08:30"), utc("12/01/2026 09:15"), utc("12/01/2026 09:40"), utc("12/01/2026 10:05") }, row);
            Assert.Contains("parent.ObjHandler.navigate('Referral'," + page.Value("hidReferralID") + ");", page.Html);
            var output = ServerOutput();
            // The audit line ties site, patient, referral and document together in one entry, with
            // the visible ID repeated inside the referral name.
            Assert.Contains(string.Format("Audit Create: Plugin DonorProtocol by admin at site 1, patient {0} ({1}), referral {2} (REF-{1}), document {3}",
                page.Value("hidPatientID"), visibleID, page.Value("hidReferralID"), documentID), output);
            Assert.Contains("Contact: patient " + page.Value("hidPatientID") + " Ada Lovelace-" + visibleID, output);
            Assert.Contains("EMR update: patient " + page.Value("hidPatientID") + " (" + visibleID + ")", output);

            // Opening the document by its ID must show the saved values as read-only labels.
            var saved = SitePage.Get("default.aspx?did=" + documentID);
            Assert.Contains("<span id=\"Registration1_lblVisibleID\">" + visibleID + "</span>", saved.Html);
            Assert.Contains("<span id=\"Registration1_lblReferralBody\">Sudden weakness of the left arm</span>", saved.Html);
        }

        [Fact]
        public void APatientWithTheSameIDIsOfferedAndPickingItSavesForThatPatient()
        {
            var visibleID = "DUP-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The first save creates the patient whose visible ID the second post reuses.
            var patientID = SitePage.Get(NewForm).Post(ValidPatient(visibleID)).Value("hidPatientID");
            var before = Registrations();

            var fields = ValidPatient(visibleID);
            fields["Registration1$txtFirstName"] = "Augusta";
            // The same visible ID with a different first name must bring up the match dialog
            // instead of saving.
            var offered = SitePage.Get(NewForm).Post(fields);

            Assert.Contains("launchMatchedPatients();", offered.Html);
            Assert.Contains("pickMatchedPatient(" + patientID + ")", offered.Html);
            Assert.Equal(before, Registrations());

            // btnSave is removed so that btnNewPatient is the only button in the post, with the
            // chosen patient ID set in the hidden field.
            fields.Remove("btnSave");
            fields["Registration1$hidExistingPatientID"] = patientID;
            fields["Registration1$btnNewPatient"] = "";
            // Posting from the offered page carries its hidden fields forward.
            var picked = offered.Post(fields);

            Assert.Equal(patientID, picked.Value("hidPatientID"));
            Assert.NotNull(Row("SELECT RegistrationID FROM Registration WHERE DocumentID = @p0", int.Parse(picked.Value("hidDocumentID"))));
            Assert.Contains(string.Format("Audit Create: Plugin DonorProtocol by admin at site 1, patient {0} ({1}), referral {2}",
                patientID, visibleID, picked.Value("hidReferralID")), ServerOutput());
        }

        [Fact]
        public void ASavedRegistrationShowsReadOnlyAndEditingUpdatesTheSameRow()
        {
            // The document ID stays a string and is passed to Row as the @p0 value.
            var documentID = SitePage.Get(NewForm).Post(ValidPatient("EDIT-" + Guid.NewGuid().ToString("N").Substring(0, 8))).Value("hidDocumentID");
            var registrationID = Row("SELECT RegistrationID FROM Registration WHERE DocumentID = @p0", documentID)[0];
            var before = Registrations();

            var saved = SitePage.Get("default.aspx?did=" + documentID);
            Assert.DoesNotContain("id=\"Registration1_pnlEdit\"", saved.Html);
            Assert.Contains("<span id=\"Registration1_lblOnsetWitnessed\">Yes</span>", saved.Html);
            Assert.Contains("<span id=\"Registration1_lblAge\">75</span>", saved.Html);

            // Only the button is added, and every other field comes from the saved page.
            var editing = saved.Post(new Dictionary<string, string> { { "btnEdit", "Edit" } });
            Assert.DoesNotContain("id=\"Registration1_pnlRead\"", editing.Html);
            Assert.Equal("75", editing.Value("Registration1_txtAge"));

            // Only the age changes, and the rest of the form is posted as the edit page shows it.
            editing.Post(new Dictionary<string, string> { { "Registration1$txtAge", "76" }, { "btnSave", "Save" } });
            // The same RegistrationID with the new age, together with the unchanged count, shows
            // the edit updated the existing row rather than inserting a new one.
            Assert.Equal(new object[] { registrationID, 76 }, Row("SELECT RegistrationID, Age FROM Registration WHERE DocumentID = @p0", documentID));
            Assert.Equal(before, Registrations());
        }
    }
}
