/*
 * An entity for the labsandinvestigation table with one writable property, its integer key, so an
 * insert lists no columns and reads the key back.
 */
using System;
using System.Web;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace DonorProtocol
{
    [Table("labsandinvestigation")]
    [Serializable()]
    public class LabsAndInvestigation
    {
        private int _LabsAndInvestigationID;
        [Key]
        public int LabsAndInvestigationID
        {
            get { return _LabsAndInvestigationID; }
            set { _LabsAndInvestigationID = value; }
        }
    }
}
