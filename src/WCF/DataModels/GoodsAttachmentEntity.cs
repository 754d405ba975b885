namespace Brisalin.IBOSS.PRD.WCF.DataModels
{
    /// <summary>
    /// An attachment of a goods item.
    /// </summary>
    public class GoodsAttachmentEntity
    {
        public int AttachmentID { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public int IsUpdateAdd { get; set; }

        public int ValueFlag { get; set; }
    }
}
