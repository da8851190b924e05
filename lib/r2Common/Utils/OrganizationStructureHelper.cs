using System;
using System.Data;
using Velneto.RISr2.Datastore;
using Velneto.RISr2.Datastore.WebReference;

namespace Velneto.RISr2.r2Common.Utils
{
    /// <summary>
    /// Reads the organisation structure lookup.
    /// </summary>
    public static class OrganizationStructureHelper
    {
        /// <summary>
        /// The ORG_STRUCTURE_KEY of the unit that has no parent.
        /// </summary>
        public static decimal GetRootOrganization()
        {
            DataTable orgStructure = RISDataStore.getInstance().getLookupTable(new OrganizationStructure().DataSetName).Tables["ORG_STRUCTURE"];
            return Convert.ToDecimal(orgStructure.Select("PARENT_ORG_STRUCTURE_KEY IS NULL")[0]["ORG_STRUCTURE_KEY"]);
        }
    }
}
