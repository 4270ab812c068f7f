using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class TA_uc_FooterForgotPwd : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // If the Footer_CopyRightInfo key is absent, the indexer returns null and ToString throws.
        Label1.Text = System.Configuration.ConfigurationManager.AppSettings["Footer_CopyRightInfo"].ToString();
    }
}
