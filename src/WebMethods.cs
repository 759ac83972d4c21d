/*
 * Injects JavaScript alert and window-open calls into the page held by the instance. Arguments are
 * JavaScript-encoded before they go into double-quoted script literals.
 */
using System;
using System.Web.UI;

namespace Rensatix.Utilitarios
{
    public class WebMethods
    {
        private System.Web.UI.Page WebPage;

        public WebMethods( System.Web.UI.Page page )
        {
            WebPage = page;
        }

        public void Alert( string msg )
        {
            // Encoding escapes quotes and line breaks, so a message such as say "hi" cannot end
            // the string literal.
            msg = System.Web.HttpUtility.JavaScriptStringEncode( msg );
            String cadena = String.Format( "window.alert(\"{0}\");", msg);
            // A new Guid key on each call keeps ASP.NET from dropping repeated blocks, so several
            // alerts on one page all run.
            WebPage.ClientScript.RegisterClientScriptBlock(WebPage.GetType(), Guid.NewGuid().ToString(), cadena, true);  
        }

        public void Open(string url)
        {
            String cadena = String.Format( "window.open(\"{0}\");", System.Web.HttpUtility.JavaScriptStringEncode( url ) );
            WebPage.ClientScript.RegisterClientScriptBlock(WebPage.GetType(), Guid.NewGuid().ToString(), cadena, true);  
        }
    }
}
