/*
 * An entity for the nihsscale table holding only its integer key, the one property the plug-in's
 * context reads and writes.
 */
using System;
using System.Web;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace DonorProtocol
{
    [Table("nihsscale")]
    [Serializable()]
    public class NIHSScale
    {
        private int _NIHSScaleID;
        [Key]
        public int NIHSScaleID
        {
            get { return _NIHSScaleID; }
            set { _NIHSScaleID = value; }
        }
    }
}
