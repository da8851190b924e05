// Stand-in for Velneto.RISr2.Datastore.DSDetails, the static holder of lookup DataSets; only their
// DataSetName and table names are read.
using Velneto.RISr2.Datastore.WebReference;

namespace Velneto.RISr2.Datastore
{
    public static class DSDetails
    {
        public static readonly ModalityType ModalityType = new ModalityType();
        public static readonly PatientClass PatientClass = new PatientClass();
        public static readonly Modality Modality = new Modality();
        public static readonly OrderingOrganization OrderingOrganization = new OrderingOrganization();
    }
}
