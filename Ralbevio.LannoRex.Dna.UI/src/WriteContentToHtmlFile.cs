/*
 * Writes text for a Frame to show (the update summaries) to a new temporary .html file and
 * returns the file's path. Text that is already HTML is written as it is; plain text is escaped
 * and kept in its lines. The caller deletes the file when it is done with it.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Ralbevio.LannoRex.Dna.UI {
	internal static class WriteContentToHtmlFile {
		public static string Write(string content) {
			if (content == null) content = string.Empty;

			string html;
			if (content.TrimStart().StartsWith("<", StringComparison.Ordinal)) {
				html = content;
			}
			else {
				html = "<html><head><meta charset=\"utf-8\"></head><body style=\"font-family: Segoe UI, sans-serif; font-size: 9pt\">"
					+ WebUtility.HtmlEncode(content).Replace("\r\n", "\n").Replace("\n", "<br>")
					+ "</body></html>";
			}

			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".html");
			File.WriteAllText(path, html, Encoding.UTF8);
			return path;
		}
	}
}
