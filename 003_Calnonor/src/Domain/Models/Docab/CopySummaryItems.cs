namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// 処理件数の集計
    /// </summary>
    public class CopySummaryItems
    {
        /// <summary>処理対象件数</summary>
        public int ProcessedCounts { get; set; }
        /// <summary>実行件数</summary>
        public int ProcessedExecCounts { get; set; }
        /// <summary>成功件数</summary>
        public int SuccessCounts { get; set; }
        /// <summary>失敗件数</summary>
        public int FailureCounts { get; set; }
        /// <summary>中止件数</summary>
        public int CanceledCounts { get; set; }
    }
}
