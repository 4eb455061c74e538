/*
 * Builds a two-level tree for requirement reports. Each item either wraps one requirement or is a
 * titled group that holds child items, and IsGroup and IsRequirement tell readers which of the two
 * constructors made it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal class RequirementReportItem
    {
        private IRequirementInfo mRequirement;
        private string mGroupTitle;
        private RequirementReportItem[] mSubItems;

        public RequirementReportItem(IRequirementInfo requirement)
        {
            mRequirement = requirement;
        }

        public RequirementReportItem(string groupTitle, IEnumerable<RequirementReportItem> subItems)
        {
            mGroupTitle = groupTitle;
            // ToArray copies the sequence here, so later changes to the source collection do not
            // alter the group's children. A null sequence throws ArgumentNullException.
            mSubItems = subItems.ToArray();
        }

        public bool IsGroup
        {
            get { return (mRequirement == null); }
        }

        public bool IsRequirement
        {
            get { return (mRequirement != null); }
        }

        public IRequirementInfo Requirement
        {
            get { return mRequirement; }
        }

        public string GroupTitle
        {
            get { return mGroupTitle; }
        }

        public IEnumerable<RequirementReportItem> GetSubItems()
        {
            foreach (RequirementReportItem subItem in mSubItems)
            {
                yield return subItem;
            }
        }
    }
}
