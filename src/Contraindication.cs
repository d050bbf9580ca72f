/*
 * An entity for the contraindication table whose only mapped column is its integer key; the
 * plug-in's context maps it by reflection.
 */
using System;
using System.Web;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace DonorProtocol
{
    [Table("contraindication")]
    [Serializable()]
    public class Contraindication
    {
        private int _ContraindicationID;
        [Key]
        public int ContraindicationID
        {
            get { return _ContraindicationID; }
            set { _ContraindicationID = value; }
        }
    }
}
