/*
 * Stand-in for the updater library's UpdateInformation: one update offered by the update feed,
 * read from an <update> element of the feed's manifest (see UpdateController).
 */
using System;
using System.Globalization;
using System.Xml;

namespace Ralbevio.LannoRex.Update.Controller
{
    public class UpdateInformation
    {
        public Version Version { get; private set; }

        /// <summary>
        /// Release notes of the update (HTML or plain text); empty when the feed gives none.
        /// </summary>
        public string HistoricalSummary { get; private set; }

        public DateTime PostedDate { get { return PostedDateUtc.ToLocalTime(); } }

        public DateTime PostedDateUtc { get; private set; }

        /// <summary>
        /// Size in bytes of the update package.
        /// </summary>
        public long FileSize { get; private set; }

        /// <summary>
        /// Where the package is downloaded from, absolute or relative to the update location.
        /// </summary>
        public string FileLocation { get; private set; }

        /// <summary>
        /// Reads &lt;update version="1.2.3.4" posted="2008-05-01" size="123" file="x.msi"&gt;notes&lt;/update&gt;.
        /// </summary>
        internal static UpdateInformation FromXml(XmlElement element)
        {
            UpdateInformation info = new UpdateInformation();
            info.Version = new Version(element.GetAttribute("version"));
            info.PostedDateUtc = DateTime.Parse(element.GetAttribute("posted"), CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            long size;
            long.TryParse(element.GetAttribute("size"), NumberStyles.Integer, CultureInfo.InvariantCulture, out size);
            info.FileSize = size;
            info.FileLocation = element.GetAttribute("file");
            info.HistoricalSummary = element.InnerText.Trim();
            return info;
        }
    }
}
