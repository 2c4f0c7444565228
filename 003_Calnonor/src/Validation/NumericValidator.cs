/*
 * Checks that a value parses as a number and fits a given count of integer and decimal digits,
 * with negatives optionally allowed. Empty input passes. decimalDigit picks the parser: above zero
 * the value goes through decimal, otherwise through int, and each path counts digits differently.
 */
using System;

namespace Calnonor.Validation
{
  /// <summary>
  /// 入力されたが数字であるか検証
  /// </summary>
  public static class NumericValidator
  {
    public static string Validate(object value, int integerDigit, int decimalDigit, string displayName, bool allowNegative = false)
    {
      if (!Validate(value, integerDigit, decimalDigit, allowNegative))
      {
        return string.Format(Domain.Properties.Resources.ErrorMessageNumericTemplate, displayName);
      }

      return string.Empty;
    }

    public static string Validate(object value, int integerDigit, int decimalDigit, string displayName, string messageTemplate, bool allowNegative = false, params object[] messageTemplateArgs)
    {
      if (!Validate(value, integerDigit, decimalDigit, allowNegative))
      {
        // The message is built only from messageTemplate and its arguments.
        return string.Format(messageTemplate, messageTemplateArgs);
      }
      return string.Empty;
    }

    private static bool Validate(object value, int integerDigit, int decimalDigit, bool allowNegative = false)
    {
      // 未入力は検証対象外とする
      if (string.IsNullOrEmpty(value.DefaultString()))
      {
        return true;
      }

      if (decimalDigit > 0) //小数点が入力可能だったら
      {
        decimal dr;
        // 数値変換（あとで利用するため）
        if (!decimal.TryParse(value.DefaultString(), out dr))
        {
          return false;
        }

        // マイナス数を許可するか。
        if (!allowNegative && dr < 0)
        {
          return false;
        }

        decimal a = Math.Abs(dr);
        // Digits are counted on the decimal's string form, so leading zeros drop out but trailing
        // zeros written in the input stay. With integerDigit 3 and decimalDigit 2: "0012.3"
        // becomes "12.3" and passes, "1234.5" fails, "1.50" keeps "50" and passes, and "1.500"
        // fails.
        var splits = a.ToString().Split('.');

        if (splits[0].Length > integerDigit)
        {
          return false;
        }

        // A whole number has no '.' in its string form, so only its integer part is checked.
        if (splits.Length == 2 && splits[1].Length > decimalDigit)
        {
          return false;
        }
      }
      else //小数点がなかったら
      {
        int i;
        // 数値変換（あとで利用するため）
        if (!int.TryParse(value.DefaultString(), out i))
        {
          return false;
        }

        // マイナス数を許可するか。
        if (!allowNegative && i < 0)
        {
          return false;
        }

        // The input length without its minus sign is checked, so leading zeros count as digits:
        // "-12" with integerDigit 2 passes, "012" fails.
        if (value.DefaultString().TrimStart('-').Length > integerDigit)
        {
          return false;
        }
      }

      return true;
    }
  }
}
