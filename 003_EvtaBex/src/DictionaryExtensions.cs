using System.Collections.Generic;
using Realms;

namespace EvtaBex
{
    internal static class DictionaryExtensions
    {
        /// <summary>
        /// 指定されたキーに関連付けられている値を取得
        /// </summary>
        /// <typeparam name="TKey">キーの型</typeparam>
        /// <typeparam name="TValue">値の型</typeparam>
        /// <param name="source">このメソッドを拡張するディクショナリ</param>
        /// <param name="key">値を取得するキー</param>
        internal static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key)
        {
            // source が null, または 空の場合は、引数のキーが存在しないので、そのまま返す
            if (source == null || source.Count == 0)
            {
                return default(TValue);
            }

            // Missing keys give default(TValue), so callers cannot tell an absent key from a
            // stored default value.
            if (source.TryGetValue(key, out TValue value))
            {
                return value;
}
            return default(TValue);
        }
    }
}
