namespace METS
{
    /// <summary>
    /// Settings of the file being converted that decide how CheckIfNumeric formats a shelf mark.
    /// </summary>
    public class FileValues
    {
        private bool blBRISATECStructure;
        private bool blBatch;
        private bool blBatchSelector;

        public bool BRISATECStructure { get => blBRISATECStructure; set => blBRISATECStructure = value; }
        public bool Batch { get => blBatch; set => blBatch = value; }
        public bool BatchSelector { get => blBatchSelector; set => blBatchSelector = value; }
    }
}
