<%@ Control Language="C#" Inherits="DonorProtocol.Registration1" %>
<%@ Register Assembly="MediaFuture.Web" Namespace="MediaFuture.Web.FormInput" TagPrefix="mf" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>

<asp:Panel ID="pnlRead" runat="server">
    <table>
        <tr><th>Site</th><td><asp:Label ID="lblSiteName" runat="server" /></td></tr>
        <tr><th>First Name</th><td><asp:Label ID="lblFirstName" runat="server" /></td></tr>
        <tr><th>Last Name</th><td><asp:Label ID="lblLastName" runat="server" /></td></tr>
        <tr><th>Patient ID</th><td><asp:Label ID="lblVisibleID" runat="server" /></td></tr>
        <tr><th>Date of Birth</th><td><asp:Label ID="lblDateOfBirth" runat="server" /></td></tr>
        <tr><th>Age</th><td><asp:Label ID="lblAge" runat="server" /></td></tr>
        <tr><th>Gender</th><td><asp:Label ID="lblGender" runat="server" /></td></tr>
        <tr><th>Handedness</th><td><asp:Label ID="lblHandedness" runat="server" /></td></tr>
        <tr><th>Weight</th><td><asp:Label ID="lblWeight" runat="server" /></td></tr>
        <tr><th>Woke With Symptoms</th><td><asp:Label ID="lblWokeWithSymptoms" runat="server" /></td></tr>
        <tr><th>Onset Witnessed</th><td><asp:Label ID="lblOnsetWitnessed" runat="server" /></td></tr>
        <tr><th>Last Seen Well</th><td><asp:Label ID="lblLastSeenWell" runat="server" /></td></tr>
        <tr><th>Arrival at ED</th><td><asp:Label ID="lblArrivalAtED" runat="server" /></td></tr>
        <tr><th>CT Head</th><td><asp:Label ID="lblCTHead" runat="server" /></td></tr>
        <tr><th>Consult Began</th><td><asp:Label ID="lblConsultBegan" runat="server" /></td></tr>
        <tr><th>Referral ID</th><td><asp:Label ID="lblReferralID" runat="server" /></td></tr>
        <tr><th>Referral</th><td><asp:Label ID="lblReferralBody" runat="server" /></td></tr>
    </table>
</asp:Panel>

