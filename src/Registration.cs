using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace SecondOpinion
{
    /// <summary>
    /// The plug-in's registration record, one per document; the host joins it to its patients
    /// through the "Registration" table.
    /// </summary>
    [Table("Registration")]
    [Serializable()]
    public class Registration
    {
        [Key]
        public int RegistrationID { get; set; }
        public int DocumentID { get; set; }
        public bool HandednessRight { get; set; }
        public bool HandednessLeft { get; set; }
        public bool HandednessUnknown { get; set; }
        public bool OnsetWitnessed { get; set; }
        public bool WokeWithSymptoms { get; set; }
        public int Age { get; set; }
        public DateTime LastSeenWell { get; set; }
        public DateTime ArrivalAtED { get; set; }
        public DateTime ConsutBegan { get; set; }
        public DateTime CTHead { get; set; }
    }
}
