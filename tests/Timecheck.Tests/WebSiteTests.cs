using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Timecheck.Tests
{
    /// <summary>The web site part through nginx and fastcgi-mono-server4, started by its own script.</summary>
    public class WebSiteTests
    {
        const string PageUrl = "http://127.0.0.1:8080/Default.aspx";

        static string WebSiteFolder()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "WebSite"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "WebSite");
        }

        static string GetPage()
        {
            try { using (WebClient c = new WebClient { Encoding = Encoding.UTF8 }) return c.DownloadString(PageUrl); }
            catch (WebException) { }
            // Waits at most 60 s for the script to exit, then goes on whether or not it has
            // finished.
            using (Process p = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(WebSiteFolder(), "start-site.sh") + "\"") { UseShellExecute = false }))
                p.WaitForExit(60000);
            for (int i = 0; ; i++)
            {
                try { using (WebClient c = new WebClient { Encoding = Encoding.UTF8 }) return c.DownloadString(PageUrl); }
                catch (WebException) when (i < 60) { Thread.Sleep(1000); }
            }
        }

        [Fact]
        public void DefaultPageIsServed()
        {
            string html = GetPage();
            Assert.Contains("FooterForgotPwd1_Label1", html);
            Assert.DoesNotContain("Server Error", html);
        }

        [Fact]
        public void FooterShowsCopyRightInfoFromWebConfig()
        {
            // Reads the value of the appSettings entry whose key is Footer_CopyRightInfo.
            string expected = XDocument.Load(Path.Combine(WebSiteFolder(), "src", "web.config"))
                .Descendants("add").First(a => (string)a.Attribute("key") == "Footer_CopyRightInfo")
                .Attribute("value").Value;
            // The value must be the entire text of a span.
            Assert.Contains(">" + expected + "</span>", GetPage());
        }
    }
}
