namespace System 
{
    /// <summary>
    /// Orders nulls for use inside comparers.
    /// </summary>
    public static class CompareUtility
    {
        /// <summary>
        /// Nullを考慮した比較
        /// </summary>
        /// <typeparam name="T">比較対象の型</typeparam>
        /// <param name="x">オブジェクト1</param>
        /// <param name="y">オブジェクト2</param>
        /// <param name="result">比較結果</param>
        /// <returns>x や y が null だった場合はtrueを返却する</returns>
        public static bool TryNullCompare<T>(T x, T y, out int? result)
        {
            if (x != null && y == null)
            {
                result = -1;
                return true;
            }
            if (x == null && y != null)
            {
                result = 1;
                return true;
            }
            if (x == null && y == null)
            {
                result = 0;
                return true;
            }

            result = null;
            return false;
        }

    }
}
