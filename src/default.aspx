<%@ Page Language="C#" Inherits="DonorProtocol._default" EnableEventValidation="false" %>
<%-- Under Mono a radio group left unanswered fails event validation, which would hide the form's own messages. --%>
<%@ Register TagPrefix="dp" TagName="Registration1" Src="Registration1.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>DonorProtocol</title>
    <script type="text/javascript" src="jquery.min.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="hidPatientID" runat="server" />
        <asp:HiddenField ID="hidReferralID" runat="server" />
        <asp:HiddenField ID="hidDocumentID" runat="server" />
        <dp:Registration1 ID="Registration1" runat="server" />
        <asp:Button ID="btnEdit" runat="server" Text="Edit" OnClick="btnEdit_Click" />
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
    </form>
</body>
</html>
