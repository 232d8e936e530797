/*
 * Message that carries the link to be opened in a browser.
 */
using System;

namespace Valsato.TrayApp.Messages
{
    class OpenLinkInBrowserMessage
    {
        public OpenLinkInBrowserMessage(Uri uri)
        {
            this.Uri = uri;   
        }

        public Uri Uri { get; private set; }
    }
}
