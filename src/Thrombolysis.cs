/*
 * An entity for the thrombolysis table whose single [Key] integer property is both its identity
 * and its only mapped column.
 */
using System;
using System.Web;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace DonorProtocol
{
    [Table("thrombolysis")]
    [Serializable()]
    public class Thrombolysis
    {
        private int _ThrombolysisID;
        [Key]
        public int ThrombolysisID
        {
            get { return _ThrombolysisID; }
            set { _ThrombolysisID = value; }
        }
    }
}
