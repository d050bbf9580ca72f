// Stand-in for the host application's pages, business layer and outside services (contacts
// server, EMR interface). Sign-in is not rebuilt: the signed-in user is the stored user.
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace SecondOpinion
{
    /// <summary>What a plug-in's form page shows: the patient, referral and document it is about.</summary>
    public interface IFormBasePage
    {
        bool InEditMode { get; }
        Patient Patient { get; set; }
        Referral Referral { get; set; }
        Document Document { get; set; }
    }

    public class SOBasePage : Page
    {
        public User CurrentUser
        {
            get { return new SODbContext().Users.First(); }
        }

        public IEnumerable<Site> CurrentUserAvailableSites
        {
            get { return new SODbContext().Sites.ToList(); }
        }
    }

    public class SOBaseUserControl : UserControl
    {
        public IFormBasePage FormBasePage
        {
            get { return (IFormBasePage)Page; }
        }

        public int CurrentUserID
        {
            get { return ((SOBasePage)Page).CurrentUser.UserID; }
        }
    }

    public class Dal
    {
        public Site GetSiteBySiteID(int siteID)
        {
            return new SODbContext().Sites.FirstOrDefault(s => s.SiteID == siteID);
        }
    }

    public static class Bus
    {
        public static readonly Dal Dal = new Dal();

        public static void AuditEntry(AuditParams audit)
        {
            SODbContext.Keep(string.Format("Audit {0}: {1} {2} by {3} at site {4}, patient {5} ({6}), referral {7} ({8}), document {9}",
                audit.Action, audit.ObjectType, audit.ObjectAddtnl, audit.CUUsername, audit.SiteID, audit.PatientID,
                audit.PatientVisibleID, audit.ReferralID, audit.ReferralVisibleID, audit.ObjectID));
        }
    }

    /// <summary>Stand-in for the contacts server.</summary>
    public class ZimbraLink
    {
        public void createZimbraContact(Patient patient)
        {
            SODbContext.Keep(string.Format("Contact: patient {0} {1} {2}", patient.PatientID, patient.FirstName, patient.LastName));
        }
    }
}

namespace SecondOpinion.SOOEMRAPI
{
    /// <summary>Stand-in for the EMR interface.</summary>
    public static class SOOEMRAPI
    {
        public static void updatePatient(Patient patient, int userID)
        {
            SODbContext.Keep(string.Format("EMR update: patient {0} ({1}) by user {2}", patient.PatientID, patient.VisibleID, userID));
        }
    }
}
