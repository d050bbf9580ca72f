using System;
using System.Web;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace DonorProtocol
{
    /// <summary>
    /// Entity mapped to the "examination" table; one row per examination, linked to its owning
    /// document through DocumentID.
    /// </summary>
    [Serializable()]
    [Table("examination")]
    public class Examination
    {

        private int _ExaminationID;
        [Key]
        public int ExaminationID
        {
            get { return _ExaminationID; }
            set { _ExaminationID = value; }

        }

        /// <summary>
        /// FK: PK't er som regel DocumentID
        /// </summary>
        private int _DocumentID;
        /// <summary>
        /// Foreign key to the owning document; nothing here enforces that the referenced document
        /// exists.
        /// </summary>
        public int DocumentID
        {
            get { return _DocumentID; }
            set { _DocumentID = value; }

        }

        /// <summary>
        /// Blood Pressure. If not measured enter 9/9 to indicate this. Include units as mmHg.
        /// </summary>
        private string _BP;
        /// <summary>
        /// Stored as free text, so a value such as "9/9" or a unit suffix is kept verbatim and is
        /// never parsed or range-checked.
        /// </summary>
        public string BP
        {
            get { return _BP; }
            set { _BP = value; }

        }


        /// <summary>
        /// Pulse in BPM
        /// </summary>
        private string _Pulse;
        /// <summary>
        /// Free text rather than a number, so an empty string, null and non-numeric input are all
        /// accepted.
        /// </summary>
        public string Pulse
        {
            get { return _Pulse; }
            set { _Pulse = value; }

        }

        /// <summary>
        /// Temperature (C)
        /// </summary>
        private string _Temperature;
        public string Temperature
        {
            get { return _Temperature; }
            set { _Temperature = value; }

        }



        /// <summary>
        /// Other Neuro Findings:
        /// </summary>
        private string _OtherNeuroFindings;
        public string OtherNeuroFindings
        {
            get { return _OtherNeuroFindings; }
            set { _OtherNeuroFindings = value; }

        }

        /// <summary>
        /// Cardia Exam
        /// </summary>
        private bool _CardiacExamNormal;
        /// <summary>
        /// A bool column cannot be null, so an unanswered check reads the same as false (not
        /// normal).
        /// </summary>
        public bool CardiacExamNormal
        {
            get { return _CardiacExamNormal; }
            set { _CardiacExamNormal = value; }

        }

        private string _CardiacExam;
        /// <summary>
        /// Free-text detail kept separately from CardiacExamNormal; the two are not cross-checked,
        /// so both may be set or both empty.
        /// </summary>
        public string CardiacExam
        {
            get { return _CardiacExam; }
            set { _CardiacExam = value; }

        }

        /// <summary>
        /// Any bruising, trauma or lacerations present
        /// </summary>
        private bool _RecentBruisTraumaPresent;
        /// <summary>
        /// Defaults to false, so "not recorded" cannot be told apart from "none present".
        /// </summary>
        public bool RecentBruisTraumaPresent
        {
            get { return _RecentBruisTraumaPresent; }
            set { _RecentBruisTraumaPresent = value; }

        }

        /// <summary>
        /// Other Rel Findings
        /// </summary>
        private string _OtherRelFindings;
        public string OtherRelFindings
        {
            get { return _OtherRelFindings; }
            set { _OtherRelFindings = value; }

        }



    }
}
