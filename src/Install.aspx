<%@ Page Language="C#" Inherits="DonorProtocol.Install" %>
<!DOCTYPE html>
<html>
<head><title>DonorProtocol install</title></head>
<body>
    <form id="form1" runat="server">
        <p>The DonorProtocol plug-in is installed.</p>
    </form>
</body>
</html>
