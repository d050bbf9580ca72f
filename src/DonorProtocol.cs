/*
 * Maps the DonorProtocol table to a serializable entity class whose only column is the integer key
 * DonorProtocolID.
 */
using System;
using System.Web;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace DonorProtocol
{
    [Table("DonorProtocol")]
    [Serializable()]
    public class DonorProtocol
    {    
        private int _DonorProtocolID;
        [Key] 
        public int DonorProtocolID
        {
            get { return _DonorProtocolID; }
            set { _DonorProtocolID = value; }
        }
    }
}
