// Stand-in for the host application's entities (the program that loads this plug-in): only the
// properties that the plug-in sets or reads.
using System;
using System.Collections.Generic;

namespace SecondOpinion
{
    public class User
    {
        public int UserID { get; set; }
        public string UserName { get; set; }
    }

    public class Site
    {
        public int SiteID { get; set; }
        public string Name { get; set; }
        public string DateFormat { get; set; }
    }

    public class Patient
    {
        public int PatientID { get; set; }
        public string VisibleID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime DateOfBirth { get; set; }
        public string Gender { get; set; }
        public int Weight { get; set; }
        public bool isWeightKGS { get; set; }
        public Site Site { get; set; }
        public User Author { get; set; }
        public DateTime CreatedDt { get; set; }
        public DateTime UpdatedDt { get; set; }
    }

    public class Referral
    {
        public int ReferralID { get; set; }
        public string SecondaryID { get; set; }
        public string Body { get; set; }
        public string Summary { get; set; }
        public int Urgency { get; set; }
        public bool Ready { get; set; }
        public Patient Patient { get; set; }
        public Specialty Specialty { get; set; }
        public User Author { get; set; }
        public DateTime CreatedDt { get; set; }
        public DateTime UpdatedDt { get; set; }
    }

    public class Document
    {
        public int DocumentID { get; set; }
        public string Title { get; set; }
        public DocumentType DocumentType { get; set; }
        public Patient Patient { get; set; }
        public Referral Referral { get; set; }
        public DateTime CreatedDt { get; set; }
        public DateTime UpdatedDt { get; set; }
    }

    public class DocumentType
    {
        public int DocumentTypeID { get; set; }
        public string Name { get; set; }
        public string GUID { get; set; }
        public string ViewPageName { get; set; }
        public string LargeIcon { get; set; }
        public string ParentIDType { get; set; }
        public bool isPlugin { get; set; }
        public PAssembly PAssembly { get; set; }
        public DateTime CreatedDt { get; set; }
        public DateTime UpdatedDt { get; set; }
    }

    public class PAssembly
    {
        public PAssembly()
        {
            Relationships = new List<PRelationship>();
        }

        public int PAssemblyID { get; set; }
        public string DLL { get; set; }
        public string Namespece { get; set; }
        public string DbContextClass { get; set; }
        public string FormClass { get; set; }
        public List<PRelationship> Relationships { get; set; }
    }

    public class PRelationship
    {
        public string Table1 { get; set; }
        public string Table1Field { get; set; }
        public string Table2 { get; set; }
        public string Table2Field { get; set; }
    }

    public class Specialty
    {
        public int SpecialtyID { get; set; }
        public string Name { get; set; }
        public DateTime CreatedDt { get; set; }
        public DateTime UpdatedDt { get; set; }
    }

    public class AuditParams
    {
        public string Action { get; set; }
        public string Source { get; set; }
        public int CUID { get; set; }
        public string CUUsername { get; set; }
        public int SiteID { get; set; }
        public string SiteName { get; set; }
        public int PatientID { get; set; }
        public string PatientVisibleID { get; set; }
        public int ReferralID { get; set; }
        public string ReferralVisibleID { get; set; }
        public string ObjectType { get; set; }
        public int ObjectID { get; set; }
        public string ObjectAddtnl { get; set; }
    }
}
