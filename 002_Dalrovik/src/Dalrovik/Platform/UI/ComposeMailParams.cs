/*
 * Data holder for composing a mail: subject, a body with an HTML flag, three recipient lists and
 * one attachment given by MIME type, file name and bytes; the lists start out empty rather than
 * null.
 */
using System.Collections.Generic;
using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.UI
{
    public class ComposeMailParams
    {
        public string m_subject;
        public string m_body;
        public bool   m_isBodyHtml;
        public List<string> m_recipients = new List<string>( );
        public List<string> m_ccRecipients = new List<string>( );
        public List<string> m_bccRecipients = new List<string>( );
        public string m_attachmentMime;
        public string m_attachmentFileName;
        public List<byte> m_attachmentData = new List<byte>( );
    }
}
