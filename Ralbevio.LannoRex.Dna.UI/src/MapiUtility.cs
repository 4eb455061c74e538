/*
 * Opens the mail client's compose dialog through MAPI with one file attached, and builds unique
 * file names in the temporary folder. SendMail gets an unmanaged attachment block from
 * getAttachment, passes it to MAPISendMail and frees it once that call returns. GetUniqueTempName
 * splits a preferred name into a base name and an extension, strips invalid characters when the
 * Path methods reject the name, and adds a counter until no file of that name exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal static class MapiUtility
    {
        /// <summary>
        /// Invokes the MAPI messaging service to allow the user to compose and send an email message.
        /// </summary>
        /// <param name="subject">Subject of the email.</param>
        /// <param name="attachmentPath">Full path and filename to attach to the email.</param>
        /// <returns><c>true</c> if the message was sent, <c>false</c> otherwise.</returns>
        public static bool SendMail(string subject, string attachmentPath)
        {
            NativeMethods.MapiMessage message = new NativeMethods.MapiMessage();
            if (!string.IsNullOrEmpty(subject))
            {
                message.subject = subject;
            }
            // getAttachment sets message.fileCount through its out parameter; when the file is
            // missing it returns a null pointer with a count of 0, so the mail opens with no
            // attachment.
            message.files = getAttachment(out message.fileCount, attachmentPath);
            // The zero handles pass no session and no parent window, and the flags make MAPI show
            // its compose dialog modally so the user edits and sends the message.
            int returnCode = NativeMethods.MAPISendMail(new IntPtr(0), new IntPtr(0), message, (NativeMethods.MapiSendMailFlags.ModalDialog | NativeMethods.MapiSendMailFlags.DialogRequired), 0);
            // DestroyStructure must run before FreeHGlobal, because it frees the strings that
            // StructureToPtr marshaled into the block; freeing only the block would leak them.
            if (message.files != IntPtr.Zero)
            {
                Marshal.DestroyStructure(message.files, typeof(NativeMethods.MapiFileDesc));
                Marshal.FreeHGlobal(message.files);
            }
            // Return codes 0 and 1 both yield true; any higher code yields false.
            return (returnCode <= 1);
        }

        /// <summary>
        /// Gets the attachment.
        /// </summary>
        /// <param name="fileCount">The number of attachments. Should always be 1 for the purposes of LannoRex DNA.</param>
        /// <param name="attachmentPath">Full path and filename to attach to the email.</param>
        /// <returns>A pointer to the attachment structure.</returns>
        private static IntPtr getAttachment(out int fileCount, string attachmentPath)
        {
            if (!File.Exists(attachmentPath))
            {
                fileCount = 0;
                return (IntPtr.Zero);
            }
            IntPtr ptrAttachments = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeMethods.MapiFileDesc)));
            NativeMethods.MapiFileDesc mapiFileDesc = new NativeMethods.MapiFileDesc();
            // In MAPI, a position of -1 means the attachment is not placed at a point in the
            // message body.
            mapiFileDesc.position = -1;
            mapiFileDesc.name = Path.GetFileName(attachmentPath);
            mapiFileDesc.path = attachmentPath;
            // false is passed because the block is newly allocated and holds no earlier structure
            // to free; the caller owns this memory and must release it, as SendMail does.
            Marshal.StructureToPtr(mapiFileDesc, ptrAttachments, false);
            fileCount = 1;
            return ptrAttachments;
        }

        /// <summary>
        /// Gets a unique filename based on a preferred name in the temp directory.
        /// </summary>
        /// <param name="preferredName">The preferred name of the file.</param>
        /// <returns>A fully qualified path composed of the temporary directory, preferred name, and a unique name if the preferred name already exists. By default, the file name will be "LannoRexDNAContents.none"</returns>
        public static string GetUniqueTempName(string preferredName)
        {
            string fileExtension = "";
            string fileNameWithoutExtension = "";
            if (String.IsNullOrEmpty(preferredName))
            {
                fileNameWithoutExtension = "LannoRexDNAContents";
                fileExtension = ".none";
            }
            else
            {
                // Path.GetExtension throws ArgumentException for names with invalid path
                // characters. The fallback then takes the text from the last dot, but only when a
                // dot appears after the first character, and strips invalid characters, so
                // a<b.t|xt gives .txt.
                try
                {
                    fileExtension = Path.GetExtension(preferredName);
                }
                catch (ArgumentException)
                {
                    if (preferredName.IndexOf(".", StringComparison.Ordinal) > 0)
                    {
                        fileExtension = stripInvalidFileNameChars(preferredName.Substring(preferredName.LastIndexOf(".", StringComparison.Ordinal)));//If we did strip invalid characters, we may have lost the 'extension'.
                    }
                }
                // A name without an extension, such as readme, gets .none, giving readme.none.
                if (String.IsNullOrEmpty(fileExtension))
                {
                    fileExtension = ".none";
                }
                try
                {
                    fileNameWithoutExtension = Path.GetFileNameWithoutExtension(preferredName);
                }
                catch (ArgumentException)
                {
                    fileNameWithoutExtension = preferredName;
                    if (preferredName.IndexOf(".", StringComparison.Ordinal) > 0)
                    {
                        // This is the same fallback for the base name: a<b.txt gives a<b, which
                        // stripping turns into ab.
                        fileNameWithoutExtension = preferredName.Substring(0, preferredName.LastIndexOf(".", StringComparison.Ordinal));
                    }
                    fileNameWithoutExtension = stripInvalidFileNameChars(fileNameWithoutExtension);
                }
            }
            string tempName = fileNameWithoutExtension;
            int tempCount = 0;
            // The counter is appended to the base name, so with report.pdf and report1.pdf already
            // in the temp folder the result is report2.pdf.
            while (File.Exists(Path.Combine(Path.GetTempPath(), String.Format(CultureInfo.InvariantCulture, "{0}{1}", tempName, fileExtension))))
            {
                tempCount++;
                tempName = fileNameWithoutExtension + tempCount.ToString(CultureInfo.InvariantCulture);
            }
            return Path.Combine(Path.GetTempPath(), String.Format(CultureInfo.InvariantCulture, "{0}{1}", tempName, fileExtension));
        }

        /// <summary>
        /// Strips the invalid file name chars.
        /// </summary>
        /// <param name="text">The text.</param>
        private static string stripInvalidFileNameChars(string text)
        {
            if (mInvalidFileNameChars == null)
            {
                mInvalidFileNameChars = new HashSet<char>(Path.GetInvalidFileNameChars());
            }
            StringBuilder builder = new StringBuilder(text.Length);
            // Characters keep their original order and only those in the invalid set are dropped,
            // so a:b?c gives abc.
            for (int ii = 0; ii < text.Length; ii++)
            {
                char p = text[ii];
                if (!mInvalidFileNameChars.Contains(p))
                {
                    builder.Append(p);
                }
            }
            return builder.ToString();
        }

        private static HashSet<char> mInvalidFileNameChars;
    }
}
