namespace Brisalin.IBOSS.PRD.WCF.DataModels
{
    /// <summary>
    /// An image of a goods item.
    /// </summary>
    public class GoodsImageEntity
    {
        public decimal GoodsImageID { get; set; }

        public int AccountID { get; set; }

        public byte[] Image { get; set; }

        public byte[] Thumbnail { get; set; }

        public int ValueFlag { get; set; }
    }
}
