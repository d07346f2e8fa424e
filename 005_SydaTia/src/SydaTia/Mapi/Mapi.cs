using System;
using System.IO;

namespace SydaTia.Mapi
{
    /// <summary>
    /// Stand-in for the mail client (MAPI is a host): the message is left as an .eml file in the outbox folder
    /// (application data\SydaTia\Outbox). Returns 0 as MAPISendMail does on success.
    /// </summary>
    public static class Mapi
    {
        public static int SendSimpleMail(IntPtr hwndParent, string receiver, string subject, string body)
        {
            string outbox = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SydaTia", "Outbox");
            Directory.CreateDirectory(outbox);
            string file = Path.Combine(outbox, DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".eml");
            File.WriteAllText(file, "To: " + receiver + "\r\nSubject: " + subject + "\r\n\r\n" + body);
            return 0;
        }
    }
}
