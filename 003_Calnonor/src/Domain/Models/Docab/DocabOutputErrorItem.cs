/*
 * One row of an error output file. Its four fields sit at the positions given by CsvOutputIndex,
 * and ErrorCase turns the stored code into a DocabErrorCase on each read.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Calnonor.Domain.Models.Docab
{
    public class DocabOutputErrorItem
    {
        /// <summary>
        /// Each member's numeric value is its column index: Key is 0, Code 1, FilePath 2,
        /// ErrorMessage 3.
        /// </summary>
        public enum CsvOutputIndex
        {
            [EnumUtility.DisplayName("キー")]
            Key,
            [EnumUtility.DisplayName("エラーコード")]
            Code,
            [EnumUtility.DisplayName("ファイルパス")]
            FilePath,
            [EnumUtility.DisplayName("エラーメッセージ")]
            ErrorMessage
        }

        public const string ErrorKeyColumnsName = "ErrorKey";
        public const string ErrorCodeColumnsName = "ErrorCode";
        public const string FilePathColumnsName = "FilePath";
        public const string ErrorMessageColumnsName = "ErrorMessage";

        public DocabOutputErrorItem()
        {
        }

        /// <param name="line"></param>
        /// <param name="delimiter"></param>
        public DocabOutputErrorItem(string line, char delimiter)
        {
            // "k1,NoSuchKey,C:\a.txt,failed" split on ',' fills the four properties in order.
            // Extra fields are ignored. A line with fewer than four fields throws
            // IndexOutOfRangeException. A delimiter inside a message shifts nothing but cuts the
            // message short.
            string[] items = line.Split(delimiter);
            ErrorKey = items[(int)CsvOutputIndex.Key];
            ErrorCode = items[(int)CsvOutputIndex.Code];
            FilePath = items[(int)CsvOutputIndex.FilePath];
            ErrorMessage = items[(int)CsvOutputIndex.ErrorMessage];

        }
        #region properties
        public string ErrorKey { get; set; }
        public string ErrorCode { get; set; }
        public string FilePath { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Recomputed on every read; an unknown code yields OutOfDefinitionError.
        /// </summary>
        public DocabErrorCase ErrorCase { get { return DocabErrorCase.Of(ErrorCode); } } 
        #endregion properties
    }

}
