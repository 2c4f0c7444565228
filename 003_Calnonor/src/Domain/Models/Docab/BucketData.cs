namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// バケット情報データ
    /// </summary>
    public class BucketData
    {
        // XMLタグ属性値
        public const string ElementsBuckets = "Buckets";
        /// <summary>
        /// Element names read from the bucket listing XML; they must match the service's tag
        /// spelling and case exactly.
        /// </summary>
        public const string ElementsBucket = "Bucket";
        public const string ElementsName = "Name";
        public const string ElementsCreationDate = "CreationDate";

        /// <summary>
        /// バケット情報
        /// </summary>
        /// <param name="name">バケット名</param>
        /// <param name="creationDate">バケット作成日時</param>
        public BucketData(string name, string creationDate)
        {
            this.Name = name;
            // Kept as the raw text from the listing; it is not parsed into a DateTime here.
            this.CreationDate = creationDate;
        }

        /// <summary> バケット名 </summary>
        public string Name { get; private set; }

        /// <summary> バケット作成日時 </summary>
        public string CreationDate { get; private set; }
    }
}
