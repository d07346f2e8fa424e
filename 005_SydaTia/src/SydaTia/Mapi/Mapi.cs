/*
 * The recipient is passed to MAPISendMail as a pointer to unmanaged memory and the message as a
 * marshalled class. That memory is released in finally whatever MAPISendMail returns.
 */
using System;
using System.Runtime.InteropServices;

namespace SydaTia.Mapi
{
    /// <summary>
    /// Hands a mail to the Windows mail client through Simple MAPI (MAPISendMail in mapi32.dll), which shows it for sending.
    /// </summary>
    public static class Mapi
    {
        private const int MAPI_TO = 1;
        private const int MAPI_LOGON_UI = 0x1;
        private const int MAPI_DIALOG = 0x8;

        /// <summary>
        /// The sequential ANSI layout mirrors the native MapiMessage, which is read by position, so
        /// the field order must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int Reserved;
            public string Subject;
            public string NoteText;
            public string MessageType;
            public string DateReceived;
            public string ConversationID;
            public int Flags;
            public IntPtr Originator;
            public int RecipCount;
            public IntPtr Recips;
            public int FileCount;
            public IntPtr Files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int Reserved;
            public int RecipClass;
            public string Name;
            public string Address;
            public int EIDSize;
            public IntPtr EntryID;
        }

        [DllImport("mapi32.dll", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr uiParam, MapiMessage message, int flags, int reserved);

        /// <returns>the result of MAPISendMail: 0 sent, 1 cancelled by the user, else a MAPI error</returns>
        public static int SendSimpleMail(IntPtr hwndParent, string receiver, string subject, string body)
        {
            // Only the recipient's name is set; its address is left null.
            MapiRecipDesc recipient = new MapiRecipDesc { RecipClass = MAPI_TO, Name = receiver };
            IntPtr recips = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MapiRecipDesc)));
            // fDeleteOld is false because the block is newly allocated and holds nothing to free.
            Marshal.StructureToPtr(recipient, recips, false);
            try
            {
                MapiMessage message = new MapiMessage { Subject = subject, NoteText = body, RecipCount = 1, Recips = recips };
                // No session handle is passed; MAPI_LOGON_UI lets the client prompt for a logon,
                // and MAPI_DIALOG shows the message to the user before sending.
                return MAPISendMail(IntPtr.Zero, hwndParent, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
            }
            finally
            {
                // The ANSI strings that StructureToPtr allocated for the recipient are freed
                // before the block itself.
                Marshal.DestroyStructure(recips, typeof(MapiRecipDesc));
                Marshal.FreeHGlobal(recips);
            }
        }
    }
}
