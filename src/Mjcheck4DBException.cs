using System;

namespace mjcheck4
{
    /// <summary>
    /// データ取得・保存の失敗を表す例外/An exception for a failed retrieval or store
    /// </summary>
    public class Mjcheck4DBException : Exception
    {
        public Mjcheck4DBException(string message) : base(message)
        {
        }
    }
}