<asp:Panel ID="pnlEdit" runat="server">
    <table>
        <tr id="trSites" runat="server">
            <th>Site</th>
            <td><div id="fldlstSites" runat="server">
                <mf:FormInputField ID="fldSiteName" runat="server">
                    <asp:DropDownList ID="lstSites" runat="server" DataTextField="Name" DataValueField="SiteID" />
                </mf:FormInputField>
            </div></td>
        </tr>
        <tr><th>First Name</th><td><mf:FormInputField ID="fldFirstName" runat="server"><asp:TextBox ID="txtFirstName" runat="server" /></mf:FormInputField></td></tr>
        <tr><th>Last Name</th><td><mf:FormInputField ID="fldLastName" runat="server"><asp:TextBox ID="txtLastName" runat="server" /></mf:FormInputField></td></tr>
        <tr><th>Patient ID</th><td><mf:FormInputField ID="fldVisibleID" runat="server"><asp:TextBox ID="txtVisibleID" runat="server" /></mf:FormInputField></td></tr>
        <tr><th>Date of Birth</th><td><mf:FormInputField ID="fldDateOfBirth" runat="server"><asp:TextBox ID="txtDateOfBirth" runat="server" /></mf:FormInputField></td></tr>
        <tr><th>Age</th><td><mf:FormInputField ID="fldAge" runat="server"><asp:TextBox ID="txtAge" runat="server" /></mf:FormInputField></td></tr>
        <tr><th>Gender</th><td><mf:FormInputField ID="fldGender" runat="server">
            <asp:RadioButton ID="rbMale" runat="server" GroupName="Gender" Text="Male" />
            <asp:RadioButton ID="rbFemale" runat="server" GroupName="Gender" Text="Female" />
        </mf:FormInputField></td></tr>
        <tr><th>Handedness</th><td><mf:FormInputField ID="fldHandedness" runat="server">
            <asp:RadioButton ID="rbRight" runat="server" GroupName="Handedness" Text="Right" />
            <asp:RadioButton ID="rbLeft" runat="server" GroupName="Handedness" Text="Left" />
            <asp:RadioButton ID="rbUnknown" runat="server" GroupName="Handedness" Text="Unknown" />
        </mf:FormInputField></td></tr>
        <tr><th>Weight</th><td><mf:FormInputField ID="fldWeight" runat="server">
            <asp:TextBox ID="txtWeight" runat="server" />
            <asp:RadioButton ID="rbWeightLBS" runat="server" GroupName="WeightUnit" Text="lbs" />
            <asp:RadioButton ID="rbWeightKGS" runat="server" GroupName="WeightUnit" Text="kgs" Checked="true" />
            <asp:Label ID="lblWeightOpposite" runat="server" />
        </mf:FormInputField></td></tr>
        <tr><th>Woke With Symptoms</th><td><mf:FormInputField ID="fldWokeWithSymptoms" runat="server">
            <asp:RadioButton ID="rbWWSYes" runat="server" GroupName="WokeWithSymptoms" Text="Yes" />
            <asp:RadioButton ID="rbWWSNo" runat="server" GroupName="WokeWithSymptoms" Text="No" />
        </mf:FormInputField></td></tr>
        <tr><th>Onset Witnessed</th><td><mf:FormInputField ID="fldOnsetWitnessed" runat="server">
            <asp:RadioButton ID="rbOWYes" runat="server" GroupName="OnsetWitnessed" Text="Yes" />
            <asp:RadioButton ID="rbOWNo" runat="server" GroupName="OnsetWitnessed" Text="No" />
        </mf:FormInputField></td></tr>
        <tr><th>Last Seen Well</th><td><mf:FormInputField ID="fldLastSeenWell" runat="server">
            <asp:TextBox ID="txtLastSeenWell" runat="server" /> <asp:Label ID="lblTimeZone1" runat="server" Text="UTC" />
            <asp:HiddenField ID="hCompUTCtxtLastSeenWell" runat="server" />
        </mf:FormInputField></td></tr>
        <tr><th>Arrival at ED</th><td><mf:FormInputField ID="fldArrivalAtED" runat="server">
            <asp:TextBox ID="txtArrivalAtED" runat="server" /> <asp:Label ID="lblTimeZone2" runat="server" Text="UTC" />
            <asp:HiddenField ID="hCompUTCtxtArrivalAtED" runat="server" />
        </mf:FormInputField></td></tr>
        <tr><th>CT Head</th><td><mf:FormInputField ID="fldCTHead" runat="server">
            <asp:TextBox ID="txtCTHead" runat="server" /> <asp:Label ID="lblTimeZone4" runat="server" Text="UTC" />
            <asp:HiddenField ID="hCompUTCtxtCTHead" runat="server" />
        </mf:FormInputField></td></tr>
        <tr><th>Consult Began</th><td><mf:FormInputField ID="fldConsultBegan" runat="server">
            <asp:TextBox ID="txtConsultBegan" runat="server" /> <asp:Label ID="lblTimeZone3" runat="server" Text="UTC" />
            <asp:HiddenField ID="hCompUTCtxtConsultBegan" runat="server" />
        </mf:FormInputField></td></tr>
        <tr><th>Referral ID</th><td><mf:FormInputField ID="fldReferralID" runat="server"><asp:TextBox ID="txtReferralID" runat="server" /></mf:FormInputField></td></tr>
        <tr><th>Referral</th><td><mf:FormInputField ID="fldReferralBody" runat="server">
            <asp:TextBox ID="txtBody" runat="server" TextMode="MultiLine" />
            <ajaxToolkit:HtmlEditorExtender ID="heeBody" runat="server" TargetControlID="txtBody" />
        </mf:FormInputField></td></tr>
    </table>
    <asp:HiddenField ID="hfDateFormat" runat="server" />
    <asp:HiddenField ID="hfToLocalTime" runat="server" />
</asp:Panel>

<div id="matchedPatients" style="display: none">
    <p>Patients that may be the same one:</p>
    <asp:ListView ID="lstvMatchedPatients" runat="server">
        <LayoutTemplate>
            <table><tr><th>First Name</th><th>Last Name</th><th>Patient ID</th><th></th></tr>
                <asp:PlaceHolder ID="itemPlaceholder" runat="server" />
            </table>
        </LayoutTemplate>
        <ItemTemplate>
            <tr>
                <td><%# Eval("FirstName") %></td><td><%# Eval("LastName") %></td><td><%# Eval("VisibleID") %></td>
                <td><a href="#" onclick="pickMatchedPatient(<%# Eval("PatientID") %>); return false;">Use this patient</a></td>
            </tr>
        </ItemTemplate>
    </asp:ListView>
</div>
<asp:HiddenField ID="hidExistingPatientID" runat="server" />
<asp:Button ID="btnNewPatient" runat="server" OnClick="btnNewPatient_Click" style="display: none" />
<script type="text/javascript">
    function launchMatchedPatients() {
        document.getElementById('matchedPatients').style.display = 'block';
    }
    function pickMatchedPatient(patientID) {
        document.querySelector('[id$=hidExistingPatientID]').value = patientID;
        document.querySelector('[id$=btnNewPatient]').click();
    }
</script>
