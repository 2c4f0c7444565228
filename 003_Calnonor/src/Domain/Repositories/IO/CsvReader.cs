/*
 * Reads delimited Shift_JIS text files with TextFieldParser into a DataTable, a list of lines, or
 * lists of ExecutionHistoryItems and DocabOutputErrorItem, and turns a typed list into a DataTable
 * through reflection. Every reader catches any exception and logs it through log4net instead of
 * throwing. ReadCSVDataToDataTable reports a failure by returning false, while the list readers
 * return the items gathered before the failure, or an empty list. The caller passes in the
 * delimiter, and it applies to the whole file.
 */
using Calnonor.Domain.Models.ExecutionHistory;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using Calnonor.Domain.Models.Docab;
using Microsoft.VisualBasic.FileIO;
using Calnonor.Domain.Models.Configuration;

namespace Calnonor.Domain.Repositories.IO
{
    /// <summary>
    /// CSVリーダー用ユーティリティクラス
    /// </summary>
    public class CsvReader
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// CSVファイルをデータテーブルに読み込む
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="fileName"></param>
        /// <param name="delimiter"></param>
        /// <param name="hasHeader"></param>
        /// <returns></returns>
        public static bool ReadCSVDataToDataTable(DataTable dt, string fileName, string delimiter, bool hasHeader)
        {
            try
            {
                using var tfp = new TextFieldParser(fileName, Encoding.GetEncoding("shift_jis"));

                tfp.TextFieldType = FieldType.Delimited;
                tfp.SetDelimiters(delimiter);
                tfp.HasFieldsEnclosedInQuotes = true;


                // This loop handles only the first record and always breaks. With a header, the
                // record's fields become column names and no row is stored; without one, unnamed
                // columns are added (DataTable names them Column1, Column2 and so on) and the
                // record becomes the first row. dt should start without columns, since new ones
                // are appended after any already present, and a repeated header name throws
                // DuplicateNameException.
                while (!tfp.EndOfData)
                {
                    var fields = tfp.ReadFields();
                    var count = fields.Length;
                    if (hasHeader)
                    {
                        //ヘッダーとして認識
                        for (var i = 0; i < count; i++)
                        {
                            dt.Columns.Add(new DataColumn(fields[i]));
                        }
                        break;
                    }
                    else
                    {
                        for (var i = 0; i < count; i++)
                        {
                            dt.Columns.Add(new DataColumn());

                        }
                        var row = dt.NewRow();
                        for (var i = 0; i < count; i++)
                        {
                            row[i] = fields[i];

                        }
                        dt.Rows.Add(row);

                        break;
                    }
                }

                // The remaining records are copied by position up to the column count set by the
                // first record. Extra fields are dropped, and a shorter record throws
                // IndexOutOfRangeException, which makes the method return false with the rows
                // already added left in dt.
                while (!tfp.EndOfData)
                {
                    var line = tfp.ReadFields();
                    var dr = dt.NewRow();
                    for (var i = 0; i < dt.Columns.Count; i++)
                    {
                        dr[i] = line[i];
                    }
                    dt.Rows.Add(dr);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// Returns each record, the first one included, as its fields joined again with the
        /// delimiter; quotes are removed, so with ',' the record a,"b,c" comes back as a,b,c.
        /// </summary>
        public static List<string> ReadCSVDataToLineList(string fileName, string delimiter)
        {
            var list = new List<string>();

            try
            {
                using var tfp = new TextFieldParser(fileName, Encoding.GetEncoding("shift_jis"));
                tfp.TextFieldType = FieldType.Delimited;
                tfp.SetDelimiters(delimiter);
                tfp.HasFieldsEnclosedInQuotes = true;

                var isHeader = true;

                while (!tfp.EndOfData)
                {
                    // The first record takes this branch only to clear the flag; it is joined and
                    // kept exactly like the others, and a failure on it is logged the same way.
                    if (isHeader)
                    {
                        isHeader = false;
                        try
                        {
                            var line = new StringBuilder();
                            var fields = tfp.ReadFields();

                            for (var i = 0; i < fields.Length; ++i)
                            {
                                line.Append(fields[i]);
                                // The condition is true for every field but the last, so with
                                // three fields it holds for i = 0 and 1 only.
                                line.AppendIf((fields.Length - 1 > i), delimiter);
                            }

                            list.Add(line.ToSafeString());
                            continue;
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex.Message, ex);
                            continue;
                        }
                    }

                    try
                    {
                        var line = new StringBuilder();
                        var fields = tfp.ReadFields();

                        for (var i = 0; i < fields.Length; ++i)
                        {
                            line.Append(fields[i]);
                            line.AppendIf((fields.Length - 1 > i), delimiter);
                        }

                        list.Add(line.ToSafeString());
                    }
                    catch (Exception ex)
                    {
                        // A record that fails to parse is logged and left out, and the loop goes
                        // on while the parser reports more data.
                        Logger.Error(ex.Message, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only errors outside the per-record blocks, such as a file that cannot be opened,
                // end up here, and the lines collected so far are returned.
                Logger.Error(ex.Message, ex);
            }

            return list;
        }

        /// <summary>
        /// AnyCachのリストをDataTableへ変換
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ConvertToDataTable<T>(T list) where T : System.Collections.IList
        {
            // T must be a constructed generic list such as List<Item>: its first type argument
            // names the table and gives one column per public property. A non-generic IList has no
            // type argument, so the indexing throws, and a Nullable property type is rejected when
            // its column is created.
            var typeOfT = typeof(T).GetGenericArguments()[0];

            var table = new DataTable(typeOfT.Name);
            // プロパティ配列取得
            typeOfT.GetProperties().ToList().ForEach(p => table.Columns.Add(p.Name, p.PropertyType));
            foreach (var item in list)
            {
                // 値配列取得
                var row = table.NewRow();
                // Values come from each item's runtime type, so an item of a derived type with
                // extra properties throws ArgumentException, because those columns do not exist.
                item.GetType().GetProperties().ToList().ForEach(p => row[p.Name] = p.GetValue(item, null));
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// CSVファイルをListに読み込む
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="delimiter"></param>
        /// <returns></returns>
        public static List<ExecutionHistoryItems> ReadCSVDataToExecutionHistoryItems(string fileName, string delimiter)
        {
            var objItems = new List<ExecutionHistoryItems>();
            try
            {

                using (var tfp = new TextFieldParser(fileName, Encoding.GetEncoding("shift_jis")))
                {
                    tfp.TextFieldType = FieldType.Delimited;
                    tfp.Delimiters = new[] { delimiter };

                    while (!tfp.EndOfData)
                    {
                        var line = tfp.ReadFields();
                        // 項目が足りない行は読み飛ばし、後の行は読み続ける
                        if (line.Length < 9)
                        {
                            continue;
                        }
                        var item = new ExecutionHistoryItems();
                        item.ColumnNameLevel = line[0];
                        item.ColumnNameOperation = line[1];
                        // A date that fails to parse under the current culture is stored as
                        // DateTime.MinValue and the row is still kept; the size below falls back
                        // to zero the same way.
                        item.ColumnNameDatetime = DateTime.TryParse(line[2], out var resultDateTime) ? resultDateTime : DateTime.MinValue;
                        // Field order is level, operation, date, target path, folder path, size,
                        // result, note, id, so the folder path is index 4 and the target path
                        // index 3.
                        var tmpFolderPath = line[4];
                        var cabinetName = Config.GetInstance(Config.SystemType.None).CabinetName;
                        // The configured cabinet name is cut off only when the folder path starts
                        // with it; then '/' and after that '\' are trimmed from both ends. With
                        // cabinet name Cab, Cab/docs/ becomes /docs/ and then docs.
                        tmpFolderPath = (tmpFolderPath.StartsWith(cabinetName) ? tmpFolderPath.Substring(cabinetName.Length) : tmpFolderPath).Trim('/').Trim('\\');
                        item.ColumnNameFolderPath = tmpFolderPath;
                        item.ColumnNameTargetPath = line[3].Trim('/').Trim('\\');
                        item.ColumnNameSize = decimal.TryParse(line[5], out var resultSize) ? resultSize : decimal.Zero;
                        item.ColumnNameResult = line[6];
                        item.ColumnNameNote = line[7];
                        item.ColumnNameId = line[8];
                        objItems.Add(item);

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing file, stops reading here, and the items read
                // before it are returned.
                Logger.Error(ex.Message, ex);
            }
            return objItems;
        }

        /// <summary>
        /// CSVファイルをListに読み込む
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="delimiter"></param>
        /// <returns></returns>
        public static List<DocabOutputErrorItem> ReadCSVDataToDocabOutputErrorItem(string fileName, string delimiter)
        {
            var objItems = new List<DocabOutputErrorItem>();
            try
            {

                using (var tfp = new TextFieldParser(fileName, Encoding.GetEncoding("shift_jis")))
                {
                    tfp.TextFieldType = FieldType.Delimited;
                    tfp.Delimiters = new[] { delimiter };

                    while (!tfp.EndOfData)
                    {
                        // No field count is checked: a record with fewer than four fields throws
                        // IndexOutOfRangeException, which ends reading with earlier items kept,
                        // and fields after the fourth are ignored.
                        var line = tfp.ReadFields();

                        //1;ファイルキー;エラーコード;エラーパス;エラーメッセージ
                        var item = new DocabOutputErrorItem();
                        item.ErrorKey = line[0];
                        item.ErrorCode = line[1];
                        item.FilePath = line[2];
                        item.ErrorMessage = line[3];

                        objItems.Add(item);

                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
            }
            return objItems;
        }
    }
}
