/*
 * Plain data shapes for a label request: the job whose samples get labels, plus how, where and
 * with which label type to print.
 */
namespace BraveNor.LIMS.ServicesLibrary
{
    public class JobSampleLabel
    {
        public long JOB_ID { get; set; }

        public LabelSetting LabelSetting { get; set; }
    }

    public class LabelSetting
    {
        public string PRINTING_MODE { get; set; }

        public string PRINTER_NAME { get; set; }

        public string LABEL_TYPE { get; set; }
    }
}
