/*
 * Registers the DonorProtocol plugin in the host database whenever the page loads. It ensures
 * three kinds of record exist: a PAssembly record for the namespace, four DocumentType rows
 * sharing one GUID (one per parent type), and a Neurology specialty. Each step looks for an
 * existing record first, so reloading the page does not duplicate rows that are already there. All
 * reads and writes go through the DbContext of one unit-of-work scope. The assembly is saved
 * before the document types that reference it are built.
 */
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SecondOpinion;
using System.Web.Security;

namespace DonorProtocol
{
    public class Install : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Page_Load runs on every request to this page, postbacks included, so repeated
            // installs depend on the existence checks inside installPlugin.
            installPlugin();

        }


        public void installPlugin()
        {
            // One scope serves all three steps, so the assembly found or created here is the same
            // object the document types later point at.
            using (var unitOfWorkScope = new SecondOpinion.UnitOfWorkScope())
            {

                // 1) register the DLL ---------------------------

                PAssembly pAssembly = unitOfWorkScope.DbContext.PAssemblys.FirstOrDefault(p => p.Namespece == "DonorProtocol");

                // Only a missing assembly is created. An existing record is reused unchanged, so
                // editing the DLL, class names or relationship below does not reach databases that
                // already hold it.
                if (pAssembly == null)
                {
                    pAssembly = new PAssembly();
                    pAssembly.DLL = @"DonorProtocol.dll";
                    pAssembly.Namespece = "DonorProtocol";
                    pAssembly.DbContextClass = @"fpDonorProtocolDbContext";
                    pAssembly.FormClass = @"_default";

                    // This relationship, joining Registration.PatientID to Patient.PatientID, is
                    // attached only when the assembly record is first created.
                    pAssembly.Relationships.Add(new PRelationship()
                    {
                        Table2 = "Registration",
                        Table2Field = "PatientID",

                        Table1 = "Patient",
                        Table1Field = "PatientID"

                    });

                    unitOfWorkScope.DbContext.Add(pAssembly);
                    // Saved before any document type is built, so each type below can reference an
                    // assembly that is already stored.
                    unitOfWorkScope.SaveChanges();
                }


                // 2) add DocumentTypes --------------

                var DTDonorProtocolAbstract = unitOfWorkScope.DbContext.DocumentTypes.ToList().Where(u => u.GUID == "78603722-90e0-4117-b5e8-805d0d3f4b67").ToList();
                // The check covers only the shared GUID, so the four types are created together or
                // not at all. If any row with this GUID exists, a missing sibling is not restored.
                if (DTDonorProtocolAbstract.Count <= 0)
                {
                    // The four records below differ only in ParentIDType (Root, Site, Patient,
                    // Referral); every other field, the GUID included, is identical.
                    var DonorProtocolTypeRoot = new DocumentType();
                    // CreatedDt and UpdatedDt receive the same local timestamp when the record is
                    // created.
                    DonorProtocolTypeRoot.CreatedDt = DonorProtocolTypeRoot.UpdatedDt = System.DateTime.Now;
                    DonorProtocolTypeRoot.isPlugin = true;
                    DonorProtocolTypeRoot.Name = "DonorProtocol";
                    DonorProtocolTypeRoot.GUID = "78603722-90e0-4117-b5e8-805d0d3f4b67";
                    DonorProtocolTypeRoot.ViewPageName = @"Plugins/DonorProtocol/default.aspx";
                    DonorProtocolTypeRoot.LargeIcon = @"DonorProtocol-128.png";
                    DonorProtocolTypeRoot.ParentIDType = "Root";
                    // pAssembly is never null here: it is either the record found by namespace or
                    // the one just created and saved.
                    DonorProtocolTypeRoot.PAssembly = pAssembly;
                    unitOfWorkScope.DbContext.Add(DonorProtocolTypeRoot);
                    // Each type is saved on its own before the next is built, so a failure partway
                    // leaves the earlier types stored.
                    unitOfWorkScope.SaveChanges();

                    var DonorProtocolTypeSite = new DocumentType();
                    DonorProtocolTypeSite.CreatedDt = DonorProtocolTypeSite.UpdatedDt = System.DateTime.Now;
                    DonorProtocolTypeSite.isPlugin = true;
                    DonorProtocolTypeSite.Name = "DonorProtocol";
                    DonorProtocolTypeSite.GUID = "78603722-90e0-4117-b5e8-805d0d3f4b67";
                    DonorProtocolTypeSite.ViewPageName = @"Plugins/DonorProtocol/default.aspx";
                    DonorProtocolTypeSite.LargeIcon = @"DonorProtocol-128.png";
                    DonorProtocolTypeSite.ParentIDType = "Site";
                    DonorProtocolTypeSite.PAssembly = pAssembly;
                    unitOfWorkScope.DbContext.Add(DonorProtocolTypeSite);
                    unitOfWorkScope.SaveChanges();

                    var DonorProtocolTypePatient = new DocumentType();
                    DonorProtocolTypePatient.CreatedDt = DonorProtocolTypePatient.UpdatedDt = System.DateTime.Now;
                    DonorProtocolTypePatient.isPlugin = true;
                    DonorProtocolTypePatient.Name = "DonorProtocol";
                    DonorProtocolTypePatient.GUID = "78603722-90e0-4117-b5e8-805d0d3f4b67";
                    DonorProtocolTypePatient.ViewPageName = @"Plugins/DonorProtocol/default.aspx";
                    DonorProtocolTypePatient.LargeIcon = @"DonorProtocol-128.png";
                    DonorProtocolTypePatient.ParentIDType = "Patient";
                    DonorProtocolTypePatient.PAssembly = pAssembly;
                    unitOfWorkScope.DbContext.Add(DonorProtocolTypePatient);
                    unitOfWorkScope.SaveChanges();

                    var DonorProtocolTypeReferral = new DocumentType();
                    DonorProtocolTypeReferral.CreatedDt = DonorProtocolTypeReferral.UpdatedDt = System.DateTime.Now;
                    DonorProtocolTypeReferral.isPlugin = true;
                    DonorProtocolTypeReferral.Name = "DonorProtocol";
                    DonorProtocolTypeReferral.GUID = "78603722-90e0-4117-b5e8-805d0d3f4b67";
                    DonorProtocolTypeReferral.ViewPageName = @"Plugins/DonorProtocol/default.aspx";
                    DonorProtocolTypeReferral.LargeIcon = @"DonorProtocol-128.png";
                    DonorProtocolTypeReferral.ParentIDType = "Referral";
                    DonorProtocolTypeReferral.PAssembly = pAssembly;
                    unitOfWorkScope.DbContext.Add(DonorProtocolTypeReferral);
                    unitOfWorkScope.SaveChanges();
                }




                //neurology
                var NeurologySpeciality = unitOfWorkScope.DbContext.Specialties.ToList().Where(s => s.Name == "Neurology").SingleOrDefault();
                // SingleOrDefault throws if more than one specialty is named Neurology. That stops
                // the install at this point, after the assembly and document types have already
                // been saved.
                if (NeurologySpeciality == null)
                {
                    var NewNeurologySpeciality = new Specialty();
                    NewNeurologySpeciality.CreatedDt = NewNeurologySpeciality.UpdatedDt = System.DateTime.Now;
                    NewNeurologySpeciality.Name = "Neurology";
                    unitOfWorkScope.DbContext.Add(NewNeurologySpeciality);
                    unitOfWorkScope.SaveChanges();
                }   
               
            }

        }
    }
}
