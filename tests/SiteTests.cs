/*
 * Browser-driven checks of plain site pages: the error page must show its query-string message
 * entity-encoded, the SMS page must reach a logged-in admin as HTML with its report text, and a
 * missing page must redirect to the error page, which names it.
 */
using Xunit;

namespace Gestor.Tests
{
    public class SiteTests
    {
        [Fact]
        public void ErrorPageShowsTheMessageEncoded()
        {
            var b = new Browser();
            // The query string carries percent-encoded markup, so the test passes only if the page
            // writes it entity-encoded and never as live tags.
            b.Get("Erro.aspx?erro=%3Cb%3Ex%3C/b%3E");
            Assert.Contains("&lt;b&gt;x&lt;/b&gt;", b.Html);
            Assert.DoesNotContain("<b>x</b>", b.Html);
        }

        [Fact]
        public void SmsPageDownloadsItsReportAsTheHtmlItIs()
        {
            var b = new Browser();
            b.Login("ADMIN", "admin");
            b.Get("SMS.aspx");
            Assert.Equal("text/html", b.Response.Content.Headers.ContentType.MediaType);
            Assert.Contains("Relatório de teste", b.Html);
        }

        [Fact]
        public void UnknownPageEndsOnTheErrorPage()
        {
            var b = new Browser();
            // Scripts/ is open to anonymous users, so the missing page is not sent to login first.
            b.Get("Scripts/NaoExiste.aspx");
            // Address is the final location after redirects, so a path ending in Erro.aspx shows
            // the missing page was redirected to the error page.
            Assert.EndsWith("/Erro.aspx", b.Address.AbsolutePath);
            Assert.Contains("NaoExiste.aspx", b.Html);
        }
    }
}
